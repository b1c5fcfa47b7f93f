/*
 * Counts frames and sums unscaled frame time, so pausing or fast forward does not skew it; once
 * the sum reaches UpdateInterval, FpsCurrent is set and both counters restart.
 */
using UnityEngine;

namespace Assets.OffenseTD.Core.Gameplay
{
    /// <summary>
    /// Frames per second, measured on unscaled time over each UpdateInterval.
    /// </summary>
    public class FPSCounter : MonoBehaviour
    {
        public float UpdateInterval = 0.5f;

        private int frames;
        private float elapsed;

        public float FpsCurrent { get; private set; }

        void Update()
        {
            ++frames;
            elapsed += Time.unscaledDeltaTime;
            if (elapsed >= UpdateInterval)
            {
                // Divides by the real elapsed time rather than UpdateInterval: 30 frames in 0.52 s
                // gives about 57.7.
                FpsCurrent = frames / elapsed;
                frames = 0;
                elapsed = 0f;
            }
        }
    }
}
