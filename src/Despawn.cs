/*
 * Counts down the lifetime given to Initialize and despawns the object at zero; a negative
 * lifetime never expires.
 */
using UnityEngine;

public class Despawn : MonoBehaviour {
    private float lifeTime;
    public void Initialize(float duration) {
        lifeTime = duration;
    }

    void Update() {
        if (lifeTime < 0)
            return;
        lifeTime -= Time.deltaTime;
        if (lifeTime <= 0)
            PoolManager.instance.Despawn(transform);
    }
}
