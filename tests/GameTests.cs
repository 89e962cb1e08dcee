/*
 * Drives the game's server, client and matchmaking code end to end on the in-process engine and
 * platform stubs. Every test class derives from World, whose constructor wipes the engine, the
 * master server and the Oculus and Xsolla state and rewrites two layout files, so each test starts
 * empty. Tests build scenes through the Host helpers, advance simulated time with Engine.Step or
 * Engine.Run at 0.02 s a frame, and then assert on room options, the active scene and component
 * state. Parallel runs are switched off at assembly level because all of that state is static and
 * shared.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using MasterServerToolkit.MasterServer;
using Oculus.Platform;
using Oculus.Platform.Models;
using Runtime.Configs;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xsolla.Demo;
using Xsolla.UserAccount;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean world: the engine, the master server and the platforms forget all.
public abstract class World
{
    /// <summary>
    /// Shared by every test; the constructor rewrites a.txt and b.txt each time, and the
    /// admin-panel tests pass this folder to Host.ClientScenes and expect the second layout to read
    /// "layout B".
    /// </summary>
    protected static readonly string Layouts = Directory.CreateTempSubdirectory().FullName;

    protected World()
    {
        // Engine.Reset destroys every object, clears coroutines and scene state and sets frame and
        // time back to zero, so no object or timer carries over between tests.
        Engine.Reset();
        Mst.Reset();
        // An empty argument list by default; tests that need flags such as -mstRoomIsPrivate
        // replace it before building the server.
        Mst.Args = new MstArgs(new string[0]);
        // Core.Reset also clears the logged-in user, the friends and the launched friend requests;
        // signing out of Xsolla is done by clearing UserAttributes.Instance.
        Core.Reset();
        UserAttributes.Instance = null;
        File.WriteAllText(Layouts + "/a.txt", "layout A");
        File.WriteAllText(Layouts + "/b.txt", "layout B");
    }

    /// <summary>
    /// Looks up a non-public instance field on the runtime type; a private field declared on a base
    /// class is not found, and the call then throws NullReferenceException.
    /// </summary>
    protected static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    protected static string Room(string option) => Mst.Server.Rooms.Current.Options.CustomOptions.AsString(option);
    protected static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// GetComponentsInChildren lists the player's own Transform first, so index 1 is the first
    /// child's; the helper reads that child being active as closed eyes.
    /// </summary>
    protected static bool EyesClosed(Player player) => player.GetComponentsInChildren<Transform>()[1].gameObject.activeSelf;
    protected static T Find<T>() => Object.FindObjectOfType<T>();
    /// <summary>
    /// Gives null when no ClientServerInteractor is registered, so a comparison with a mode's
    /// interactor fails instead of throwing.
    /// </summary>
    protected static MonoBehaviour Interactor() => ObjectsRegistry.TryGetObjectOfType(typeof(ClientServerInteractor), out MonoBehaviour csi) ? csi : null;

    /// <summary>
    /// Engine.Build holds Awake back until the lambda returns, so both serialized fields are set
    /// before ModeExit wakes; "Menu" is the start scene the exit tests expect to reach.
    /// </summary>
    protected static ModeExit Exit() => Engine.Build(() => new GameObject("ModeExit").AddComponent<ModeExit>()
        .With("_quitEvent", ScriptableObject.CreateInstance<GameEvent>()).With("_startScene", "Menu"));

    /// <summary>
    /// Only creates the manager; each test then starts a client, server or host itself, or leaves
    /// it offline.
    /// </summary>
    protected static NetworkManager Network() => Engine.Build(() => new GameObject("NetworkManager").AddComponent<NetworkManager>());
}

public class ServerTests : World
{
    /// <summary>
    /// Builds the server scene, optionally starts a host so that local players can join, then runs
    /// one frame so that Start methods have run before the Game is looked up.
    /// </summary>
    private static Game Server(bool host = false)
    {
        Host.ServerScene();
        if (host) NetworkManager.Singleton.StartHost();
        Engine.Step();
        return Find<Game>();
    }

    [Fact]
    public void ServerStartsRegistersAndOpensTheRoomAndSpawnsTheMode()
    {
        Game game = Server();
        // The registry entry must be the current mode's own interactor, so a leftover or missing
        // registration fails the test.
        Assert.True(Utils.IsServer && Room("mst.roomIsOpen") == "True" && Interactor() == game.GameMode.ClientServerInteractor);
    }

    [Fact]
    public void StartAreaCheckMovesAPreparedPlayerBackAtMostOnceASecondAndOnlyInPreparation()
    {
        ClientServerInteractor csi = Server(host: true).GameMode.ClientServerInteractor;
        Player player = Host.Player(0, "Red");
        player.Network.PreparationFinished = true;
        player.Network.TargetStartPos = new Vector3(-19, 0, 0);
        // A prepared, finished player in Preparation should be moved to its start position and
        // have its eyes closed within one frame.
        csi.SetModeState(new Preparation());
        Engine.Step();
        Assert.True(player.transform.position.x == -19 && EyesClosed(player));
        player.transform.position = new Vector3(0, 0, 0);
        // Half a second after being moved away the player must still be away; 0.6 s later, past
        // one second, it is pulled back to x = -19.
        Engine.Run(0.5f);
        Assert.Equal(0, player.transform.position.x);
        Engine.Run(0.6f);
        Assert.Equal(-19, player.transform.position.x);
        // InTeam is true for FirstPreparation and InRound and false for Preparation, so each pass
        // covers a case where the check must stay idle for over a second.
        foreach (State state in new State[] { new FirstPreparation(), new InRound(), new Preparation() })
        {
            player.Network.InTeam = state.GetType() != typeof(Preparation);
            csi.SetModeState(state);
            player.transform.position = new Vector3(0, 0, 0);
            Engine.Run(1.1f);
            Assert.Equal(0, player.transform.position.x);
        }
    }

    [Fact]
    public void AntiCheatSwitchesItselfOffOnAClient()
    {
        // Only a client is started, so the anti-cheat component is expected to switch itself off
        // in its first frame.
        Network().StartClient();
        Player player = Host.Player(1, "Red");
        Engine.Step();
        Assert.False(player.GetComponent<AC>().enabled);
    }

    [Fact]
    public void SpeedCheckKicksAFastPlayerButNotASlowOrKilledOne()
    {
        Game game = Server();
        Player slow = Host.Player(1, "Red"), killed = Host.Player(2, "Red"), fast = Host.Player(3, "Blue");
        game.GameMode.ClientServerInteractor.SetModeState(new InRound());
        killed.Network.KilledInRound = true;
        // The limit is 4 m/s x 1.5 + 10% = 6.6 m/s; a frame is 0.02 s.
        for (int i = 0; i < 250; i++)
        {
            // Slow moves 0.12 m a frame, 6 m/s, under the limit; killed and fast move 0.2 m a
            // frame, 10 m/s, over it, but killed is excused by KilledInRound.
            slow.transform.position = new Vector3(i * 0.12f, 0, 0);
            killed.transform.position = new Vector3(i * 0.2f, 0, 0);
            // Once fast is kicked its object compares equal to null, and the loop stops moving it.
            if (fast != null) fast.transform.position = new Vector3(i * 0.2f, 0, 0);
            Engine.Step();
        }
        // 250 frames is 5 s of play; fast == null relies on destroyed objects comparing equal to
        // null, and the count of 2 is slow plus killed.
        Assert.True(fast == null && PlayersRegistry.Count == 2);
    }

    /// <summary>
    /// Each row gives one reason to exit instead of reloading: a lone player, an outdated version,
    /// or a reloads limit of zero.
    /// </summary>
    [Theory]
    [InlineData(1, true, null)]
    [InlineData(2, false, null)]
    [InlineData(2, true, "0")]
    public void FinishExitsWithOnePlayerAnOldVersionOrNoReloadsLeft(int players, bool upToDate, string reloadsLimit)
    {
        // The flag is parsed into a fresh MstArgs; without it the empty one from World stays.
        if (reloadsLimit != null) Mst.Args = new MstArgs(new[] { "-mstRoomReloadsLimit", reloadsLimit });
        Server(host: true);
        ModeExit exit = Exit();
        for (int i = 0; i < players; i++) Host.Player((ulong)i);
        Find<GameVersionValidator>().UpToDate = upToDate;
        Find<ModeFinisher>().Finish();
        // The room is marked as in transition at once, yet the exit waits: nothing at 0.9 s, the
        // Menu scene by 2.1 s.
        Assert.Equal("True", Room("mst.roomInTransition"));
        Engine.Run(0.9f);
        Assert.False(exit.Exitting);
        Engine.Run(1.2f);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void FinishReloadsKicksWhoDidNotLoadAndSpawnsANewMode()
    {
        Game game = Server(host: true);
        Player local = Host.Player(0), remote = Host.Player(1);
        ModeFinisher finisher = Find<ModeFinisher>();
        int started = 0, finished = 0;
        // The counters show that each event fires exactly once over the whole reload.
        finisher.ReloadStarted += () => started++;
        finisher.ReloadFinished += () => finished++;
        GameMode old = game.GameMode;
        finisher.Finish();
        // By 2.1 s the reload has started, the local player reports the restart level loaded and
        // the scene is CommonRoom.
        Engine.Run(2.1f);
        Assert.True(started == 1 && local.Network.RestartLevelLoaded && Scene == "CommonRoom");
        // Nine more seconds let the reload finish: the remote player, who never reported loading,
        // is kicked and the old mode destroyed, while the local player stays.
        Engine.Run(9);
        Assert.True(finished == 1 && remote == null && old == null && local != null && Room("mst.roomInTransition") == "False");
        // The registry must now point at the new mode's interactor, not at the destroyed one.
        Assert.True(Interactor() == game.GameMode.ClientServerInteractor);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void WhenPlayersLeaveDuringTheDelayOnlyAPersistentRoomStillReloads(bool persistent)
    {
        // The bare -mstRoomPersistent flag is the only difference between the two cases.
        if (persistent) Mst.Args = new MstArgs(new[] { "-mstRoomPersistent" });
        Server(host: true);
        ModeExit exit = Exit();
        Host.Player(0);
        Host.Player(1);
        bool reloaded = false;
        Find<ModeFinisher>().ReloadStarted += () => reloaded = true;
        Find<ModeFinisher>().Finish();
        // Disconnecting client 1 during the delay leaves one player; a non-persistent room then
        // exits instead of reloading.
        NetworkManager.Singleton.DisconnectClient(1);
        Engine.Run(2.1f);
        Assert.True(reloaded == persistent && exit.Exitting != persistent);
    }

    [Fact]
    public void TheFirstPlayerInAPrivateRoomIsItsAdmin()
    {
        Mst.Args = new MstArgs(new[] { "-mstRoomIsPrivate" });
        Server();
        // Players join as 1 then 2, and only the first becomes admin.
        Assert.True(Host.Player(1).Network.RoomAdmin && !Host.Player(2).Network.RoomAdmin);
    }
}

public class ClientTests : World
{
    /// <summary>
    /// Join section, go-public button, first dropdown and layout picker go together: all shown and
    /// usable, or none.
    /// </summary>
    private static void AssertLocked(AdminPanel panel, bool locked)
    {
        Assert.Equal(!locked, Get<GameObject>(panel, "_joinSection").activeSelf);
        Assert.Equal(!locked, Get<Button>(panel, "_goPublicButton").interactable);
        Assert.Equal(!locked, panel.GetComponentsInChildren<TMP_Dropdown>()[0].interactable);
        Assert.Equal(!locked, Get<LayoutPicker>(panel, "_layoutPicker").gameObject.activeSelf);
    }

    /// <summary>
    /// Instantiate copies only serialized fields and wakes the copy; a frame later a copy that
    /// removed itself compares equal to null, while the original panel is untouched.
    /// </summary>
    private static bool DestroysItself(AdminPanel panel)
    {
        AdminPanel copy = Object.Instantiate(panel);
        Engine.Step();
        return copy == null;
    }

    [Fact]
    public void PrivateRoomPanelShowsTheJoinCodeUnlocksOnlyForTheAdminAndNeverOnTheServer()
    {
        AdminPanel panel = Host.ClientScenes(Layouts);
        Assert.Equal(Host.JoinCode, Get<TMP_Text>(panel, "_joinCodeView").text);
        AssertLocked(panel, true);
        // The lock follows the local player's RoomAdmin flag both ways while the panel lives.
        PlayerUtils.LocalPlayer.Network.RoomAdmin = true;
        AssertLocked(panel, false);
        PlayerUtils.LocalPlayer.Network.RoomAdmin = false;
        AssertLocked(panel, true);
        // Restarted as a server, a new copy of the panel must remove itself.
        NetworkManager.Singleton.Shutdown();
        NetworkManager.Singleton.StartServer();
        Assert.True(DestroysItself(panel));
    }

    [Fact]
    public void GoingPublicLocksThePanelAndMakesTheRoomPublicForEveryone()
    {
        AdminPanel panel = Host.ClientScenes(Layouts);
        PlayerUtils.LocalPlayer.Network.RoomAdmin = true;
        // Clicking as admin makes the room public.
        Get<Button>(panel, "_goPublicButton").onClick.Invoke();
        // Setting admin again shows that the lock now comes from having gone public rather than
        // from the flag.
        PlayerUtils.LocalPlayer.Network.RoomAdmin = true;
        AssertLocked(panel, true);
        // The client's view of the room and the server-side component must both agree that the
        // room went public.
        Assert.True(ClientMasterInteractor.Instance.GameInfo.Properties.AsBool("mst.roomIsPublic") && Find<AdminPanelServer>().MadePublic.Value);
        Assert.True(Mst.Server.Rooms.Current.Options.IsPublic && DestroysItself(panel));
    }

    [Fact]
    public void AdminsSettingAndLayoutReachTheRoomButNotWhileLocked()
    {
        TMP_Dropdown[] dropdowns = Host.ClientScenes(Layouts).GetComponentsInChildren<TMP_Dropdown>();
        PlayerUtils.LocalPlayer.Network.RoomAdmin = true;
        // Index 1 of the first dropdown is expected to be the Forest map, and of the second the
        // b.txt layout.
        dropdowns[0].value = 1;
        dropdowns[1].value = 1;
        Assert.Equal(("Forest", "layout B"), (Room("map"), Room(AdminPanelServer.CustomLayoutOption)));
        // A non-admin's choice of layout A must not reach the room.
        PlayerUtils.LocalPlayer.Network.RoomAdmin = false;
        dropdowns[1].value = 0;
        Assert.Equal("layout B", Room(AdminPanelServer.CustomLayoutOption));
    }

    [Fact]
    public void ExitRaisesQuitClosesEyesDropsWhatIsHeldAndLoadsTheStartSceneOnce()
    {
        Host.ClientScenes(Layouts);
        Player player = PlayerUtils.LocalPlayer;
        // Any entry works; the test only checks that the list is emptied on exit.
        player.Data.leftHandInteractor.interactablesSelected.Add(null);
        bool quit = false;
        Get<GameEvent>(ModeExit.Instance, "_quitEvent").Raised += value => quit = value;
        int loads = 0;
        // Counts scene loads so the two Exit calls can be shown to load only once.
        SceneManager.sceneLoaded += (scene, mode) => loads++;
        ModeExit.Exit(5);
        // The second call comes while already exiting.
        ModeExit.Exit(1);
        Assert.True(quit && ModeExit.Instance.Exitting);
        // After 1.1 s the eyes are closed and held items dropped; 0.5 s later the client has
        // stopped and the Menu scene is loaded.
        Engine.Run(1.1f);
        Assert.True(EyesClosed(player) && player.Data.leftHandInteractor.interactablesSelected.Count == 0);
        Engine.Run(0.5f);
        Assert.True(!Utils.IsClient && !ModeExit.Instance.Exitting && Scene == "Menu");
        // Five more seconds without a second load show that only one load ever happens.
        Engine.Run(5);
        Assert.Equal(1, loads);
    }

    [Fact]
    public void ExitDoesNothingOfflineOrOnTheServerWhileForceExitGoesToTheNamedOrStartScene()
    {
        // Exit() sets "Menu" as the start scene that ForceExitTo falls back to for an empty name.
        ModeExit exit = Exit();
        Network();
        // Offline and then as server, Exit must not start exiting in either case.
        ModeExit.Exit();
        NetworkManager.Singleton.StartServer();
        ModeExit.Exit();
        Assert.False(exit.Exitting);
        // ForceExitTo works even on the server, and 0.6 s is enough for the scene change.
        ModeExit.ForceExitTo("Lobby");
        Engine.Run(0.6f);
        Assert.Equal("Lobby", Scene);
        ModeExit.ForceExitTo("");
        Engine.Run(0.6f);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void EmissionIsRelitInListedScenesBlackElsewhereAndWhenDestroyed()
    {
        Material lit = new Material(), onServer = new Material();
        Color red = new Color { r = 1, a = 1 };
        lit.SetColor(Shader.PropertyToID("_EmissionColor"), red);
        SceneManager.LoadScene("Lit");
        // Each changer gets one material and lists only the Lit scene as one where emission is on.
        MatsEmissionChanger Changer(Material m) => Engine.Build(() => new GameObject("Emission").AddComponent<MatsEmissionChanger>()
            .With("_materials", new List<MatsEmissionChanger.TargetMaterial> { new() { Material = m } })
            .With("_emissionEnabledLevels", new List<MatsEmissionChanger.TargetScene> { new() { Scene = "Lit" } }));
        MatsEmissionChanger changer = Changer(lit);
        // No emission after the first frame; by the second frame it is enabled and the material's
        // red is kept.
        Engine.Step();
        Assert.False(lit.IsKeywordEnabled("_EMISSION"));
        Engine.Step();
        Assert.True(lit.IsKeywordEnabled("_EMISSION") && lit.GetColor("_EmissionColor").Equals(red));
        // Additive loads leave the active scene as Lit, yet Dark must turn emission black and Lit
        // bring red back, so the loaded scene's name is what counts.
        SceneManager.LoadScene("Dark", LoadSceneMode.Additive);
        Engine.Step();
        Assert.Equal(Color.black, lit.GetColor("_EmissionColor"));
        SceneManager.LoadScene("Lit", LoadSceneMode.Additive);
        Engine.Step();
        Assert.Equal(red, lit.GetColor("_EmissionColor"));
        // Destroying the changer must blacken its material, and a new changer on a server never
        // enables emission.
        Object.Destroy(changer.gameObject);
        Network().StartServer();
        Changer(onServer);
        Engine.Step(2);
        Assert.True(lit.GetColor("_EmissionColor").Equals(Color.black) && !onServer.IsKeywordEnabled("_EMISSION"));
    }

    /// <summary>
    /// Builds MetaAuth with "Playground" as the scene where it acts and runs one frame so that its
    /// Start has run.
    /// </summary>
    private static MetaAuth Auth(string appId)
    {
        MetaAuth auth = Engine.Build(() => new GameObject("MetaAuth").AddComponent<MetaAuth>().With("_playground", "Playground").With("_appId", appId));
        Engine.Step();
        return auth;
    }

    [Fact]
    public void PlaygroundInitializesThePlatformOnceWithAnAppIdAndFetchesTheUser()
    {
        User me = Users.LoggedInUser = new User { ID = 1 };
        // An empty app id never initializes the platform, even in the playground.
        MetaAuth auth = Auth("");
        SceneManager.LoadScene("Playground");
        Assert.False(Core.IsInitialized());
        // With an app id, loading Menu still leaves the platform down: only the playground scene
        // starts it.
        auth.With("_appId", "app");
        SceneManager.LoadScene("Menu");
        Assert.False(Core.IsInitialized());
        SceneManager.LoadScene("Playground");
        // A second playground load after the user changed must keep the first user, so
        // initialization and the fetch happen once.
        Users.LoggedInUser = new User { ID = 2 };
        SceneManager.LoadScene("Playground");
        Assert.Same(me, auth.User);
    }

    [Fact]
    public void FriendRequestLaunchesOnlyForNonFriendsOnceInitializedAndAPlatformErrorStopsBeforeTheUser()
    {
        // User 7 is already a friend.
        Users.Friends.Add(new User { ID = 7 });
        MetaAuth auth = Auth("app");
        // Before any initialization this request must not launch.
        auth.SendFriendRequest(9);
        // With no logged-in user the fetch reports an error and User stays null.
        SceneManager.LoadScene("Playground");
        Assert.Null(auth.User);
        Users.LoggedInUser = new User { ID = 1 };
        auth.SendFriendRequest(7);
        auth.SendFriendRequest(9);
        // Only 9, once: the request sent before initialization and the one to friend 7 launched
        // nothing.
        Assert.Equal(new ulong[] { 9 }, Users.FriendRequestsLaunched);
    }

    [Fact]
    public void MirrorShowsOnlyWhileTheLocalPlayerIsInsideOrAnyoneOffline()
    {
        Host.ClientScenes(Layouts);
        // One collider belongs to the local player, one to another player; a third, further down,
        // belongs to no player.
        Collider local = PlayerUtils.LocalPlayer.GetComponentsInChildren<Collider>()[0], other = Host.Player(2).GetComponentsInChildren<Collider>()[0];
        GameObject mirror = Find<Mirror>().gameObject, surface = Get<GameObject>(Find<Mirror>(), "_renderObj");
        // Neither another player nor a stray collider may show the mirror or bring up its camera.
        mirror.SendMessage("OnTriggerEnter", other);
        mirror.SendMessage("OnTriggerEnter", new GameObject().AddComponent<Collider>());
        Assert.False(surface.activeSelf || Find<Camera>() != null);
        mirror.SendMessage("OnTriggerEnter", local);
        Assert.True(surface.activeSelf && Find<Camera>() != null);
        mirror.SendMessage("OnTriggerExit", local);
        // Offline the local-player rule no longer applies, so another player's collider is enough
        // to show it.
        NetworkManager.Singleton.Shutdown();
        Assert.False(surface.activeSelf);
        mirror.SendMessage("OnTriggerEnter", other);
        Assert.True(surface.activeSelf);
    }

    [Fact]
    public void MenuCardFiresAtOnceOrWhenItsTimerFills()
    {
        // A bare object carries every part the card uses: timer image, action event, and a
        // renderer whose material slot 1 receives the texture.
        GameObject go = new GameObject("Card");
        Material slot = new Material();
        Texture2D texture = new Texture2D(1, 1);
        Image timer = go.AddComponent<Image>();
        go.AddComponent<MenuAction>().OnInteractionHappened = new UnityEvent();
        int fired = 0;
        go.GetComponent<MenuAction>().OnInteractionHappened.AddListener(() => fired++);
        go.AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material(), slot };
        MenuCard card = go.AddComponent<MenuCard>().With("_renderer", go.GetComponent<SkinnedMeshRenderer>()).With("_materialId", 1);
        // Without a timer a single Interact fires the action at once.
        card.Setup(1, texture, go);
        card.Interact();
        // With the timer, four Interacts fill it almost completely without firing; the next two
        // bring the second firing, and ResetTimer empties it.
        card.Setup(1, texture, go, timer, true, 0.09f);
        for (int i = 0; i < 4; i++) card.Interact();
        Assert.True(fired == 1 && slot.GetTexture("_Item") == texture && timer.fillAmount > 0.88f);
        card.Interact();
        card.Interact();
        card.ResetTimer();
        Assert.True(fired == 2 && timer.fillAmount == 0);
    }
}

public class FiltersTests : World
{
    /// <summary>
    /// xUnit makes a new instance for each test; field initializers run before the World
    /// constructor, so Host.Filters() is called before that test's reset.
    /// </summary>
    private readonly MatchmakingFilters _filters = Host.Filters();

    /// <summary>
    /// Rating is always added; Matches only when given, so null means a user with no match count.
    /// </summary>
    private static void SignIn(string matches, string rating = "0")
    {
        UserAttributes.Instance = new UserAttributes();
        UserAttributes.Instance.Attributes.Add(new UserAttribute { key = "Rating", value = rating });
        if (matches != null) UserAttributes.Instance.Attributes.Add(new UserAttribute { key = "Matches", value = matches });
    }

    /// <summary>
    /// Build wakes the party before it returns, so PlayersCount is assigned after Awake.
    /// </summary>
    private static void Party(int players) => Engine.Build(() => new GameObject("Party").AddComponent<PlayerParty>()).PlayersCount = players;

    [Fact]
    public void BrowsingAddsPartyRankGroupAndNewbieOnlyWhenTheyApply()
    {
        Party(2);
        SignIn("3", "1500");
        MstProperties props = _filters.CreateForBrowsing();
        // Party of 2, 3 matches and rating 1500: party size 2, ranked ANY, rank group Silver and
        // the newbie mark.
        Assert.True(props.Has("browsing") && props.Has("newbie") && props.AsBool("mst.roomIsPublic"));
        Assert.Equal(("2", "ANY", "Silver"), (props.AsString("partySize"), props.AsString("ranked"), props.AsString("rankGroup")));
        // Ten matches drop the newbie mark.
        SignIn("10");
        Assert.False(_filters.CreateForBrowsing().Has("newbie"));
        UserAttributes.Instance = null;
        Party(1);
        // Signed out and alone, none of the party, rank or newbie filters apply.
        props = _filters.CreateForBrowsing();
        Assert.False(props.Has("partySize") || props.Has("rankGroup") || props.Has("newbie"));
    }

    [Fact]
    public void CustomMarksAPrivateTurnedPublicRoomAndANewbieWithoutMatches()
    {
        Party(3);
        SignIn(null);
        // No Matches attribute at all counts as a newbie; 12 matches does not.
        MstProperties props = _filters.CreateForCustom();
        Assert.True(props.AsBool("mst.roomIsPublic") && props.Has("mst.roomWasPrivate") && props.Has("newbie") && props.AsString("partySize") == "3");
        SignIn("12");
        Assert.False(_filters.CreateForCustom().Has("newbie"));
    }

    [Fact]
    public void CreateForFollowsTheRoomsVisibilityModesAndQuickPlay()
    {
        SignIn("0");
        GameModeInfo ranked = new GameModeInfo { Name = "Duel", Ranked = true }, casual = new GameModeInfo { Name = "Party" };
        MstProperties Create(RoomInfo room, bool onlyJoin, params string[] excluded) => _filters.CreateFor(room, new GamesToExclude(excluded), onlyJoin);
        // A private named room being joined gives its name, public False, its single mode Duel and
        // the Bronze group for rating 0.
        MstProperties props = Create(new RoomInfo { Name = "K7Q2", ModesInfo = { ranked } }, true);
        Assert.Equal("K7Q2 False Duel  Bronze", string.Join(" ", new[] { "mst.roomName", "mst.roomIsPublic", "roomMode", "ranked", "rankGroup" }.Select(props.AsString)));
        Assert.False(props.Has("newbie") || props.Has("gamesToExclude") || Create(new RoomInfo { ModesInfo = { ranked } }, false).Has("mst.roomName"));
        // Two modes are joined with "|" and give ranked ANY; the excluded address is passed
        // through as given.
        props = Create(new RoomInfo { IsPublic = true, ModesInfo = { ranked, casual } }, false, "10.0.0.5:7777");
        Assert.Equal(("Duel|Party", "ANY", "10.0.0.5:7777"), (props.AsString("roomMode"), props.AsString("ranked"), props.AsString("gamesToExclude")));
        Assert.True(props.Has("newbie"));
        UserAttributes.Instance = null;
        // A quick-play room while signed out gives only the quick mark, with no mode, ranked or
        // newbie filter.
        props = Create(new RoomInfo { IsPublic = true, IsQuick = true, ModesInfo = { ranked } }, false);
        Assert.True(props.Has("quick") && !props.Has("roomMode") && !props.Has("ranked") && !props.Has("newbie"));
    }
}
