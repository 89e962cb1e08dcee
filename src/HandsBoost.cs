using UnityEngine;

/// <summary>
/// Swinging the hands speeds the player up, at most by MaxSpeedBoost times.
/// </summary>
public class HandsBoost : MonoBehaviour
{
    [SerializeField] private float _maxSpeedBoost = 1;

    public float MaxSpeedBoost => _maxSpeedBoost;
}
