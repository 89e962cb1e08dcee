using MasterServerToolkit.MasterServer;
using Runtime.Configs;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Finds the room the player picked on the master server, keeps what it knows of it and starts the
/// client.
/// </summary>
public class ClientMasterInteractor : MonoBehaviour
{
    [SerializeField] private MatchmakingFilters _filters;

    public static ClientMasterInteractor Instance { get; private set; }

    public GameInfoPacket GameInfo { get; private set; }
    public GameModeInfo ModeInfo { get; private set; }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Join(RoomInfo room)
    {
        Mst.Client.Matchmaker.FindGames(_filters.CreateFor(room, new GamesToExclude(), true), games =>
        {
            Logger.Log($"[ClientMasterInteractor] Rooms found for {room.Name}: {games.Count}");
            if (games.Count > 0)
            {
                GameInfo = games[0];
                ModeInfo = room.ModesInfo[0];
                NetworkManager.Singleton.StartClient();
            }
        });
    }
}
