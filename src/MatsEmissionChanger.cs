/*
 * Switches emission on or off for a configured list of materials, depending on whether the loaded
 * scene is in the enabled list. On clients, Start caches each material's starting emission color
 * and subscribes to scene loads. It then applies the rule to the scene already active, because
 * that scene's load event has already passed. Each change turns the _EMISSION keyword off and, one
 * frame later, back on with either the cached color or black. Servers return from Start before any
 * of this is set up.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class MatsEmissionChanger : MonoBehaviour
{
    [System.Serializable]
    public class TargetMaterial
    {
        public Material Material;
    }
    [System.Serializable]
    public class TargetScene
    {
        [Scene]public string Scene;
    }
    private const string _logStart = "[MatsEmissionChanger]";

    [SerializeField]  private List<TargetMaterial> _materials = new List<TargetMaterial>();
    [SerializeField]  private List<TargetScene> _emissionEnabledLevels = new List<TargetScene>();
    private int _colorParamId;
    /// <summary>
    /// Index-aligned with _materials, filled once in Start with each material's starting emission
    /// color.
    /// </summary>
    private readonly List<Color> _emissionColors = new List<Color>();

    private void Start()
    {
        if (Utils.IsServer)
        {
            return;
        }
        _colorParamId = Shader.PropertyToID("_EmissionColor");
        _materials.ForEach(m => _emissionColors.Add(m.Material.GetColor(_colorParamId)));
        SceneManager.sceneLoaded += OnSceneLoaded;
        OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        for (int i = 0; i < _materials.Count; i++)
        {
            // When this object is destroyed, every listed material is left with black emission.
            _materials[i].Material.SetColor(_colorParamId, Color.black);
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        ChangeEmissionByScene(scene);
    }

    private void ChangeEmissionByScene(Scene scene)
    {
        // Emission stays off unless the scene name equals one of the enabled entries.
        bool state = false;

        for (int i = 0; i < _emissionEnabledLevels.Count; i++)
        {
            if (_emissionEnabledLevels[i].Scene == scene.name)
            {
                state = true;
                break;
            }
        }
        Logger.Log($"{_logStart} Scene {scene.name} loaded! Materials emission target state: {state}");
        ChangeEmission(state);
    }

    private void ChangeEmission(bool state)
    {
        for (int i = 0; i < _materials.Count; i++)
        {
            // Copies the loop index so that each delayed callback uses its own material, not the
            // final value of i.
            int curId = i;
            // The keyword is turned off now and back on inside the callback that Utils.W1Frame
            // runs later.
            _materials[curId].Material.DisableKeyword("_EMISSION");
            Utils.W1Frame(() =>
            {
                _materials[curId].Material.EnableKeyword("_EMISSION");
                // Enabled state restores the emission color found at start; the off state forces black.
                _materials[curId].Material.SetColor(_colorParamId, state ? _emissionColors[curId] : Color.black);
            });
        }
    }
}
