/*
 * Provides the client-side panel that lets the admin of a private room see the join code, edit
 * settings, upload a custom layout and make the room public. It destroys itself on the server, or
 * when the room is already marked public. Controls start disabled. InitServerInteractor subscribes
 * to the server's MadePublic value and, while the room is private, requests the join code and
 * initializes the settings. OnRoomAdminChanged enables the controls only for the local admin while
 * the room is private. Going public disables everything and stores the flag in the game info
 * properties.
 */
using Runtime.Configs;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdminPanel : MonoBehaviour
{
    [SerializeField] private GameObject _joinSection;
    [SerializeField] private TMP_Text _joinCodeView;
    [SerializeField] private Button _goPublicButton;
    [SerializeField] private Transform _settingsContainer;
    [SerializeField] private LayoutPicker _layoutPicker;
    /// <summary>
    /// Filled from the container's children in Awake; it stays empty when Awake destroys the object
    /// early, so the loop in OnDestroy does nothing.
    /// </summary>
    private List<AdminPanelSetting> _settings = new ();

    private const string _logStart = "[AdminPanel]";

    private ClientServerInteractor _interactor;

    private void Awake()
    {
        // Hidden before the early-destroy checks, so it is never shown on a server or for a public
        // room.
        if(_layoutPicker != null)
        {
            _layoutPicker.gameObject.SetActive(false);
        }

        if (Utils.IsServer)
        {
            Destroy(gameObject);
            return;
        }

        bool roomIsPublic = ClientMasterInteractor.Instance.GameInfo.Properties.AsBool("mst.roomIsPublic", false);

        if (roomIsPublic)
        {
            Destroy(gameObject);
            return;
        }

        _goPublicButton.onClick.AddListener(GoPublic);
        _settings = _settingsContainer.GetComponentsInChildren<AdminPanelSetting>().ToList();

        // Everything stays disabled until admin status is known.
        UpdateInteractableState(false);

        Logger.Log($"{_logStart} room private: {!roomIsPublic}");
    }

    private void UpdateInteractableState(bool state)
    {
        _joinSection.SetActive(state);
        _goPublicButton.interactable = state;
        if (_settings.Count > 0)
        {
            for (int i = 0; i < _settings.Count; i++)
            {
                _settings[i].UpdateInteractableState(state);
            }
        }
        _layoutPicker.gameObject.SetActive(state);
        _layoutPicker.Dropdown.interactable = state;
        // Removing the handler before adding it keeps at most one subscription, however often the
        // state is updated.
        _layoutPicker.PickedAndLoaded -= UploadCustomLayout;
        if (state)
        {
            _layoutPicker.PickedAndLoaded += UploadCustomLayout;
        }
    }

    private void OnDestroy()
    {
        _goPublicButton.onClick.RemoveAllListeners();
        for (int i = 0; i < _settings.Count; i++)
        {
            _settings[i].Dispose();
        }
        if (_interactor != null)
        {
            // Removing JoinCodeChanged is a no-op if the code already arrived and
            // OnJoinCodeChanged unsubscribed itself.
            _interactor.AdminPanelServer.MadePublic.OnValueChanged -= OnMadePublicChanged;
            _interactor.AdminPanelServer.JoinCodeChanged -= OnJoinCodeChanged;
        }
        if(_layoutPicker != null)
        {
            _layoutPicker.PickedAndLoaded -= UploadCustomLayout;
        }
    }

    public void InitServerInteractor()
    {
        if (Utils.IsServer) return;
        // Only the first successful lookup subscribes.
        if (_interactor != null) return;

        if (ObjectsRegistry.TryGetObjectOfType(typeof(ClientServerInteractor), out MonoBehaviour mb))
        {
            _interactor = (ClientServerInteractor)mb;
            _interactor.AdminPanelServer.MadePublic.OnValueChanged += OnMadePublicChanged;

            // For a room that is already public, no join code is requested and settings are not
            // initialized.
            if (_interactor.AdminPanelServer.MadePublic.Value == false)
            {
                _interactor.AdminPanelServer.JoinCodeChanged += OnJoinCodeChanged;
                // The reply arrives through JoinCodeChanged and is handled once by
                // OnJoinCodeChanged.
                _interactor.AdminPanelServer.RequestJoinCodeServerRpc(Utils.LocalClientId);
                InitSettings();
            }

            Logger.Log($"{_logStart} Initialized!");
        }
    }

    private void InitSettings()
    {
        GameModeInfo modeInfo = ClientMasterInteractor.Instance.ModeInfo;

        for (int i = 0; i < _settings.Count; i++)
        {
            _settings[i].Init(_interactor, modeInfo);
        }
    }

    private void OnJoinCodeChanged(string value)
    {
        // One-shot handler: only the first join code is shown, and later changes are ignored.
        _interactor.AdminPanelServer.JoinCodeChanged -= OnJoinCodeChanged;

        _joinCodeView.text = value;
    }

    private void GoPublic()
    {
        // Applied locally at once, before the server confirms; when MadePublic later changes, the
        // same update runs again with the same value.
        OnMadePublicChanged(true, true);
        _interactor.AdminPanelServer.GoPublicServerRpc();
    }

    private void OnMadePublicChanged(bool prev, bool cur)
    {
        // Public means every control is disabled; private re-enables them, whatever the local
        // player's admin status.
        UpdateInteractableState(!cur);
        ClientMasterInteractor.Instance.GameInfo.Properties.Set("mst.roomIsPublic", cur);
    }

    public void OnRoomAdminChanged()
    {
        bool localPlayerIsRoomAdmin = PlayerUtils.LocalPlayer.Network.RoomAdmin;
        // Controls are enabled only when the local player is admin and the room is not yet public.
        UpdateInteractableState(localPlayerIsRoomAdmin && !ClientMasterInteractor.Instance.GameInfo.Properties.AsBool("mst.roomIsPublic", false));
    }

    private void UploadCustomLayout()
    {
        Logger.Log($"{_logStart} Requesting custom layout upload!");
        // The request is silently skipped until InitServerInteractor has found the interactor.
        if(_interactor != null)
        {
            _interactor.CustomLayoutUploadRequest();
        }
    }
}
