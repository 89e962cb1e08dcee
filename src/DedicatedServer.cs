/*
 * Start runs its steps in order. The room controller handed back by registration is kept, and
 * every room option write needs it, so registration has to come before OpenRoom. Each Restart call
 * builds a fresh game mode from the prefab and records it in Game.
 */
using MasterServerToolkit.MasterServer;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The room server's start: networking as the server, the room registered with the master server, the
/// game mode spawned and the room opened.
/// </summary>
public class DedicatedServer : MonoBehaviour
{
    [SerializeField] private Game _game;
    [SerializeField] private GameMode _gameModePrefab;

    private const string _logStart = "[DedicatedServer]";
    private RoomController _room;

    private void Start()
    {
        NetworkManager.Singleton.StartServer();
        RoomOptions options = new RoomOptions { Name = Mst.Args.RoomName, IsPublic = !Mst.Args.RoomIsPrivate };
        Mst.Server.Rooms.RegisterRoom(options, (room, error) => _room = room);
        Logger.Log($"{_logStart} Room {options.Name} registered; public: {options.IsPublic}");
        Restart();
        OpenRoom(true);
    }

    public void Restart()
    {
        _game.GameMode = Instantiate(_gameModePrefab);
        _game.GameMode.NetworkObject.Spawn();
    }

    public void OpenRoom(bool firstTime)
    {
        SetRoomOption("mst.roomIsOpen", true);
        Logger.Log($"{_logStart} Room {(firstTime ? "opened" : "reopened")}");
    }

    /// <summary>
    /// Defaults to false, so a call without an argument clears the in-transition flag.
    /// </summary>
    public void UpdateInTransitionState(bool state = false) => SetRoomOption("mst.roomInTransition", state);

    private void SetRoomOption(string option, bool value)
    {
        _room.Options.CustomOptions.Set(option, value);
        _room.SaveOptions(_room.Options);
    }
}
