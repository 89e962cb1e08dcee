using UnityEngine;

/// <summary>
/// Where a team starts; registered while it lives.
/// </summary>
public class StartArea : MonoBehaviour
{
    [SerializeField] private string _team;

    public string Team => _team;

    private void Awake() => ObjectsRegistry.Register(this);

    private void OnDestroy() => ObjectsRegistry.Unregister(this);
}
