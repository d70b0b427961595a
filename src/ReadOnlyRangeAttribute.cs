using UnityEngine;

/// <summary>
/// Shows a computed field in the inspector as a slider from min to max that cannot be moved.
/// </summary>
public class ReadOnlyRangeAttribute : PropertyAttribute
{
    public readonly float min;
    public readonly float max;

    public ReadOnlyRangeAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
