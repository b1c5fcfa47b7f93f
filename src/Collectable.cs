/*
 * BaseUnit that sets itself up with an optional stat bar and detaches that bar from UI updates;
 * when collected, it pays its score, cash and crystal rewards and destroys itself.
 */
using UnityEngine;

public class Collectable : BaseUnit {
    public bool ShowStatBar;
    public bool PlayerCollected;

	// Use this for initialization
    protected override void Start()
    {
        base.Start();

        Initialize(ShowStatBar);

        UIManager.instance.updateUI -= SetUnitUIPosition;
    }

    public void Collect()
    {
        // Item bounty
        gameManager.AddScore(ScoreReward);
        gameManager.AddCash(CashReward);
        gameManager.AddCrystal(CrystalReward);

        Destroy(gameObject);
    }
}
