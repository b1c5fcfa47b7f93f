// Stands in for the engine's QualitySettings: five levels, each with its own preset of the settings the scripts read and write.
namespace UnityEngine
{
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High }

    public static class QualitySettings
    {
        struct Preset
        {
            public int textureLimit, antiAliasing, pixelLights;
            public ShadowQuality shadows;
            public ShadowResolution resolution;
            public float shadowDistance;
            public Preset(int tex, int aa, ShadowQuality sh, ShadowResolution res, int lights, float dist)
            {
                textureLimit = tex; antiAliasing = aa; shadows = sh; resolution = res; pixelLights = lights; shadowDistance = dist;
            }
        }

        static readonly Preset[] presets =
        {
            new Preset(2, 0, ShadowQuality.Disable, ShadowResolution.Low, 0, 15f),
            new Preset(1, 0, ShadowQuality.Disable, ShadowResolution.Low, 0, 20f),
            new Preset(0, 0, ShadowQuality.HardOnly, ShadowResolution.Low, 1, 20f),
            new Preset(0, 2, ShadowQuality.All, ShadowResolution.Medium, 2, 40f),
            new Preset(0, 4, ShadowQuality.All, ShadowResolution.High, 4, 70f),
        };

        static int level = presets.Length - 1;
        static Preset current = presets[level];

        public static int masterTextureLimit { get { return current.textureLimit; } set { current.textureLimit = value; } }
        public static int antiAliasing { get { return current.antiAliasing; } set { current.antiAliasing = value; } }
        public static ShadowQuality shadows { get { return current.shadows; } set { current.shadows = value; } }
        public static ShadowResolution shadowResolution { get { return current.resolution; } set { current.resolution = value; } }
        public static int pixelLightCount { get { return current.pixelLights; } set { current.pixelLights = value; } }
        public static float shadowDistance { get { return current.shadowDistance; } set { current.shadowDistance = value; } }

        public static int GetQualityLevel() { return level; }

        // Applies the level's preset (an index out of range is clamped).
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            // The applyExpensiveChanges argument is ignored in this stub; in Unity it decides
            // whether costly changes such as anti-aliasing are applied right away.
            level = Mathf.Clamp(index, 0, presets.Length - 1);
            current = presets[level];
        }

        // For EngineHost.Reset: back to the starting level and its preset.
        internal static void ResetForHost() { SetQualityLevel(presets.Length - 1); }
    }
}
