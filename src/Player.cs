/*
 * The player's root: it reaches its sibling parts through GetComponent on each access and is
 * listed in PlayersRegistry from Awake until OnDestroy.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public NetworkPlayer Network => GetComponent<NetworkPlayer>();
    public PlayerData Data => GetComponent<PlayerData>();
    public Blink Blink => GetComponent<Blink>();
    public bool IsLocalPlayer => Network.IsLocalPlayer;

    private void Awake() => PlayersRegistry.Register(this);

    private void OnDestroy() => PlayersRegistry.Unregister(this);
}
