/*
 * Loads a scene through the network scene manager and makes it the active scene; Instance points
 * to the last loader to wake.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkSceneLoader : MonoBehaviour
{
    public static NetworkSceneLoader Instance { get; private set; }

    private void Awake() => Instance = this;

    public void LoadLevel(string scene, LoadSceneMode mode)
    {
        NetworkManager.Singleton.SceneManager.LoadScene(scene, mode);
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
    }
}
