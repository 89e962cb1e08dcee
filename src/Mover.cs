/*
 * Holds the player's maximum speed, set in the inspector.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    [SerializeField] private float _maxSpeed;

    public float MaxSpeed => _maxSpeed;
}
