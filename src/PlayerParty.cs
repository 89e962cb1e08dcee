using UnityEngine;

/// <summary>
/// The local player's party, as the party system keeps it.
/// </summary>
public class PlayerParty : MonoBehaviour
{
    public static PlayerParty Instance { get; private set; }
    public static bool ExistsAndInitialized => Instance != null;

    public int PlayersCount { get; set; } = 1;

    private void Awake() => Instance = this;
}
