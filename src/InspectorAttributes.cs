/*
 * Two inspector attributes: one carries a minimum, a maximum and a step; the other carries no
 * data.
 */
using UnityEngine;

public class SnapRangeAttribute : PropertyAttribute
{
    public readonly float Min, Max, Step;

    public SnapRangeAttribute(float min, float max, float step) => (Min, Max, Step) = (min, max, step);
}

public class SceneAttribute : PropertyAttribute { }
