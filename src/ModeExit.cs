/*
 * A persistent singleton that leaves the current game mode. It raises the quit event, closes the
 * local player's eyes, shuts down Netcode and loads a scene. Exit works only on an online client
 * and goes to the start scene after an optional delay. ForceExit and ForceExitTo skip those checks
 * and do not wait. Each call stops any running exit routine first, so the latest request wins. The
 * static methods all go through Instance.
 */
using System.Collections;
using Oculus.Platform;
using UnityEngine;

public class ModeExit : MonoBehaviour
{
    [SerializeField] private GameEvent _quitEvent;
    [SerializeField][Scene] private string _startScene;
    public static ModeExit Instance;
    private bool _exitting;

    public bool Exitting => _exitting;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    public static void Exit(float delay = 0)
    {
        Instance.SafeExit_internal(delay);
    }

    public static void ForceExit()
    {
        Instance.ForceExit_internal();
    }

    public static void ForceExitTo(string scene)
    {
        Instance.ForceExit_internal(scene);
    }

    private void SafeExit_internal(float delay = 0)
    {
        if (Utils.IsOffline)
        {
            return;
        }
        if (!Utils.IsClient)
        {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(ExitRoutine(delay, _startScene));
    }
    private void ForceExit_internal(string scene = null)
    {
        // A null or empty scene name falls back to the serialized start scene.
        string inputScene = string.IsNullOrEmpty(scene) ? _startScene : scene;
        StopAllCoroutines();
        StartCoroutine(ExitRoutine(0, inputScene));
    }

    private IEnumerator ExitRoutine(float delay, string scene)
    {
        _exitting = true;
        _quitEvent.Raise(true);

        if (delay > 0)
        {
            yield return Utils.WaitForSeconds(delay);
        }

        if (PlayerUtils.LocalPlayer != null)
        {
            // Closes the local player's eyes and flushes the interaction manager only when a local
            // player exists.
            PlayerUtils.LocalPlayer.Blink.CloseEyes(0.5f, true);
            Utils.Flush(PlayerUtils.LocalPlayer.Data.leftHandInteractor.interactionManager);
        }
        
        // Waits the same 0.5 s that is passed to CloseEyes before shutting Netcode down.
        yield return Utils.WaitForSeconds(0.5f);
        Unity.Netcode.NetworkManager.Singleton.Shutdown();
        // Waits one frame after Shutdown before loading the scene.
        yield return null;
        Utils.LoadScene(scene);

        _exitting = false;
    }
}
