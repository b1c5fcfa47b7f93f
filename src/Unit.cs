using UnityEngine;
using Assets.OffenseTD.Core.Managers;

/// <summary>
/// A unit of the player's squad. It rides in a PathNavigation slot and fights as a tower does. The
/// shop fields describe it in the menu's shop, whose spinning preview is never initialized and so
/// stays idle.
/// </summary>
public class Unit : BaseUnit
{
    [Header("Shop")]
    public int UnitLevel;
    public string UnitCategory;
    public bool DefaultAvailable;
    public bool BlueprintAcquired;
    public string BlueprintName;
    public bool CreditPriced = true;
    public int UnitPrice;
    public int UnitCrystalPrice;
    public int TechPrice;
    [Tooltip("Index in GameSettings.Units of the unit to own first; -1 for none")]
    public int RequiredUnit = -1;

    [HideInInspector]
    public bool IsSellable = true;
    [HideInInspector]
    public bool MustBeKeptAlive;

    // The neighbours' shield power currently added to TotalSP.
    private float appliedShieldPower;

    protected override void Awake()
    {
        base.Awake();
        // Set before Start, so a unit sold or hit in the frame it was bought can reach them.
        gameManager = GameManager.instance;
        uiManager = UIManager.instance;
    }

    protected override void Start()
    {
        base.Start();
        // Only PathNavigation.CreateUnit initializes a unit.
        if (unitStat == null)
            return;

        gameManager.activeUnits += ActiveUnit;
        unitStat.gameObject.SetActive(true);
        SetUnitUIPosition();
        uiManager.updateUI += SetUnitUIPosition;
    }

    public override void ApplyDamage(float damage)
    {
        if (destroyed)
            return;

        base.ApplyDamage(damage);

        // The hit that destroyed it: the units behind move up, then shields, slots and camera
        // follow the new order.
        if (destroyed)
        {
            PathNavigation pathNavigation = PathNavigation.instance;
            pathNavigation.ShiftUnitUp(this);
            // With no unit behind, its slot would keep it until the end of the frame.
            for (int i = 0; i < gameManager.UnitSlot; i++)
            {
                if (pathNavigation.GetUnit(i) == this)
                    pathNavigation.SetUnit(i, null);
            }

            gameManager.SetupShield();
            uiManager.RefreshUnitUISlot();
            gameManager.RefocusCameraOnUnit();

            // A level already over is not lost again, and only the loss of the last unit checks.
            if (Global.currentMode != GameMode.Win && Global.currentMode != GameMode.Lose)
            {
                if (MustBeKeptAlive)
                    gameManager.LevelEnd(false);
                else if (gameManager.GetTotalUnits() == 0)
                    gameManager.CheckTotalUnits();
            }
        }
    }

    /// <summary>
    /// Removes the unit and returns its value; the caller frees its slot.
    /// </summary>
    public int SellUnit()
    {
        int value = UnitValue();
        destroyed = true;
        DestroyUnit();
        return value;
    }

    /// <summary>
    /// Price, which upgrades raise, scaled by health: 200 at 60% health is worth 120.
    /// </summary>
    public int UnitValue()
    {
        return (int)(Price * HP / TotalHP);
    }

    /// <summary>
    /// While on, the shield total is the unit's own plus extraPower. Only the change from the last
    /// call is applied, so SetupShield may run any number of times. Added power comes charged.
    /// </summary>
    public void ActivateShield(bool activate, float extraPower)
    {
        float power = activate ? extraPower : 0f;
        float change = power - appliedShieldPower;
        appliedShieldPower = power;

        TotalSP += change;
        HasShield = activate;
        SP = CurrentSP + change;
    }

    /// <summary>
    /// A blueprint missing from the player data leaves BlueprintAcquired as set on the unit.
    /// </summary>
    public void CheckBlueprint()
    {
        foreach (BlueprintManager blueprint in PlayerData.Data.Blueprints)
        {
            if (blueprint.BlueprintName == BlueprintName)
                BlueprintAcquired = blueprint.Acquired;
        }
    }
}
