/*
 * Shows a mirror's camera and render object only while a player's root collider is inside the
 * trigger. Online, only the local player's collider counts, so remote players passing through
 * change nothing. Offline, any player's collider does.
 */
using UnityEngine;

public class Mirror : MonoBehaviour
{
    [SerializeField] private Camera _camera;
    [SerializeField] private GameObject _renderObj;

    private void Awake()
    {
        _camera.gameObject.SetActive(false);
        _renderObj.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Colliders without a RootCollider component, such as other body parts or props, are
        // ignored.
        if (!other.TryGetComponent(out RootCollider root))
        {
            return;
        }

        if (root.Player.IsLocalPlayer || Utils.IsOffline)
        {
            _camera.gameObject.SetActive(true);
            _renderObj.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(!other.TryGetComponent(out RootCollider root))
        {
            return;
        }

        if (root.Player.IsLocalPlayer || Utils.IsOffline)
        {
            // Hides the mirror again when that same kind of collider leaves the trigger.
            _renderObj.SetActive(false);
            _camera.gameObject.SetActive(false);
        }
    }
}
