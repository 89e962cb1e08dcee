/*
 * Options are read from the folder once, in Awake, sorted by path, so files added later don't
 * show. A pick reads the whole file into Layout before PickedAndLoaded listeners run, so they can
 * read it there. The folder must exist when the picker wakes.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Lists a folder's layout files; picking one loads its text and raises PickedAndLoaded.
/// </summary>
public class LayoutPicker : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown _dropdown;
    [SerializeField] private string _layoutsFolder;

    public event UnityAction PickedAndLoaded;

    public TMP_Dropdown Dropdown => _dropdown;
    public string Layout { get; private set; }

    private void Awake()
    {
        _dropdown.options = Directory.GetFiles(_layoutsFolder).Order().Select(f => new TMP_Dropdown.OptionData(Path.GetFileName(f))).ToList();
        _dropdown.onValueChanged.AddListener(OnPicked);
    }

    private void OnPicked(int index)
    {
        Layout = File.ReadAllText(Path.Combine(_layoutsFolder, _dropdown.options[index].text));
        PickedAndLoaded?.Invoke();
    }
}
