/*
 * Links a collider's object back to the player it belongs to.
 */
using UnityEngine;

public class RootCollider : MonoBehaviour
{
    [SerializeField] private Player _player;

    public Player Player => _player;
}
