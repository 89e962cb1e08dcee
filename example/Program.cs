// The host's (Unity's) part: builds the server's or a client's scenes and runs frames for a few seconds.
using System.Collections.Generic;
using System.IO;
using MasterServerToolkit.MasterServer;
using Oculus.Platform;
using Oculus.Platform.Models;
using Runtime.Configs;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;

public static class Host
{
    /// <summary>
    /// The private room's name, which is also its join code: the client registers a room by this
    /// name and then joins it.
    /// </summary>
    public const string JoinCode = "K7Q2";

    public static void Main(string[] args)
    {
        // Any first argument other than "client", or no argument at all, runs the server side.
        if (args.Length > 0 && args[0] == "client")
        {
            ClientScenes(Path.GetTempPath());
        }
        else
        {
            ServerScene();
            // One step between building the scene and adding players, so the server's first frame
            // has started networking and registered the room. NetworkPlayer.OnNetworkSpawn does
            // nothing unless this process is the server, and it reads the current room to pick an
            // admin.
            Engine.Step();
            Player(1, "Red");
            Player(2, "Blue");
        }
        Engine.Run(3);
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    // The server's scene, whose first frame starts the server.
    public static void ServerScene()
    {
        Engine.Build(() =>
        {
            new GameObject("NetworkManager").AddComponent<NetworkManager>();
            new GameObject("NetworkSceneLoader").AddComponent<NetworkSceneLoader>();
            GameObject go = new GameObject("Game");
            DedicatedServer server = go.AddComponent<DedicatedServer>();
            // Game and DedicatedServer sit on one object and refer to each other: Game exposes the
            // server, and the server writes each spawned game mode into Game.GameMode.
            Game game = go.AddComponent<Game>().With("_dedicatedServer", server);
            server.With("_game", game).With("_gameModePrefab", GameModePrefab());
            go.AddComponent<ModeFinisher>().With("_game", game).With("_exitDelay", 1f).With("_reloadDelay", 2f).With("_reloadsAmountLimit", 3)
                .With("_reloadScene", "CommonRoom").With("_playersLoadingTimeout", 2f).With("_versionValidator", go.AddComponent<GameVersionValidator>());
            // Start areas for both teams, 40 units apart on the x axis; their team strings match
            // the team names given to the players.
            new GameObject("Red start").AddComponent<StartArea>().With("_team", "Red").transform.position = new Vector3(-20, 0, 0);
            return new GameObject("Blue start").AddComponent<StartArea>().With("_team", "Blue").transform.position = new Vector3(20, 0, 0);
        });
    }

    /// <summary>
    /// The template is made inactive before its components are added, so their Awake does not run
    /// on it; the server and the client path instantiate it and spawn the copy.
    /// </summary>
    public static GameMode GameModePrefab()
    {
        GameObject prefab = new GameObject("GameMode");
        prefab.SetActive(false);
        prefab.AddComponent<NetworkObject>();
        prefab.AddComponent<ClientServerInteractor>();
        prefab.AddComponent<AdminPanelServer>();
        return prefab.AddComponent<GameMode>();
    }

    // A client connects: its player object is built and spawned for it.
    public static Player Player(ulong clientId, string team = null)
    {
        Player player = Engine.Build(() =>
        {
            GameObject go = new GameObject($"Player {clientId}");
            GameObject eyelids = Child(go, "Eyelids");
            // Hidden at start; Blink.CloseEyes shows them and hides them again after the given
            // time.
            eyelids.SetActive(false);
            XRBaseInteractor hand = Child(go, "Left hand").AddComponent<XRBaseInteractor>();
            // The hand's interaction manager sits on the hand's own object; Utils.Flush takes such
            // a manager and cancels what it holds.
            hand.interactionManager = hand.gameObject.AddComponent<XRInteractionManager>();
            go.AddComponent<NetworkObject>();
            go.AddComponent<NetworkPlayer>();
            go.AddComponent<Mover>().With("_maxSpeed", 4f);
            go.AddComponent<HandsBoost>().With("_maxSpeedBoost", 1.5f);
            go.AddComponent<Blink>().With("_eyelids", eyelids);
            PlayerData data = go.AddComponent<PlayerData>();
            data.leftHandInteractor = hand;
            go.AddComponent<AC>().With("_data", data).With("_maxStartAreaDistance", 5f).With("_speedLimitAdditionPercent", 10).With("_maxSpeedViolations", 3);
            GameObject body = Child(go, "Body");
            body.AddComponent<Collider>();
            // RootCollider on the body links back to the Player on the root object, and reading
            // RootCollider.Player returns that component as the built result.
            return body.AddComponent<RootCollider>().With("_player", go.AddComponent<Player>()).Player;
        });
        // InTeam is true just when a team name is passed; the client path passes none, so its
        // player has no team.
        player.Network.InTeam = team != null;
        player.Network.TeamName = team;
        // Owned by clientId as a player object; spawning calls OnNetworkSpawn on its
        // NetworkBehaviours, so NetworkPlayer's server-side setup runs here.
        player.GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId);
        return player;
    }

