/*
 * A shared asset event that passes one bool to every listener when raised.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "GameEvent", menuName = "SO/GameEvent", order = 53)]
public class GameEvent : ScriptableObject
{
    public event UnityAction<bool> Raised;

    public void Raise(bool value) => Raised?.Invoke(value);
}
