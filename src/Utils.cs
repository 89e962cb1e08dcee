/*
 * The network flags read NetworkManager.Singleton on each call, and with no manager they count as
 * offline and as neither server nor client. Delayed calls share one hidden runner, made on first
 * use and kept across scene loads, so a wait started before a scene change still completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// This process's network role, delayed calls on a runner kept across scenes, scene loading and
/// dropping what the hands hold.
/// </summary>
public static class Utils
{
    private class Runner : MonoBehaviour { }

    private static Runner _runner;

    public static bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;
    public static bool IsNotServer => !IsServer;
    public static bool IsClient => NetworkManager.Singleton != null && NetworkManager.Singleton.IsClient;
    public static bool IsOffline => NetworkManager.Singleton == null || !NetworkManager.Singleton.IsListening;
    /// <summary>
    /// Needs NetworkManager.Singleton to exist.
    /// </summary>
    public static ulong LocalClientId => NetworkManager.Singleton.LocalClientId;

    public static void WaitAndPerform(float seconds, Action action) => Perform(WaitForSeconds(seconds), action);

    /// <summary>
    /// With null, the coroutine waits one frame before running the action.
    /// </summary>
    public static void W1Frame(Action action) => Perform(null, action);

    private static void Perform(object wait, Action action)
    {
        // This is also true after the runner's object has been destroyed, because Unity's ==
        // treats destroyed objects as null, so a new runner is made then.
        if (_runner == null)
        {
            _runner = new GameObject(nameof(Utils)).AddComponent<Runner>();
            // DontDestroyOnLoad on a component keeps its whole root object.
            UnityEngine.Object.DontDestroyOnLoad(_runner);
        }
        _runner.StartCoroutine(PerformRoutine(wait, action));
    }

    private static IEnumerator PerformRoutine(object wait, Action action)
    {
        yield return wait;
        action();
    }

    public static WaitForSeconds WaitForSeconds(float seconds) => new WaitForSeconds(seconds);

    public static void LoadScene(string scene) => SceneManager.LoadScene(scene);

    /// <summary>
    /// Yields one frame at a time until the active scene has this name, and ends at once if that
    /// scene is already active.
    /// </summary>
    public static IEnumerator WaitUntilSceneIsActiveRoutine(string scene)
    {
        while (SceneManager.GetActiveScene().name != scene)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Drops whatever the hands hold, so that nothing is carried into the next scene.
    /// </summary>
    public static void Flush(XRInteractionManager interactionManager)
    {
        List<IXRInteractor> interactors = new List<IXRInteractor>();
        interactionManager.GetRegisteredInteractors(interactors);
        foreach (IXRInteractor interactor in interactors)
        {
            // Only interactors that can select hold anything; the others are skipped.
            if (interactor is IXRSelectInteractor selectInteractor)
            {
                interactionManager.CancelInteractorSelection(selectInteractor);
            }
        }
    }
}
