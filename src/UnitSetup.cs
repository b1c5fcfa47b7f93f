/*
 * Serializable starting settings for a unit. The constructor stores the integer HP as a float and
 * makes the unit sellable, unlike a default struct.
 */
using UnityEngine;

[System.Serializable]
public struct UnitSetup
{
    public Unit StartingUnit;
    public float StartingHP;
    public int StartingUpgradeLevel;
    public bool IsSellable;
    public bool MustBeKeptAlive;
    public UnitSetup(int startingHP)
    {
        StartingUnit = null;
        StartingHP = startingHP;
        StartingUpgradeLevel = 0;
        IsSellable = true;
        MustBeKeptAlive = false;
    }
}
