/*
 * A pooled pickup holding one ability: Initialize raises it by half its renderer height, and
 * Collect passes the ability to the UI manager and despawns it.
 */
using UnityEngine;

public class CollectableAbility : MonoBehaviour {
    private ActiveAbility activeUI;
    private Vector3 objectHeight = Vector3.zero;

    void Awake() {
        if (GetComponent<Renderer>() != null)
            objectHeight = new Vector3(0, GetComponent<Renderer>().bounds.size.y / 2, 0);
    }

    public void Initialize(ActiveAbility ActiveUI) {
        activeUI = ActiveUI;

        transform.position += objectHeight;
    }

    public void Collect() {
        UIManager.instance.CollectAbility(activeUI);
        PoolManager.instance.Despawn(transform);
    }
}
