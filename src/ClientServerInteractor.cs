/*
 * Relays game mode events between the server and the clients, and ties existing AC and AdminPanel
 * objects to the spawned game mode. On spawn it registers itself in ObjectsRegistry and calls
 * InitCSI on each AC and InitServerInteractor on each AdminPanel found. Objects made later are not
 * reached here; NetworkPlayer calls InitCSI itself for players who join later. Quit and restart go
 * out as client RPCs. On restart, each client reports back with its id, and the server flags that
 * client's player as having loaded the level.
 */
using Unity.Netcode;
using UnityEngine.Events;

public class ClientServerInteractor : NetworkBehaviour
{
    public event UnityAction<State> ModeStateChanged;

    public AdminPanelServer AdminPanelServer => GetComponent<AdminPanelServer>();

    public override void OnNetworkSpawn()
    {
        ObjectsRegistry.Register(this);
        foreach (AC ac in FindObjectsOfType<AC>())
        {
            ac.InitCSI();
        }
        foreach (AdminPanel panel in FindObjectsOfType<AdminPanel>())
        {
            panel.InitServerInteractor();
        }
    }

    private void OnDestroy() => ObjectsRegistry.Unregister(this);

    public void SetModeState(State state) => ModeStateChanged?.Invoke(state);

    public void CustomLayoutUploadRequest()
    {
        // Sends the text of the layout the picker last loaded as the customLayout room option;
        // Layout is null until a layout is picked.
        AdminPanelServer.SetRoomOptionServerRpc(AdminPanelServer.CustomLayoutOption, FindObjectOfType<LayoutPicker>().Layout);
    }

    public void SendQuitEvent() => QuitClientRpc();

    [ClientRpc]
    private void QuitClientRpc()
    {
        if (IsClient)
        {
            ModeExit.Exit();
        }
    }

    /// <summary>
    /// Every client, which the network scene manager has moved to the reload scene, reports back.
    /// </summary>
    public void NetworkRestart() => RestartClientRpc();

    [ClientRpc]
    private void RestartClientRpc()
    {
        if (IsClient)
        {
            RestartLevelLoadedServerRpc(NetworkManager.LocalClientId);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void RestartLevelLoadedServerRpc(ulong clientId)
    {
        foreach (Player player in PlayersRegistry.Players)
        {
            if (player.Network.OwnerClientId == clientId)
            {
                player.Network.RestartLevelLoaded = true;
            }
        }
    }
}
