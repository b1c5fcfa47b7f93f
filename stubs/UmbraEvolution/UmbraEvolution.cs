// Stands in for the culling package: PerLayerCulling (cull distances per named layer on its camera) and its ConditionalHide inspector attribute.
using System;
using UnityEngine;

namespace UmbraEvolution
{
    public class PerLayerCulling : MonoBehaviour
    {
        [Serializable]
        public class LayerCullInfo
        {
            public string layerName;
            public float cullDistance;
        }

        public LayerCullInfo[] layerCullInfos = new LayerCullInfo[0];

        // Applied when enabled and again every frame, so distances changed by other scripts take
        // effect on the next frame. Unknown layer names are skipped.
        void OnEnable() { Apply(); }
        void Update() { Apply(); }

        void Apply()
        {
            Camera cam = GetComponent<Camera>();
            if (cam == null) return;
            float[] distances = cam.layerCullDistances ?? new float[32];
            foreach (LayerCullInfo info in layerCullInfos)
            {
                int layer = LayerMask.NameToLayer(info.layerName);
                if (layer >= 0 && layer < distances.Length) distances[layer] = info.cullDistance;
            }
            cam.layerCullDistances = distances;
        }
    }

    // Inspector only: hides a field unless the named bool field is set.
    [AttributeUsage(AttributeTargets.Field)]
    public class ConditionalHideAttribute : Attribute
    {
        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector = false) { }
    }
}
