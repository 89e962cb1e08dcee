/*
 * A menu card that shows an item texture on one material slot of a skinned mesh and invokes the
 * MenuAction on a linked GameObject. A card without a timer fires on every Interact call. A timed
 * card adds up frame time across repeated Interact calls, fills the timer image as it goes, fires
 * when the duration is reached and then starts again from zero. ResetTimer lets a caller drop
 * partial progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCard : MonoBehaviour
{
    [SerializeField] private SkinnedMeshRenderer _renderer;
    [SerializeField] private int _materialId;

    private int _id;
    private Texture2D _texture;
    private GameObject _go;
    private MenuAction _action;

    private Image _timer;
    private bool _hasTimer;
    private float _timePassed;
    private float _timerDuration;

    public bool HasTimer => _hasTimer;

    public void Setup(int id, Texture2D texture, GameObject GO, Image timer = null, bool hasTimer = false, float timerDuration = 0)
    {
        _id = id;
        _texture = texture;
        _go = GO;
        // The linked GameObject is expected to carry a MenuAction, which PerformInteraction
        // invokes.
        _action = _go.GetComponent<MenuAction>();
        _renderer.materials[_materialId].SetTexture("_Item", texture);
        
        _timer = timer;
        if (_timer != null)
        {
            _timer.fillAmount = 0;
        }
        _hasTimer = hasTimer;
        _timePassed = 0;
        _timerDuration = timerDuration;
    }

    public void Interact()
    {
        if (!_hasTimer)
        {
            PerformInteraction();
            return;
        }

        _timePassed += Time.deltaTime;
        // Fill is the elapsed share of the duration. For example, with a 2 s duration and 1 s of
        // accumulated Interact calls, the image is half full.
        _timer.fillAmount = _timePassed / _timerDuration;
        if (_timePassed >= _timerDuration)
        {
            // Progress restarts after firing, so holding the interaction fires again once every
            // duration.
            _timePassed = 0;
            PerformInteraction();
        }
    }

    private void PerformInteraction()
    {
        Logger.Log($"[{nameof(MenuCard)}] [{nameof(PerformInteraction)}] Trying to interact with card {_id}; Connected GO: {_go.name}");
        _action.Invoke();
    }

    public void ResetTimer()
    {
        _timePassed = 0;
        if (_timer != null)
        {
            _timer.fillAmount = 0;
        }
    }
}
