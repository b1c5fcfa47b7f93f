/*
 * Models a combat unit whose per-frame ActiveUnit call ticks healing, damage over time, shield
 * regeneration and reload. It then either searches for a visible target in range or aims at and
 * fires on the one it already holds. Stats start from the inspector fields, grow through the
 * UnitUpgrade steps applied by UpgradeLevel, and are scaled by multipliers that AddModifier and
 * RemoveModifier keep in balance. Damage arrives through ApplyDamage and is absorbed by the shield
 * first; on death the unit pays its rewards to GameManager and is torn down in DestroyUnit.
 * Initialize must run before HP, SP or UpgradeLevel are set, because their setters write to the
 * stat bar it creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One upgrade step: the price paid to reach it, and the amounts added to the unit's maximum HP,
/// damage, range and shield power when UpgradeLevel passes it.
/// </summary>
[Serializable]
public struct UnitUpgrade
{
    public int UpgradePrice;
    public float HealthUpgrade;
    public float DamageUpgrade;
    public float RangeUpgrade;
    [Header("Shield Unit")]
    public float ShieldPowerUpgrade;

    /// <summary>
    /// Builds a step that only costs money, with every stat increment at zero.
    /// </summary>
    public UnitUpgrade(int upgradePrice)
    {
        UpgradePrice = upgradePrice;
        HealthUpgrade = 0.0f;
        DamageUpgrade = 0.0f;
        RangeUpgrade = 0.0f;
        ShieldPowerUpgrade = 0.0f;
    }
}

public class BaseUnit : MonoBehaviour
{
    [Header("Base Unit")]
    [Space(5.0f)]
    public Sprite Icon;
    public string Name;
    [TextArea]
    public string Description;

    /// <summary>
    /// Maximum HP. The HP setter clamps CurrentHP to this value and divides by it for the bar, so
    /// it must stay above zero.
    /// </summary>
    public float TotalHP = 100.0f;

    /// <summary>
    /// A non-zero value set before Initialize is kept as the starting HP; zero means the unit
    /// starts at full health.
    /// </summary>
    public float CurrentHP;

    public float TotalSP = 100.0f;

    public float CurrentSP;
    /// <summary>
    /// Shield points regained per second. Regeneration only happens once SPRegenDelay seconds have
    /// passed since the last shielded hit, and only while no damage over time is active.
    /// </summary>
    public float SPRegen = 10;
    public float SPRegenDelay = 5;
    
    /// <summary>
    /// Grows by each applied upgrade's price, so it ends up as the total invested in the unit.
    /// </summary>
    public int Price;

    public int ScoreReward;
    public int CashReward;
    public int CrystalReward;

    public Transform TurretObject;
    /// <summary>
    /// Muzzle points used in turn, one per shot; an empty array stops target search entirely.
    /// </summary>
    public Transform[] SocketPoint = new Transform[0];
    public Transform BarrelObject;
    public Transform Projectile;
    public Transform Muzzle;
    public AudioClip MuzzleSFX;
    /// <summary>
    /// Turning step in degrees per second divided by ten. Aiming and ResetTurretRotation move by
    /// deltaTime × RotateSpeed × 10, so a value of 10 turns 100 degrees per second, about 1.7
    /// degrees per frame at 60 frames per second.
    /// </summary>
    public float RotateSpeed = 10.0f;
    public float MuzzleLifetime = 0.2f;
    public float Damage = 10.0f;
    public float AttackRange = 10.0f;
    /// <summary>
    /// Seconds between shots at normal speed. Each shot sets lastFire to this value, and ActiveUnit
    /// counts it down by fireRateX per second.
    /// </summary>
    public float FireRate = 2.0f;
    public bool RequireReloading;
    public float ReloadDuration = 1.0f;
    /// <summary>
    /// Shots per magazine when RequireReloading is set. It must be above zero, because firing also
    /// needs currentAmmo above zero even without reloading.
    /// </summary>
    public int TotalAmmo = 1;
    public int ShieldUnitRange = 1;
    public bool IsShieldUnit;
    public bool RotateAllAxis;
    public bool RotateAxisX = true;
    /// <summary>
    /// Largest angle in degrees between the current and the wanted rotation at which Aiming reports
    /// the target as locked.
    /// </summary>
    public float AngleTolerance = 5.0f;
    // Upgradeable stat
    public int StartingUpgradeLevel;
    public UnitUpgrade[] AvailableUpgrade;

    //Destroy effect
    public ParticleSystem DestroyFX;
    public AudioClip DestroySFX;
    public Transform CenterPoint;
    // Part that require target
    public LayerMask TargetMask;

    private GameObject targetObj;
    private BaseUnit target;
    private bool targetAvailable = false;
    private bool targetLocked = false;
    private float lastFire = 0.0f;
    private int socketIndex = 0;
    /// <summary>
    /// Visible candidates collected when GameManager's targetNearest is set; the nearest-pick loop
    /// pops it empty again on the same frame.
    /// </summary>
    private Stack<Transform> targetInRange = new Stack<Transform>();

    public LayerMask ObstacleMask;
    protected bool destroyed;
	private int currentAmmo;
	private float currentReload;
    protected bool isDamaged;
    private Dictionary<AbilityAttribute, int> activeAbilities;

    private float attackMultiplier = 0;
    private float attackRangeMultiplier = 0;
    private float fireRateMultiplier = 0;
    private float defenceMultiplier = 0f;
    private float avoidanceMultiplier = 0;
    private int currentUpgradeLevel = 0;
    private float healAmount = 0;
    private float damageAmount = 0;
    /// <summary>
    /// Seconds left before shield regeneration may resume; ApplyDamage resets it to SPRegenDelay on
    /// each hit taken while shielded.
    /// </summary>
    private float lastDamageTime;
    /// <summary>
    /// Sum of all shield power gained from upgrades, exposed through ExtraSP.
    /// </summary>
    protected float extraSP;
    private GameObject SPBar;
    private RaycastHit rayHit;
    public bool HasShield { get; set; }

    /// <summary>
    /// Effective damage. A multiplier below 1 has no effect: with attackMultiplier 0 the damage is
    /// Damage, and with 1.5 it is Damage × 1.5.
    /// </summary>
    float attackX
    {
        get { return Damage * Mathf.Max(1f, attackMultiplier); }
        set { attackMultiplier = value; }
    }

    float attackRangeX
    {
        get { return AttackRange * Mathf.Max(1f, attackRangeMultiplier); }
        set { attackRangeMultiplier = value; }
    }

    /// <summary>
    /// Speed at which the fire and reload cooldowns count down. It is never below 1, so abilities
    /// can speed firing up but cannot slow it.
    /// </summary>
    float fireRateX
    {
        get { return Mathf.Max(1f, fireRateMultiplier); }
        set { fireRateMultiplier = value; }
    }

    /// <summary>
    /// Divisor for incoming damage, never below 1; a defenceMultiplier of 2 halves every hit.
    /// </summary>
    float defenceX
    {
        get { return Mathf.Max(1f, defenceMultiplier); }
        set { defenceMultiplier = value; }
    }

    /// <summary>
    /// Chance from 0 to 1 that ApplyDamage ignores a hit entirely; a negative sum counts as no
    /// chance.
    /// </summary>
    float avoidanceX
    {
        get { return Mathf.Max(0f, avoidanceMultiplier); }
        set { avoidanceMultiplier = value; }
    }

    public float HP
    {
        get { return CurrentHP; }
        set
        {
            CurrentHP = value;
            // Always clamp the HP value between 0 and 100% maxHP
            CurrentHP = Mathf.Clamp(CurrentHP, 0.0f, TotalHP);

            // The fraction drives the bar, which is drawn in the healthy colour above 30%. For
            // example, 25 of 100 HP gives 0.25 and the unhealthy colour.
            float normalized = CurrentHP / TotalHP;
            unitStat.PrimarySlider.value = normalized;
            if (normalized > 0.3f)
                unitStat.PrimaryImage.color = UIManager.instance.HealthyColor;
            else
                unitStat.PrimaryImage.color = UIManager.instance.UnHealthyColor;
        }
    }

    // Shield Power
    public virtual float SP
    {
        get { return CurrentSP; }
        set
        {
            SetSP(value);
        }
    }

    public float ExtraSP
    {
        get { return extraSP; }
    }

    protected StandardUI unitStat;
    protected UIManager uiManager;
    protected GameManager gameManager;

    /// <summary>
    /// Clamps shield power like HP and shows the shield bar only while HasShield is true. SPBar
    /// must already be assigned, which Initialize does before its first SP write.
    /// </summary>
    protected void SetSP(float value)
    {
        CurrentSP = value;
        CurrentSP = Mathf.Clamp(CurrentSP, 0.0f, TotalSP);

        float normalized = CurrentSP / TotalSP;
        unitStat.SecondarySlider.value = normalized;
        unitStat.SecondaryImage.color = UIManager.instance.ShieldColor;

        if (!HasShield && SPBar.activeSelf)
            SPBar.SetActive(false);
        else if (HasShield && !SPBar.activeSelf)
            SPBar.SetActive(true);
    }

    public int UpgradeLevel
    {
        get { return currentUpgradeLevel; }
        set
        {
            // The level can only rise; a lower value is ignored.
            if (value < currentUpgradeLevel)
                return;

            // Walks from the current level to the end of the shorter of the upgrade list and the
            // stat bar's level icons. It applies the steps below the new level and hides the icons
            // above it. Example: going from 0 to 2 with three steps adds steps 0 and 1, shows
            // icons 0 and 1, and hides icon 2.
            for (int i = currentUpgradeLevel; i < unitStat.AltImages.Length && i < AvailableUpgrade.Length; ++i)
            {
                if (i < value)
                {
                    Price += AvailableUpgrade[i].UpgradePrice;

                    // The maximum rises before the current value, so the HP and SP setters do not
                    // clamp the added amount away.
                    TotalHP += AvailableUpgrade[i].HealthUpgrade;
                    HP += AvailableUpgrade[i].HealthUpgrade;
                    Damage += AvailableUpgrade[i].DamageUpgrade;
                    AttackRange += AvailableUpgrade[i].RangeUpgrade;
                    TotalSP += AvailableUpgrade[i].ShieldPowerUpgrade;
                    SP += AvailableUpgrade[i].ShieldPowerUpgrade;
                    extraSP += AvailableUpgrade[i].ShieldPowerUpgrade;

                    unitStat.AltImages[i].enabled = true;
                }
                else
                    unitStat.AltImages[i].enabled = false;
            }

            currentUpgradeLevel = value;
        }
    }

    protected virtual void Awake()
    {
        // Without an assigned CenterPoint, a child object is created at the centre of a renderer's
        // bounds, or at the unit's position if there is no renderer. It is parented so it moves
        // with the unit; targeting, aiming and effects all use it.
        if (CenterPoint == null)
        {
            Renderer renderer = transform.GetComponent<Renderer>();
            if (renderer == null)
                renderer = transform.GetComponentInChildren<Renderer>();
            
            CenterPoint = new GameObject("Center Point").transform;
            CenterPoint.position = renderer == null ? transform.position : transform.GetComponentInChildren<Renderer>().bounds.center;
            CenterPoint.parent = transform;
        }
        // Starts with a full magazine and no reload pending.
        currentAmmo = TotalAmmo;
        currentReload = 0.0f;
    }

	protected virtual void Start () {
        gameManager = GameManager.instance;
        uiManager = UIManager.instance;
    }

    /// <summary>
    /// Creates the stat bar, then sets the starting HP, shield, upgrade level and ability
    /// bookkeeping. The order matters: the HP, SP and UpgradeLevel setters all write to unitStat,
    /// and SP also needs SPBar.
    /// </summary>
    public void Initialize(bool showUnitStatBar = true)
    {
        unitStat = UIManager.instance.CreateUnitStat();

        if (CurrentHP == 0.0f)
            HP = TotalHP;
        else
            HP = Mathf.Clamp(CurrentHP, 0.0f, TotalHP);

        HasShield = false;
        SPBar = unitStat.SecondarySlider.gameObject;
        // Starts with full shield power; the bar stays hidden because HasShield was just cleared.
        SP = TotalSP;

        for (int i = 0; i < unitStat.AltImages.Length; ++i)
            unitStat.AltImages[i].enabled = false;

        // Applies the upgrades from level 0 up to StartingUpgradeLevel, adding their stats and
        // prices on top of the inspector values.
        UpgradeLevel = StartingUpgradeLevel;

        // Per-ability counts are only kept when abilities do not stack; AddModifier and
        // RemoveModifier use this dictionary only in that mode.
        if (!GameManager.instance.CumulativeAbility)
            activeAbilities = new Dictionary<AbilityAttribute, int>();
        
        if (!showUnitStatBar)
            unitStat.gameObject.SetActive(false);

        if (unitStat != null)
            unitStat.gameObject.SetActive(false);
    }

	/// <summary>
	/// Per-frame tick, run through GameManager's activeUnits delegate, from which DestroyUnit
	/// unsubscribes.
	/// </summary>
	public void ActiveUnit () {
        // We don't do anything if this unit is destroyed
	    if (destroyed)
	        return;

        // Cooldown effect such as healing or damage
        if (healAmount != 0)
        {
            HP += healAmount*Time.deltaTime;
        }
        // Damage over time blocks shield regeneration. Otherwise the regen delay counts down
        // first, and regeneration starts only once it has run out.
        if (damageAmount != 0)
        {
            ApplyDamage(damageAmount*Time.deltaTime);
        }
        else if (lastDamageTime > 0)
        {
            lastDamageTime -= Time.deltaTime;
        }
        else if (SP < TotalSP)
        {
            SP += SPRegen*Time.deltaTime;
        }

	    // The reload counts down at the fire-rate multiplier, and reaching zero refills the
	    // magazine.
	    if (RequireReloading && currentReload > 0.0f)
	    {
	        currentReload -= fireRateX * Time.deltaTime;
            if (currentReload <= 0.0f)
	            currentAmmo = TotalAmmo;
	    }

        // Cooldown for next shot
        if (lastFire > 0.0f)
        {
            lastFire -= fireRateX * Time.deltaTime;
        }

        // Search for target if we haven't had one
        if (!targetAvailable)
        {
            // Dont try to find target if no turret exist
            if (TargetMask == 0 || TurretObject == null || SocketPoint.Length == 0)
                return;

            //If the turret has an external part (barrel), and the unit does not rotate, reset both
            if (TurretObject != null && TurretObject != transform)
                ResetTurretRotation();

            // Spherecast around the tower
            Collider[] targetFound = Physics.OverlapSphere(CenterPoint.transform.position, attackRangeX, TargetMask);
            // Each collider in range becomes a candidate only if a ray from the centre point,
            // stopped by targets and obstacles alike, hits that collider first, so units behind
            // obstacles are skipped. Units with a BaseUnit are sighted at their CenterPoint,
            // others at their transform.
            for (int i = 0; i < targetFound.Length; i++)
            {
                BaseUnit compScript = targetFound[i].GetComponent<BaseUnit>();
                Vector3 targetCenter = (compScript != null) ? compScript.CenterPoint.transform.position : targetFound[i].transform.position;
                Vector3 directionToTarget = targetCenter - CenterPoint.transform.position;
                if (Physics.Raycast(CenterPoint.transform.position, directionToTarget, out rayHit, attackRangeX, TargetMask + ObstacleMask))
                {
                    if (rayHit.transform == targetFound[i].transform)
                    {
                        if (gameManager.targetNearest)
                        {
                            targetInRange.Push(targetFound[i].transform);
                        }
                        else
                        {
                            // Consider the target only if there is no obstruction
                            targetAvailable = true;
                            socketIndex = 0;
                            targetObj = targetFound[i].gameObject;
                            target = targetObj.GetComponent<BaseUnit>();
                            break;
                        }
                    }
                }
            }
            // Nearest mode picks the candidate closest to this unit's position, not to its centre
            // point, and empties the stack while doing so.
            if(gameManager.targetNearest && targetInRange.Count > 0)
            { 
                Transform targetTransform = null, tempTransform;
                float shortestDistance = float.PositiveInfinity, distance = float.PositiveInfinity;
                while(targetInRange.Count > 0)
                {
                    tempTransform = targetInRange.Pop();
                    distance = Vector3.Distance(transform.position, tempTransform.position);
                    if (distance < shortestDistance)
                    {
                        shortestDistance = distance;
                        targetTransform = tempTransform;
                    }
                }

                targetAvailable = true;
                socketIndex = 0;
                target = targetTransform.GetComponent<BaseUnit>();
            }
        }
        else // We have target already. Aim and fire at the target until the target dying (or went out of the range)
        {
            // Get next available socket point
            Transform currentSocketPos = SocketPoint[socketIndex];
            if (target == null)
            {
                targetAvailable = false;
            }

            if (targetAvailable && target != null)
            {
                // Turns toward the target every frame; shooting waits until Aiming reports an
                // error within AngleTolerance.
                targetLocked = Aiming(target.CenterPoint.transform.position);
                // Ray cast for obstruction
                Vector3 directionToTarget = target.CenterPoint.transform.position - CenterPoint.transform.position;
                // Re-checks line of sight and range each frame. An obstacle in between, or no hit
                // within attackRangeX, drops the target so the next frame searches again.
                if (Physics.Raycast(CenterPoint.transform.position, directionToTarget, out rayHit, attackRangeX, TargetMask + ObstacleMask))
                {
                    if (rayHit.transform == target.transform)
                    {
                        if (targetLocked && lastFire <= 0 && currentAmmo > 0)
                        {
                            // Restarts the cooldown. The magazine is only used up when reloading
                            // is on, and emptying it starts a reload of ReloadDuration.
                            lastFire = FireRate;
                            if (RequireReloading)
                            {
                                --currentAmmo;
                                if (currentAmmo <= 0)
                                    currentReload = ReloadDuration;
                            }

                            if (currentSocketPos != null)
                            {
                                if (Muzzle != null)
                                    PoolManager.instance.Spawn(Muzzle, currentSocketPos.position, currentSocketPos.rotation, currentSocketPos, MuzzleLifetime);
                                Shoot(this.Projectile, currentSocketPos, target, rayHit);
                            }

                            // Prepare the socket for next round
                            socketIndex = (socketIndex += 1) % SocketPoint.Length;
                        }
                    }
                    else
                    {
                        targetAvailable = false;
                    }
                }
                else
                {
                    targetAvailable = false;
                }

                // Dead?
                if (target.HP <= 0)
                {
                    // A target whose HP has reached zero is released, so the next frame looks for
                    // a new one.
                    targetAvailable = false;
                }
            }
        }
    }

    // Shoot the projectile. The shot procedure is following (by default):
    // Fire the bullet until the bullet hit something that return hit data OR lifespan ended 
    private void Shoot(Transform obj, Transform socketPos, BaseUnit tower, RaycastHit hit)
    {
        // The projectile is spawned unparented at the socket and handed the boosted damage
        // attackX, the target and the ray's hit point. A prefab without a Projectile component is
        // returned to the pool at once.
        Transform newProjectile = PoolManager.instance.Spawn(obj, socketPos.position, socketPos.rotation, null);
        Projectile projectScript = newProjectile.GetComponent<Projectile>();

        if (projectScript != null)
            projectScript.Launch(socketPos, attackX, tower, hit.point, TargetMask + ObstacleMask);
        else
            PoolManager.instance.Despawn(newProjectile);

        // The muzzle sound plays for every shot, even when the prefab had no Projectile.
        AudioManager.instance.Play3DSoundFX(MuzzleSFX, socketPos.position);
    }


    /// <summary>
    /// Turns toward targetPos and returns true once within AngleTolerance, using finalRot as a
    /// yaw-only rotation. With RotateAxisX the turret only yaws. Without it, a barrel pitches
    /// locally while the turret yaws, or a turret with no barrel looks straight at the target with
    /// both pitch and yaw.
    /// </summary>
    private bool Aiming(Vector3 targetPos)
    {
        Vector3 targetFlat = new Vector3(targetPos.x, CenterPoint.transform.position.y, targetPos.z);
        // Using the target's position at the centre point's height keeps the turret's yaw level.
        Quaternion finalRot = Quaternion.LookRotation(targetFlat - CenterPoint.transform.position);

        // Rotates the whole unit as well when the turret is a separate object.
        if (RotateAllAxis && transform != TurretObject)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, finalRot, Time.deltaTime * RotateSpeed * 10.0f);
        }

        // The turret always aim towards target's main body
        if(!RotateAxisX)
        {
            // Y rotation first
            // X Rotation next
            if (BarrelObject != null)
            {
                TurretObject.rotation = Quaternion.RotateTowards(TurretObject.rotation, finalRot, Time.deltaTime * RotateSpeed * 10.0f);
                Quaternion barrelRot = Quaternion.LookRotation(targetPos - BarrelObject.position);
                // Only the pitch is kept for the barrel, set in local space, since its parent
                // turret already supplies the yaw.
                Quaternion finalBarrelRot = Quaternion.Euler(barrelRot.eulerAngles.x, 0, 0);
                BarrelObject.localRotation = Quaternion.RotateTowards(BarrelObject.localRotation, finalBarrelRot, Time.deltaTime * RotateSpeed * 10.0f);

                // Check rotation error, We use the angle instead of dot product for less aggresive error value
                float errorTurret = Quaternion.Angle(TurretObject.rotation, finalRot);
                float errorBarrel = Quaternion.Angle(BarrelObject.localRotation, finalBarrelRot);
                return (errorTurret < AngleTolerance && errorBarrel < AngleTolerance);
            }
            else
            { // There is no barrel, just only turret obj
                Quaternion barrelRot = Quaternion.LookRotation(targetPos - TurretObject.position);
                TurretObject.rotation = Quaternion.RotateTowards(TurretObject.rotation, barrelRot, Time.deltaTime * RotateSpeed * 10.0f);

                // Check rotation error, We use the angle instead of dot product for less aggresive error value
                float errorTurret = Quaternion.Angle(TurretObject.rotation, barrelRot);
                return (errorTurret < AngleTolerance);
            }
        }
        else
        {
            Quaternion rotation = Quaternion.RotateTowards(TurretObject.rotation, finalRot, Time.deltaTime * RotateSpeed * 10.0f);
            // Zeroing x and z keeps only the yaw part, and only the Y angle error is checked
            // below.
            rotation.x = 0.0f;
            rotation.z = 0.0f;
            TurretObject.rotation = rotation;

            float errorTurretY = Mathf.Abs(Mathf.DeltaAngle(TurretObject.rotation.eulerAngles.y, finalRot.eulerAngles.y));
            return (errorTurretY < AngleTolerance);
        }
    }

    /// <summary>
    /// Eases the turret and barrel back to their local rest rotation, returning true only when both
    /// have reached it exactly.
    /// </summary>
    private bool ResetTurretRotation()
    {
        TurretObject.localRotation = Quaternion.RotateTowards(TurretObject.localRotation, Quaternion.identity, Time.deltaTime * RotateSpeed * 10.0f);
        float errorTurret = Quaternion.Angle(TurretObject.localRotation, Quaternion.identity);

        if(BarrelObject != null)
        {
            BarrelObject.localRotation = Quaternion.RotateTowards(BarrelObject.localRotation, Quaternion.identity, Time.deltaTime * RotateSpeed * 10.0f);
            float errorBarrel = Quaternion.Angle(BarrelObject.localRotation, Quaternion.identity);
            return (errorTurret == 0.0f && errorBarrel == 0.0f);
        }

        // Only turret exist
        return (errorTurret == 0.0f);
    }

    /// <summary>
    /// A hit may be dodged through avoidanceX. Otherwise the shield absorbs what it can, and the
    /// rest, divided by defenceX, comes off HP. Once HP reaches zero the unit is flagged destroyed,
    /// pays its rewards and is torn down; the flag makes any later call return at once.
    /// </summary>
    public virtual void ApplyDamage(float damage)
    {
        if(destroyed)
            return;

        // With avoidanceX at 0.25, a quarter of hits are ignored.
        if (avoidanceX > 0 && UnityEngine.Random.Range(0f, 1f) < avoidanceX)
            return;

        if (HasShield)
        {
            lastDamageTime = SPRegenDelay;
        }

	    // Example: SP 5, damage 20, defenceX 2. realDamage is 10, SP becomes 0, and the remaining 5
	    // of real damage reaches HP.
	    if (HasShield && SP > 0.0f)
	    {
	        float realDamage = damage/defenceX;
	        float calculatedDamage;
	        float newSP = SP - realDamage;
	        calculatedDamage = newSP;
	        SP = newSP;

            // The overflow is multiplied back by defenceX, so the HP line below, which divides
            // again, takes exactly the unabsorbed amount.
            if (calculatedDamage >= 0.0f)
                return;
            else
                damage = Mathf.Abs(calculatedDamage) * defenceX;
        }

        HP -= damage / defenceX;

        if (HP <= 0)
        {
            destroyed = true;
            gameManager.AddScore(ScoreReward);
            gameManager.AddCash(CashReward);
            gameManager.AddCrystal(CrystalReward);
            
            if (DestroyFX != null)
                PoolManager.instance.Spawn(DestroyFX.transform, CenterPoint.position, Quaternion.identity, null, DestroyFX.main.duration);

            if (DestroySFX != null)
                AudioManager.instance.Play3DSoundFX(DestroySFX, transform.position, true);
                
            DestroyUnit();
        }
    }

    /// <summary>
    /// Pooled children holding a Despawn component, such as lasers parented to a socket, are handed
    /// back to PoolManager before the object is destroyed. The stat bar and both delegate
    /// subscriptions are removed along with the unit.
    /// </summary>
    protected void DestroyUnit()
    {
        Despawn[] despawnees = transform.GetComponentsInChildren<Despawn>();
        for(int i = 0; i < despawnees.Length; ++i)
            PoolManager.instance.Despawn(despawnees[i].transform);

        if(unitStat != null)
            Destroy(unitStat.gameObject);

        gameManager.activeUnits -= ActiveUnit;
        UIManager.instance.updateUI -= SetUnitUIPosition;

        Destroy(gameObject);
    }

    /// <summary>
    /// Without cumulative abilities, repeat applications of the same ability are counted, but its
    /// values are added only on the first. Example: adding one ability twice leaves a count of 2
    /// with its multipliers added once. With cumulative abilities, every call adds its values
    /// again.
    /// </summary>
    public void AddModifier(AbilityAttribute ability)
    {
        bool cumulative = false;

        if (!gameManager.CumulativeAbility)
        {
            if (activeAbilities.ContainsKey(ability))
            {
                ++activeAbilities[ability];
                cumulative = true;
            }
            else
            {
                activeAbilities.Add(ability, 1);
            }
        }

        if (!cumulative)
        {
            attackMultiplier += ability.AttackMultiplier;
            attackRangeMultiplier += ability.AttackRangeMultiplier;
            fireRateMultiplier += ability.FirerateMutilpier;
            defenceMultiplier += ability.DefenceMultiplier;
            avoidanceMultiplier += ability.AvoidanceMultiplier;
            healAmount += ability.HealAmount;
            damageAmount += ability.DamageAmount;
        }
    }

    /// <summary>
    /// Mirrors AddModifier: the values are subtracted only once the count drops to zero, so the
    /// last removal of a repeated ability is the one that undoes it.
    /// </summary>
    public void RemoveModifier(AbilityAttribute ability)
    {
        bool cumulative = false;
        if (!gameManager.CumulativeAbility)
        {
            if (activeAbilities.ContainsKey(ability))
            {
                --activeAbilities[ability];
                if (activeAbilities[ability] == 0)
                {
                    activeAbilities.Remove(ability);
                }
                else
                {
                    cumulative = true;
                }
            }
        }

        if (!cumulative)
        {
            attackMultiplier -= ability.AttackMultiplier;
            attackRangeMultiplier -= ability.AttackRangeMultiplier;
            fireRateMultiplier -= ability.FirerateMutilpier;
            defenceMultiplier -= ability.DefenceMultiplier;
            avoidanceMultiplier -= ability.AvoidanceMultiplier;
            healAmount -= ability.HealAmount;
            damageAmount -= ability.DamageAmount;
        }
    }

    /// <summary>
    /// Price of the next step, or -1 once every upgrade has been applied.
    /// </summary>
    public int GetUpgradePrice()
    {
        if (currentUpgradeLevel == AvailableUpgrade.Length)
            return -1;
        else
            return AvailableUpgrade[currentUpgradeLevel].UpgradePrice;
    }

    // This method assume that the unit has been upgraded
    public List<float> GetAllUpgradeStat()
    {
        // Preview of the next level's maximum HP, damage, range and shield power, in the same
        // order as GetRegularStat so the two lists can be compared index by index. Shield power
        // shows as 0 unless the unit is a shield unit or currently shielded.
        List<float> upgradeValue = new List<float>();

        if (currentUpgradeLevel == AvailableUpgrade.Length)
            return null;

        float totalSP = AvailableUpgrade[currentUpgradeLevel].ShieldPowerUpgrade + TotalSP;
        upgradeValue.Add(AvailableUpgrade[currentUpgradeLevel].HealthUpgrade + TotalHP);
        upgradeValue.Add(AvailableUpgrade[currentUpgradeLevel].DamageUpgrade + Damage);
        upgradeValue.Add(AvailableUpgrade[currentUpgradeLevel].RangeUpgrade + AttackRange);
        upgradeValue.Add((IsShieldUnit) ? totalSP : (HasShield) ? totalSP : 0);
        return upgradeValue;
    }

    public List<float> GetRegularStat()
    {
        return new List<float>() { TotalHP, Damage, AttackRange, (IsShieldUnit) ? TotalSP : (HasShield) ? TotalSP : 0 };
    }

    /// <summary>
    /// Keeps the stat bar over the unit. It is hooked to UIManager's updateUI and does nothing once
    /// the unit is destroyed.
    /// </summary>
    public void SetUnitUIPosition()
    {
        if (destroyed)
            return;
        UIManager.instance.PlaceUnitBar(transform.position, unitStat.transform);
    }
}
