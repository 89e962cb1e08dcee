/*
 * Holds the dedicated server and the game mode it currently runs.
 */
using UnityEngine;

public class Game : MonoBehaviour
{
    [SerializeField] private DedicatedServer _dedicatedServer;

    public DedicatedServer DedicatedServer => _dedicatedServer;
    public GameMode GameMode { get; set; }
}
