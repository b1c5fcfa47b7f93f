/*
 * Holds the current GameMode in a static property reachable from anywhere.
 */
using UnityEngine;

public class Global
{
    public static GameMode currentMode { get; set; }
}
