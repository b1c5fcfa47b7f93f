/*
 * Pooled shot that BaseUnit.Shoot spawns and Launch configures. A bullet applies its damage at
 * once and despawns. A missile flies forward, optionally homing on the target's centre, and
 * strikes the first collider it overlaps. A laser applies its damage at once, then fades its line
 * and despawns. ProjectileHit deals damage either to the target alone or, with an explosion
 * radius, to every unit nearby with falloff, and Timeout despawns any shot still alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour {
    public ProjecileType type;
    public float Timeout = 5.0f;
    public float Velocity = 10.0f;
    public ParticleSystem ImpactFX;
    public AudioClip ImpactSFX;
    public float ExplosionRadius;
    public bool Homing;
    public float HomingSpeed = 1.0f;
    public float MissileRadius = 0.1f;
    public TrailRenderer TrailRender;
    public bool RotateWithSocket;

    public LineRenderer LineRender;
    public float FadeSpeed = 5.0f;
    public Color startColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    public Color endColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Current laser alpha. Launch resets it to 1 and Update lowers it by FadeSpeed per second, so
    /// a value of 5 fades the beam in about 0.2 seconds.
    /// </summary>
    private float colorAlpha = 1.0f;

    private float currentTimeout;
    private float trailDuration;
    private float calculatedDamage;
    private Transform targetCenterT;
    private LayerMask layerMask;
    private float beamLength;

    // Launch and move the projectile to hit the target
    public void Launch(Transform socket, float damage, BaseUnit target, Vector3 hitPoint, LayerMask layer)
    {
        // Needs a target with a CenterPoint; the layer mask is kept for missile hit tests and
        // explosions.
        targetCenterT = target.CenterPoint.transform;
        layerMask = layer;
        currentTimeout = Timeout;
        CalculateDamage(damage);

        switch (type)
        {
            case ProjecileType.Bullet:
                ProjectileHit(target, hitPoint);
                PoolManager.instance.Despawn(transform);
                break;
            case ProjecileType.Missile:
                if (TrailRender != null)
                {
                    StartCoroutine(ResetTrail());
                }
                break;
            case ProjecileType.Laser:
                ProjectileHit(target, hitPoint);
                if (LineRender != null)
                {
                    startColor.a = endColor.a = colorAlpha = 1.0f;
                    LineRender.startColor = startColor;
                    LineRender.endColor = endColor;

                    if (RotateWithSocket)
                    {
                        // Parented to the socket, the beam follows the turret. A Despawn component
                        // is ensured so that the tower's DestroyUnit can return it to the pool.
                        Despawn despawnScript = transform.gameObject.GetComponent<Despawn>();
                        if(despawnScript == null)
                            despawnScript = transform.gameObject.AddComponent<Despawn>();
                        despawnScript.Initialize(-1); // Tell the script that the timer is handled by the tower script
                        transform.parent = socket;
                    }

                    // The beam's end point is placed along local z at the distance to the hit
                    // point.
                    beamLength = Vector3.Distance(transform.position, hitPoint);
                    LineRender.SetPosition(1, new Vector3(0, 0, beamLength));
                }
                break;
        }
        
    }

    private void Awake()
    {
        switch (type)
        {
            case ProjecileType.Bullet:
                break;
            case ProjecileType.Missile:
                if (TrailRender != null)
                {
                    // Caches the inspector trail time, which ResetTrail restores.
                    trailDuration = TrailRender.time;
                }
                break;
            case ProjecileType.Laser:
                break;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Outside play mode nothing moves and timeouts stop counting.
        if (Global.currentMode != GameMode.Play)
            return;

        switch (type)
        {
                case ProjecileType.Bullet:
                break;
            case ProjecileType.Missile:
                // Homing blends toward the target by deltaTime × HomingSpeed each frame, so higher
                // values turn more tightly.
                if (Homing && targetCenterT != null)
                    transform.rotation = Quaternion.Lerp(transform.rotation,
                        Quaternion.LookRotation(targetCenterT.position - transform.position), Time.deltaTime * HomingSpeed);

                Vector3 movement = transform.forward*Time.deltaTime*Velocity;
                transform.position += movement;

                // Ray case to hit something
                Collider[] targetFound = Physics.OverlapSphere(transform.position, MissileRadius, layerMask);
                // One hit a missile, on the first collider found: the explosion reaches the rest.
                if (targetFound.Length > 0)
                {
                    BaseUnit target = targetFound[0].gameObject.GetComponent<BaseUnit>();
                    ProjectileHit(target, transform.position);
                    PoolManager.instance.Despawn(transform);
                }
                break;
            case ProjecileType.Laser:
                // Once alpha drops below zero, the beam is returned to the pool.
                if (colorAlpha >= 0.0f)
                {
                    startColor.a = endColor.a = colorAlpha -= FadeSpeed * Time.deltaTime;
                    if (LineRender != null)
                    {
                        LineRender.startColor = startColor;
                        LineRender.endColor = endColor;
                    }
                }
                else
                {
                    PoolManager.instance.Despawn(transform);
                }
                break;
        }
        
        // A shot of any type still active after Timeout seconds is despawned.
        currentTimeout -= Time.deltaTime;
        if (currentTimeout <= 0.0f)
        {
            PoolManager.instance.Despawn(transform);
        }
    }

    // Put here any action you want the projectile take when it hit something
    private void ProjectileHit(BaseUnit target, Vector3 impactPosition)
    {
        // With an explosion radius, every BaseUnit within the radius of the impact takes falloff
        // damage, and the direct target gets no separate hit.
        if (ExplosionRadius > 0)
        {
            Collider[] targetFound = Physics.OverlapSphere(impactPosition, ExplosionRadius, layerMask);
            for(int i = 0; i < targetFound.Length; ++i)
            {
                BaseUnit compScript = targetFound[i].GetComponent<BaseUnit>();

                if (compScript != null)
                {
                    float explosionDamage = ExplosionDamage(calculatedDamage, compScript.transform.position, impactPosition);
                    compScript.ApplyDamage(explosionDamage);
                }
            }
        }
        else
        {
            if (target != null)
                target.ApplyDamage(calculatedDamage);
        }

        if (ImpactFX != null)
            PoolManager.instance.Spawn(ImpactFX.transform, impactPosition, Quaternion.identity, null, ImpactFX.main.duration);

        if(ImpactSFX != null)
            AudioManager.instance.Play3DSoundFX(ImpactSFX, impactPosition);
    }

    // This method can be used to calculate the projectile damage
    // This can be a field data of this class instead to make the launch method cleaner
    // This method can be handled at base tower class
    private void CalculateDamage(float damage)
    {
        calculatedDamage = damage;
    }

    /// <summary>
    /// Linear falloff from the impact point: a radius of 5 and a distance of 2 give (5 - 2) / 5 =
    /// 0.6, so 60% of the damage. Distance is measured to the unit's transform, which can lie
    /// outside the radius when only its collider overlaps, so negative results are clamped to zero.
    /// </summary>
    private float ExplosionDamage(float calculatedDamage, Vector3 targetPosition, Vector3 impactPosition)
    {
        Vector3 vecTarget = (targetPosition - impactPosition);
        float currentRange = vecTarget.magnitude;
        float probability = (ExplosionRadius - currentRange) / ExplosionRadius;
        float damage = probability * calculatedDamage;

        return Mathf.Max(0.0f, damage);
    }

    /// <summary>
    /// Sets the trail time to 0 for one frame, which erases its points, then restores the duration
    /// cached in Awake, so a missile reused from the pool starts without an old trail.
    /// </summary>
    private IEnumerator ResetTrail()
    {
        TrailRender.time = 0;
        yield return new WaitForEndOfFrame();
        TrailRender.time = trailDuration;
    }
}
