/*
 * A persistent singleton that initializes the Oculus Platform SDK when the playground scene loads,
 * then fetches the logged-in user and their friends. Awake keeps the first instance across scene
 * loads and destroys later duplicates. The flow runs from OnSceneLoaded to OnPlaygroundLoaded,
 * then Core.AsyncInitialize, then CoreInitCallback, and on success Initialize starts two requests.
 * The user from the first request is stored, and the friends from the second are only logged.
 * Every callback passes its message through HasErrors, which logs the error and stops that path.
 * SendFriendRequest fetches the friends list again and opens the platform friend request flow only
 * for a user who is not already a friend.
 */
using Oculus.Platform;
using Oculus.Platform.Models;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MetaAuth : MonoBehaviour
{
    [Scene][SerializeField] private string _playground;
    [SerializeField] private string _appId;

    private const string _logStart = "[MetaAuth]";

    private User _user;

    public static MetaAuth Instance { get; private set; }
    /// <summary>
    /// True once the singleton exists and Core reports initialized, whether or not the user has
    /// been fetched yet.
    /// </summary>
    public static bool ExistsAndInitialized => Instance != null && Core.IsInitialized();

    public User User => _user;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == _playground)
        {
            OnPlaygroundLoaded();
        }
    }

    private void OnPlaygroundLoaded()
    {
        // Loading the playground again after a successful init does not start a second
        // initialization.
        if (Core.IsInitialized())
        {
            return;
        }
        Core.AsyncInitialize(_appId).OnComplete(CoreInitCallback);
    }

    private void CoreInitCallback(Message<PlatformInitialize> msg)
    {
        Logger.Log($"{_logStart} Message type: {msg.Type}");
        if (HasErrors(msg))
        {
            return;
        }

        PlatformInitializeResult result = msg.Data.Result;
        Logger.Log($"{_logStart} {result}");

        // Any result other than Success is logged and goes no further, so the user and friends are
        // never requested.
        if (result == PlatformInitializeResult.Success)
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        // Both requests are sent together, and their callbacks may arrive in either order.
        Users.GetLoggedInUser().OnComplete(GetUserInfoCallback);
        Users.GetLoggedInUserFriends().OnComplete(GetFriendsCallback);
    }

    private void GetUserInfoCallback(Message<User> msg)
    {
        Logger.Log($"{_logStart} Message type: {msg.Type}");
        if (HasErrors(msg))
        {
            return;
        }

        _user = msg.Data;

        Logger.Log($"{_logStart} DisplayName: {_user.DisplayName}; " +
            $"ID: {_user.ID}; OculusID: {_user.OculusID}; Presence: {_user.Presence}; PresenceStatus: {_user.PresenceStatus}");
    }

    public void SendFriendRequest(ulong userID)
    {
        // _user is null until GetUserInfoCallback succeeds.
        Logger.Log($"{_logStart} [{nameof(SendFriendRequest)}] From {_user?.ID} to {userID}");

        if (!Core.IsInitialized())
        {
            Logger.LogError($"{_logStart} Core is not initialized!");
            return;
        }
        // GetFriendsCallback does not store the friends list, so a fresh one is requested for
        // every friend request.
        Users.GetLoggedInUserFriends().OnComplete(OnGetList);
        void OnGetList(Message<UserList> msg)
        {
            Logger.Log($"{_logStart} Message type: {msg.Type}");
            if (HasErrors(msg))
            {
                return;
            }
            bool alreadyFriends = false;
            UserList friends = msg.Data;
            for (int i = 0; i < friends.Count; i++)
            {
                if (userID == friends[i].ID)
                {
                    alreadyFriends = true;
                    break;
                }
            }
            // An existing friend is reported as an error, and no request flow is opened.
            if (alreadyFriends)
            {
                Logger.LogError($"{_logStart} User {userID} is already in your friends list!");
                return;
            }
            Logger.Log($"{_logStart} Launching friend request flow!");
            Users.LaunchFriendRequestFlow(userID);
        }
    }

    private void GetFriendsCallback(Message<UserList> msg)
    {
        Logger.Log($"{_logStart} Message type: {msg.Type}");
        if (HasErrors(msg))
        {
            return;
        }

        UserList userList = msg.Data;

        Logger.Log($"{_logStart} Friends amount: {userList.Count}");


        for (int i = 0; i < userList.Count; i++)
        {
            User user = userList[i];
            Logger.Log($"{_logStart} Friend [{i + 1}]. DisplayName: {user.DisplayName}; ID: {user.ID}; OculusID: {user.OculusID}; Presence: {user.Presence}; PresenceStatus: {user.PresenceStatus}");
        }
    }

    /// <summary>
    /// Returns true and logs the code, HTTP code and message when the platform message is an error.
    /// </summary>
    private bool HasErrors(Message msg)
    {
        if (msg.IsError)
        {
            Error error = msg.GetError();
            Logger.LogError($"{_logStart} Error code: {error.Code}; http code: {error.HttpCode}; message: {error.Message}");
            return true;
        }
        return false;
    }
}
