using UnityEngine;

/// <summary>
/// Markers over the level's targets, shown only in the tactical view.
/// </summary>
public class TargetIndicator : MonoBehaviour
{
    public GameObject[] Targets = new GameObject[0];

    public static TargetIndicator instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowTarget(bool show)
    {
        for (int i = 0; i < Targets.Length; i++)
        {
            // Markers whose target is gone may have been destroyed with it.
            if (Targets[i] != null)
                Targets[i].SetActive(show);
        }
    }
}
