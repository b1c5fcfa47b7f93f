using UnityEngine;

/// <summary>
/// Panels a click opens and closes; on closing the two lists trade places (UIManager.RefreshUI).
/// A direction of Default switches its panel at once instead of sliding it.
/// </summary>
[System.Serializable]
public class UIDisplay
{
    public GameObject[] EnableUI = new GameObject[0];
    public GameObject[] DisableUI = new GameObject[0];
    public UITransitionDirection[] EnableDirection = new UITransitionDirection[0];
    public UITransitionDirection[] DisableDirection = new UITransitionDirection[0];
}
