/*
 * Switches child meshes between their own materials and a tactical material whenever GameManager
 * raises onTactical, choosing by whether the mode is Tactic. Start records each renderer's shared
 * material once and subscribes; without a tactical material nothing is recorded or subscribed.
 */
using UnityEngine;

public class MaterialSwap : MonoBehaviour {
    public Material tacticalMaterial;
    MeshRenderer[] meshRenderer;
    Material[] defaultMaterial;

    void Start() {
        if (tacticalMaterial != null) {
            meshRenderer = GetComponentsInChildren<MeshRenderer>();
            // Parallel to meshRenderer: slot i holds the material renderer i is restored to.
            defaultMaterial = new Material[meshRenderer.Length];

            for (int i = 0; i < meshRenderer.Length; i++) {
                defaultMaterial[i] = meshRenderer[i].sharedMaterial;
            }

            if (tacticalMaterial != null && GameManager.instance)
                GameManager.instance.onTactical += SwapMaterial;
        }
    }

    public void SwapMaterial() {
        if (Global.currentMode == GameMode.Tactic) {
            for (int i = 0; i < meshRenderer.Length; i++) {
                // Renderers destroyed since Start compare equal to null and are skipped.
                if (meshRenderer[i] != null)
                    meshRenderer[i].sharedMaterial = tacticalMaterial;
            }
        } else {
            for (int i = 0; i < meshRenderer.Length; i++) {
                if (meshRenderer[i] != null)
                    meshRenderer[i].sharedMaterial = defaultMaterial[i];
            }
        }
    }

    void OnEnable() {
        // Enabled again after Start: the subscription OnDisable removed is restored.
        if (meshRenderer != null && GameManager.instance)
            GameManager.instance.onTactical += SwapMaterial;
    }

    void OnDisable() {
        if (tacticalMaterial != null && GameManager.instance)
            GameManager.instance.onTactical -= SwapMaterial;
    }
}
