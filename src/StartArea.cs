/*
 * A team's start point, listed in ObjectsRegistry from Awake until it is destroyed.
 */
using UnityEngine;

public class StartArea : MonoBehaviour
{
    [SerializeField] private string _team;

    public string Team => _team;

    private void Awake() => ObjectsRegistry.Register(this);

    private void OnDestroy() => ObjectsRegistry.Unregister(this);
}
