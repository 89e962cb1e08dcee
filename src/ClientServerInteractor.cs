using Unity.Netcode;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// The game mode's link between the server and the clients.
/// </summary>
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

    /// <summary>
    /// Called by the game mode as it enters a new state.
    /// </summary>
    public void SetModeState(State state) => ModeStateChanged?.Invoke(state);

    public void CustomLayoutUploadRequest()
    {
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
    /// Every client loads the scene that the server reloaded into, then reports back.
    /// </summary>
    public void NetworkRestart() => RestartClientRpc(SceneManager.GetActiveScene().name);

    [ClientRpc]
    private void RestartClientRpc(string scene)
    {
        if (!IsClient)
        {
            return;
        }
        if (SceneManager.GetActiveScene().name != scene)
        {
            SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
        }
        RestartLevelLoadedServerRpc(NetworkManager.LocalClientId);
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
