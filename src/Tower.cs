/*
 * BaseUnit that initializes itself, ticks through GameManager's activeUnits only when no
 * ActiveRange is set, and counts toward the Destroy objective. It shows its stat bar from the
 * first hit, and on death updates the objective and may drop an ability.
 */
using UnityEngine;

public class Tower : BaseUnit
{
    public ActiveAbility[] dropAbility;
    public bool MustBeDestroyed; 
    [Range(0, 1)]
    public float dropProbability = 1.0f;
    
	protected override void Start () {
        base.Start();
        Initialize();

        if (gameManager.ActiveRange == null)
            GameManager.instance.activeUnits += ActiveUnit;

        if (MustBeDestroyed && gameManager.LevelObjective == Objective.Destroy)
        {
            ++gameManager.TotalObjectsToDestroy;
            UIManager.instance.CreateIndicator(transform, Color.red, false);
        }
	}

    /// <summary>
    /// The HP check after base.ApplyDamage runs only on the killing hit, since the destroyed flag
    /// makes later calls return at the top. Unity defers Destroy, so the tower's fields are still
    /// readable here.
    /// </summary>
    public override void ApplyDamage(float damage)
    {
        if (destroyed)
            return;

        if (!isDamaged && unitStat != null)
        {
            isDamaged = true;
            unitStat.gameObject.SetActive(true);
            UIManager.instance.updateUI += SetUnitUIPosition;
        }

        base.ApplyDamage(damage);

        if (HP <= 0)
        {
            if (MustBeDestroyed && gameManager.LevelObjective == Objective.Destroy)
                --gameManager.TotalObjectsToDestroy;

            // With dropProbability at 0.3, about 30% of kills drop one of the listed abilities,
            // picked uniformly.
            if (dropAbility.Length > 0 && UnityEngine.Random.value < dropProbability)
                GameManager.instance.SpawnAbility(dropAbility[UnityEngine.Random.Range(0, dropAbility.Length)], transform.position);
        }
    }
}
