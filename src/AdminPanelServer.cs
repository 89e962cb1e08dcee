using MasterServerToolkit.MasterServer;
using Unity.Netcode;
using UnityEngine.Events;

/// <summary>
/// The server's part of a private room's admin panel, on the room this server registered with the
/// master server.
/// </summary>
public class AdminPanelServer : NetworkBehaviour
{
    public const string CustomLayoutOption = "customLayout";

    public NetworkVariable<bool> MadePublic = new NetworkVariable<bool>();

    public event UnityAction<string> JoinCodeChanged;

    private static RoomController Room => Mst.Server.Rooms.Current;

    /// <summary>
    /// The join code is the room's name, by which a private room is found.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void RequestJoinCodeServerRpc(ulong clientId) => JoinCodeClientRpc(clientId, Room.Options.Name);

    [ClientRpc]
    private void JoinCodeClientRpc(ulong clientId, string joinCode)
    {
        if (IsClient && clientId == NetworkManager.LocalClientId)
        {
            JoinCodeChanged?.Invoke(joinCode);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void GoPublicServerRpc()
    {
        MadePublic.Value = true;
        Room.Options.IsPublic = true;
        Room.SaveOptions(Room.Options);
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetRoomOptionServerRpc(string option, string value)
    {
        Room.Options.CustomOptions.Set(option, value);
        Room.SaveOptions(Room.Options);
    }
}
