using Runtime.Configs;
using TMPro;
using UnityEngine;

/// <summary>
/// One room option on the admin panel; the admin's pick goes through the interactor to the server.
/// </summary>
public class AdminPanelSetting : MonoBehaviour
{
    [SerializeField] private string _option;
    [SerializeField] private TMP_Dropdown _dropdown;

    private ClientServerInteractor _interactor;

    public void Init(ClientServerInteractor interactor, GameModeInfo modeInfo)
    {
        _interactor = interactor;
        _dropdown.onValueChanged.AddListener(OnValueChanged);
    }

    public void UpdateInteractableState(bool state) => _dropdown.interactable = state;

    public void Dispose() => _dropdown.onValueChanged.RemoveListener(OnValueChanged);

    private void OnValueChanged(int index)
    {
        _interactor.AdminPanelServer.SetRoomOptionServerRpc(_option, _dropdown.options[index].text);
    }
}