    public static MatchmakingFilters Filters()
    {
        // Bronze starts at 0 (MinRating's default) and Silver at 1000. GetCurrentGroup takes the
        // last group whose MinRating the rating reaches, so 1200 gives Silver, 500 gives Bronze,
        // and no rating counts as 0, which gives Bronze.
        List<RatingInfo.Group> groups = new() { new() { Name = "Bronze" }, new() { Name = "Silver", MinRating = 1000 } };
        return ScriptableObject.CreateInstance<MatchmakingFilters>().With("_newbieMatchThreshold", 10)
            .With("_ratingInfo", ScriptableObject.CreateInstance<RatingInfo>().With("_groups", groups));
    }

    // The client's start scene; the player joins by its code the private room that the server
    // registered; then the playground, where the server's game mode and this client's player arrive.
    public static AdminPanel ClientScenes(string layoutsFolder)
    {
        Users.LoggedInUser = new User { DisplayName = "Player", ID = 1001 };
        Engine.Build(() =>
        {
            new GameObject("NetworkManager").AddComponent<NetworkManager>();
            new GameObject("ClientMasterInteractor").AddComponent<ClientMasterInteractor>().With("_filters", Filters());
            new GameObject("MetaAuth").AddComponent<MetaAuth>().With("_playground", "Playground").With("_appId", "1234567890");
            return new GameObject("ModeExit").AddComponent<ModeExit>().With("_quitEvent", ScriptableObject.CreateInstance<GameEvent>()).With("_startScene", "Menu");
        });
        Engine.Step();
        // Registered in this process so that Join's matchmaker search finds a private room named
        // by the join code; the empty callback drops the result.
        Mst.Server.Rooms.RegisterRoom(new RoomOptions { Name = JoinCode, IsPublic = false }, (room, error) => { });
        // Join starts the client only if the search finds at least one room, and it keeps the
        // first room found and the first listed mode.
        ClientMasterInteractor.Instance.Join(new RoomInfo { Name = JoinCode, ModesInfo = { new GameModeInfo { Name = "Deathmatch" } } });
        // NetworkManager and ClientMasterInteractor call DontDestroyOnLoad in Awake, so they
        // outlast this scene change.
        SceneManager.LoadScene("Playground");
        AdminPanel panel = Engine.Build(() =>
        {
            GameObject mirror = new GameObject("Mirror");
            mirror.AddComponent<Mirror>().With("_camera", Child(mirror, "Camera").AddComponent<Camera>()).With("_renderObj", Child(mirror, "Surface"));
            GameObject go = new GameObject("AdminPanel");
            GameObject join = Child(go, "Join section");
            GameObject settings = Child(go, "Settings");
            TMP_Dropdown map = Child(settings, "Map").AddComponent<TMP_Dropdown>();
            map.options = new() { new("Arena"), new("Forest") };
            // Picking a map sends the option "map" with the picked text, Arena or Forest, to the
            // server once the setting has been given an interactor.
            map.gameObject.AddComponent<AdminPanelSetting>().With("_option", "map").With("_dropdown", map);
            GameObject picker = Child(go, "Layout picker");
            return go.AddComponent<AdminPanel>().With("_joinSection", join).With("_joinCodeView", join.AddComponent<TMP_Text>())
                .With("_goPublicButton", go.AddComponent<Button>()).With("_settingsContainer", settings.transform)
                .With("_layoutPicker", picker.AddComponent<LayoutPicker>().With("_dropdown", picker.AddComponent<TMP_Dropdown>()).With("_layoutsFolder", layoutsFolder));
        });
        // Spawned after the panel is built: ClientServerInteractor.OnNetworkSpawn calls
        // InitServerInteractor on each AdminPanel it finds.
        UnityEngine.Object.Instantiate(GameModePrefab()).NetworkObject.Spawn();
        // Spawned after the game mode; on a client, NetworkPlayer.OnNetworkSpawn returns at once.
        Player(NetworkManager.Singleton.LocalClientId);
        return panel;
    }
}
