/*
 * Forwards an Invoke call to whatever listeners are wired to OnInteractionHappened.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuAction : MonoBehaviour
{
    public UnityEvent OnInteractionHappened;

    public void Invoke()
    {
        OnInteractionHappened.Invoke();
    }
}
