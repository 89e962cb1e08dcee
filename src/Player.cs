using UnityEngine;

/// <summary>
/// A player in the scene, local or remote; listed in PlayersRegistry while it lives.
/// </summary>
public class Player : MonoBehaviour
{
    public NetworkPlayer Network => GetComponent<NetworkPlayer>();
    public PlayerData Data => GetComponent<PlayerData>();
    public Blink Blink => GetComponent<Blink>();
    public bool IsLocalPlayer => Network.IsLocalPlayer;

    private void Awake() => PlayersRegistry.Register(this);

    private void OnDestroy() => PlayersRegistry.Unregister(this);
}
