using UnityEngine;

/// <summary>
/// Inspector slider from min to max that snaps to step.
/// </summary>
public class SnapRangeAttribute : PropertyAttribute
{
    public readonly float Min, Max, Step;

    public SnapRangeAttribute(float min, float max, float step) => (Min, Max, Step) = (min, max, step);
}

/// <summary>
/// Inspector choice of the build's scenes for a string field.
/// </summary>
public class SceneAttribute : PropertyAttribute { }
