/*
 * Decides, when a game ends on the server, whether to reload the mode in place or send everyone a
 * quit event. Finish marks the server as in transition and picks a reload when the room is
 * persistent. It also picks one when more than one player remains, the version is up to date and
 * the reload count is under the limit. It checks that choice again after the delay. The reload
 * coroutine loads the reload scene additively and restarts the clients. It waits for players to
 * report loaded, kicking those still loading after the timeout, then despawns the old GameMode,
 * restarts the server and reopens the room. _reloading and _reloads are shared across Finish,
 * ReloadGameMode and the coroutine.
 */
using System.Collections;
using MasterServerToolkit.MasterServer;
using UnityEngine;
using UnityEngine.Events;

public class ModeFinisher : MonoBehaviour
{
    [SerializeField] private Game _game;
    [SerializeField] private float _exitDelay;
    [SerializeField] private float _reloadDelay;
    [SerializeField] private int _reloadsAmountLimit;
    [Scene][SerializeField] private string _reloadScene;
    [SerializeField] private float _playersLoadingTimeout;
    [SerializeField] private GameVersionValidator _versionValidator;

    private const string _logStart = "[ModeFinisher]";
    private bool _reloading;
    private int _reloads;

    public event UnityAction ReloadStarted;
    public event UnityAction ReloadFinished;

    public void Finish()
    {
        Logger.Log($"{_logStart} In Finish");

        _game.DedicatedServer.UpdateInTransitionState(true);
        System.Action targetAction = Exit;
        int finalReloadsLimit = _reloadsAmountLimit;

        // A RoomReloadsLimit argument other than -1 replaces the serialized limit. For example,
        // with a serialized 3 and an argument of 5, four earlier reloads are still below the
        // limit.
        if (Mst.Args.RoomReloadsLimit != -1)
        {
            finalReloadsLimit = Mst.Args.RoomReloadsLimit;
        }
        // Computed once here and captured by the delayed callback, so later changes to _reloads
        // are not seen by the re-check.
        bool belowLimit = _reloads < finalReloadsLimit;

        float finalDelay = _exitDelay;

        if (Mst.Args.RoomPersistent || (PlayersRegistry.Count > 1 && _versionValidator.UpToDate && belowLimit))
        {
            targetAction = ReloadGameMode;
            finalDelay = _reloadDelay;
        }

        Utils.WaitAndPerform(finalDelay, () =>
        {
            // After the delay, a planned reload drops back to Exit if the room is not persistent
            // and the player count or version no longer qualifies. An Exit is never upgraded to a
            // reload.
            if (targetAction == (System.Action)ReloadGameMode && !Mst.Args.RoomPersistent && !(PlayersRegistry.Count > 1 && _versionValidator.UpToDate && belowLimit))
            {
                targetAction = Exit;
            }
            targetAction?.Invoke();
        });
    }

    private void Exit()
    {
        Logger.Log($"{_logStart} Sending Quit Event");
        _game.GameMode.ClientServerInteractor.SendQuitEvent();
    }

    private void ReloadGameMode()
    {
        // A reload requested while another is running is ignored and does not count toward the
        // limit.
        if (_reloading)
        {
            return;
        }
        _reloads++;
        Logger.Log($"{_logStart} Reloads amount changed to: {_reloads}");
        StartCoroutine(ReloadRoutine());
    }

    private IEnumerator ReloadRoutine()
    {
        Logger.Log($"======================= {_logStart} RELOAD STARTED!");
        _reloading = true;
        ReloadStarted?.Invoke();

        Logger.Log($"{_logStart} Destroying non-player network objects");
        // Starting to load the new scene
        NetworkSceneLoader.Instance.LoadLevel(_reloadScene, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        
        // Waiting for new scene to become Active
        yield return StartCoroutine(Utils.WaitUntilSceneIsActiveRoutine(_reloadScene));

        Logger.Log($"{_logStart} Moving all players to CommonRoom");
        // Telling the CommonRoom to restart the mode
        _game.GameMode.ClientServerInteractor.NetworkRestart();

        // Waiting for all players to be loaded into the CommonRoom
        float waitingTime = _playersLoadingTimeout;
        // The loop polls every 0.25 s. For example, with a 5 s timeout, after 20 polls waitingTime
        // reaches 0, and the next pass kicks every player still loading.
        float deltaTime = 0.25f;
        bool allLoaded = false;
        while (!allLoaded)
        {
            allLoaded = true;
            for (int i = 0; i < PlayersRegistry.Count; i++)
            {
                Player player = PlayersRegistry.Players[i];
                // Null entries and players that have already loaded the restart level are skipped.
                if (player == null || player.Network.RestartLevelLoaded)
                {
                    continue;
                }
                if (waitingTime <= 0)
                {
                    player.Network.Kick(KickSource.LoadingTimeout);
                }
                else
                {
                    allLoaded = false;
                    // One player still loading before the timeout is enough to wait another
                    // interval.
                    break;
                }
            }
            if (!allLoaded)
            {
                yield return Utils.WaitForSeconds(deltaTime);
                waitingTime -= deltaTime;
            }
        }
        
        Logger.Log($"{_logStart} Destroying old GameMode");
        // Destroying the old GameMode
        _game.GameMode.Despawn();

        // The 0.5 s pause here and the 6 s pause further on are fixed delays, not waits on a
        // signal.
        yield return Utils.WaitForSeconds(0.5f);

        Logger.Log($"{_logStart} Loading CommonRoom & Spawning new GameMode");
        // Requesting the DedicatedServer to restart the scene.
        // New GameMode should get spawned
        _game.DedicatedServer.Restart();

        // Waiting until new GameMode is working
        yield return Utils.WaitForSeconds(6f);
        Logger.Log($"{_logStart} Opening Room");
        _game.DedicatedServer.OpenRoom(false);
        // Called with no argument, unlike the true passed in Finish.
        _game.DedicatedServer.UpdateInTransitionState();

        _reloading = false;
        Logger.Log($"======================= {_logStart} RELOAD FINISHED!");
        // Listeners hear ReloadFinished only after the room has been reopened.
        ReloadFinished?.Invoke();
    }
}
