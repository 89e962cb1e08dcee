/*
 * The left-hand interactor, assigned by whoever builds the player, plus sibling components fetched
 * on each access.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

public class PlayerData : MonoBehaviour
{
    public XRBaseInteractor leftHandInteractor;

    public NetworkPlayer NetworkPlayer => GetComponent<NetworkPlayer>();
    public Mover Mover => GetComponent<Mover>();
    public HandsBoost HandsBoost => GetComponent<HandsBoost>();
}
