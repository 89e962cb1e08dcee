/*
 * The spawned game mode; it reaches its interactor and despawns its own network object.
 */
using Unity.Netcode;

public class GameMode : NetworkBehaviour
{
    public ClientServerInteractor ClientServerInteractor => GetComponent<ClientServerInteractor>();

    public void Despawn() => NetworkObject.Despawn();
}
