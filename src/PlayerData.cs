using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// The parts of a player's rig that other scripts reach.
/// </summary>
public class PlayerData : MonoBehaviour
{
    public XRBaseInteractor leftHandInteractor;

    public NetworkPlayer NetworkPlayer => GetComponent<NetworkPlayer>();
    public Mover Mover => GetComponent<Mover>();
    public HandsBoost HandsBoost => GetComponent<HandsBoost>();
}
