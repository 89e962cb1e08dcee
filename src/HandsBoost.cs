/*
 * Holds the player's maximum speed boost, 1 unless set.
 */
using UnityEngine;

public class HandsBoost : MonoBehaviour
{
    [SerializeField] private float _maxSpeedBoost = 1;

    public float MaxSpeedBoost => _maxSpeedBoost;
}
