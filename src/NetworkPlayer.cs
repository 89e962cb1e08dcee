using System.Linq;
using MasterServerToolkit.MasterServer;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The networked part of a player: state that other parts of the game set, moves the server orders,
/// kicks and the private room's admin rights.
/// </summary>
public class NetworkPlayer : NetworkBehaviour
{
    private const string _logStart = "[NetworkPlayer]";
    private bool _roomAdmin;

    public bool InTeam { get; set; }
    public string TeamName { get; set; }
    public bool PreparationFinished { get; set; }
    public Vector3 TargetStartPos { get; set; }
    public bool KilledInRound { get; set; }
    public string XsollaID { get; set; }
    public bool RestartLevelLoaded { get; set; }

    public bool RoomAdmin
    {
        get => _roomAdmin;
        set
        {
            _roomAdmin = value;
            AdminPanel panel = IsLocalPlayer ? FindObjectOfType<AdminPanel>() : null;
            if (panel != null)
            {
                panel.OnRoomAdminChanged();
            }
        }
    }

    public override void OnNetworkSpawn()
    {
        if (!IsServer)
        {
            return;
        }
        // A player who joins after the game mode spawned gets its interactor here.
        GetComponent<AC>().InitCSI();

        // The first player who joins a private room becomes its admin.
        RoomController room = Mst.Server.Rooms.Current;
        if (room != null && !room.Options.IsPublic && !PlayersRegistry.Players.Any(p => p.Network.RoomAdmin))
        {
            Logger.Log($"{_logStart} [Player {OwnerClientId}] Room admin");
            RoomAdmin = true;
        }
    }

    [ClientRpc]
    public void MoveToPointClientRpc(Vector3 point, bool flash)
    {
        if (!IsOwner)
        {
            return;
        }
        if (flash)
        {
            GetComponent<Blink>().CloseEyes(0.2f, false);
        }
        transform.position = point;
    }

    public void Kick(KickSource source)
    {
        Logger.Log($"{_logStart} [Player {OwnerClientId}] Kicked: {source}");
        NetworkManager.DisconnectClient(OwnerClientId);
    }
}
