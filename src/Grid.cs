using UnityEngine;

/// <summary>
/// The level's node grid: GridSize is the size of one cell in world units.
/// </summary>
public class Grid : MonoBehaviour
{
    public float GridSize = 1f;
    public bool ShowNodeGizmos = true;

    private static Grid instance;

    /// <summary>
    /// Looked up on first use, so nodes and the path manager can ask for it in any Awake order.
    /// </summary>
    public static Grid Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<Grid>();
            return instance;
        }
    }
}
