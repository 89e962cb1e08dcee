// Stand-in for Unity Netcode for GameObjects. Not Netcode: there is no transport. A process is a
// server, a client (id 1) or a host (both, id 0); an RPC is a direct call of its method, so its body
// runs in this process, on the same networked objects.
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsListening => IsServer || IsClient;
        public ulong LocalClientId { get; private set; }
        public NetworkSceneManager SceneManager { get; } = new();

        private void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public bool StartServer() => Begin(true, false, ServerClientId);
        public bool StartClient() => Begin(false, true, 1);
        public bool StartHost() => Begin(true, true, ServerClientId);

        private bool Begin(bool server, bool client, ulong clientId)
        {
            if (IsListening) return false;
            (IsServer, IsClient, LocalClientId) = (server, client, clientId);
            return true;
        }

        /// <summary>
        /// Only clears the server and client flags here; Netcode's Shutdown also disconnects
        /// clients and despawns networked objects.
        /// </summary>
        public void Shutdown() => (IsServer, IsClient) = (false, false);

        public void DisconnectClient(ulong clientId)
        {
            Debug.Log($"[Netcode] Client {clientId} disconnected");
            FindObjectsOfType<NetworkObject>().Where(o => o.IsPlayerObject && o.OwnerClientId == clientId).ToList().ForEach(o => o.Despawn());
        }
    }

    public class NetworkSceneManager
    {
        /// <summary>
        /// Loads the scene in this process only; Netcode's version is server-only, returns a status
        /// and has connected clients load the scene too.
        /// </summary>
        public void LoadScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode) =>
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, loadSceneMode);
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }
        public bool IsPlayerObject { get; private set; }

        public void Spawn() => SpawnAsPlayerObject(NetworkManager.ServerClientId, false);

        /// <summary>
        /// There is no server check here; Netcode throws when a non-server spawns, and its second
        /// parameter there is destroyWithScene.
        /// </summary>
        public void SpawnAsPlayerObject(ulong clientId, bool isPlayerObject = true)
        {
            (OwnerClientId, IsPlayerObject) = (clientId, isPlayerObject);
            foreach (NetworkBehaviour nb in GetComponentsInChildren<NetworkBehaviour>()) nb.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            if (destroy) Destroy(gameObject);
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public ulong OwnerClientId => NetworkObject.OwnerClientId;
        public bool IsOwner => NetworkManager != null && NetworkManager.IsListening && OwnerClientId == NetworkManager.LocalClientId;
        public bool IsLocalPlayer => IsOwner && NetworkObject.IsPlayerObject;
        public virtual void OnNetworkSpawn() { }
    }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        private T _value;

        public T Value
        {
            get => _value;
            set
            {
                T previous = _value;
                _value = value;
                if (!Equals(previous, value)) OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public class ServerRpcAttribute : System.Attribute { public bool RequireOwnership { get; set; } = true; }
    public class ClientRpcAttribute : System.Attribute { }
}
