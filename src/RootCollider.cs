using UnityEngine;

/// <summary>
/// Marks the collider that stands for a player's body in triggers.
/// </summary>
public class RootCollider : MonoBehaviour
{
    [SerializeField] private Player _player;

    public Player Player => _player;
}
