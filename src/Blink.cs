using UnityEngine;

/// <summary>
/// Closes the local player's eyes (the eyelids cover the view), and opens them after the duration
/// unless they stay closed.
/// </summary>
public class Blink : MonoBehaviour
{
    [SerializeField] private GameObject _eyelids;

    public void CloseEyes(float duration, bool stayClosed)
    {
        _eyelids.SetActive(true);
        if (!stayClosed)
        {
            Utils.WaitAndPerform(duration, () => _eyelids.SetActive(false));
        }
    }
}
