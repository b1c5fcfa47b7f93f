using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Double click detection per key, on unscaled time so fast forward and pause do not change it.
/// </summary>
public class ClickEvent
{
    private const float Interval = 0.3f;
    private Dictionary<string, float> lastClick = new Dictionary<string, float>();

    /// <summary>
    /// Records a click with this key; true when the previous one came within Interval.
    /// </summary>
    public bool DoubleClick(string key)
    {
        float previous;
        bool isDouble = lastClick.TryGetValue(key, out previous) && Time.unscaledTime - previous <= Interval;
        lastClick[key] = Time.unscaledTime;
        return isDouble;
    }

    public void ResetDoubleClick()
    {
        lastClick.Clear();
    }
}
