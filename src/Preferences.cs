/*
 * Stores editor preference flags and elevation offsets in an asset, together with a GameSettings
 * reference.
 */
using UnityEngine;

[System.Serializable]
public class Preferences : ScriptableObject
{
    public GameSettings gameSettings;

    public bool ShowPreferences;
    public bool ShowHelpInfo;
    public bool ShowNodeGizmos;
    public bool ShowGridGizmos;
    public bool AutoRotateObject;
    public bool Enable2DMode;

    public bool AddCoordinates;

    public float NodeElevation;
    public float TowerElevation;
    public float ObjectElevation;

    /// <summary>
    /// A new asset turns on preferences, help, both gizmo types and auto-rotation, and lifts nodes
    /// by 0.001. Enable2DMode, AddCoordinates and the other two elevations keep their C# defaults
    /// of false and 0.
    /// </summary>
    public Preferences()
    {
        ShowPreferences = true;
        ShowHelpInfo = true;

        ShowNodeGizmos = true;
        ShowGridGizmos = true;
        AutoRotateObject = true;

        NodeElevation = 0.001f;
    }
}
