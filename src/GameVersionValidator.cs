using UnityEngine;

/// <summary>
/// Whether this build is the game's current version, as the version check found.
/// </summary>
public class GameVersionValidator : MonoBehaviour
{
    public bool UpToDate { get; set; } = true;
}
