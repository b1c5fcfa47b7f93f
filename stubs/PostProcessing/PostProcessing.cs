// Stands in for the post-processing package's profile asset: only the colour grading switch.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public ColorGradingModel colorGrading = new ColorGradingModel();
    }

    [Serializable]
    public class ColorGradingModel
    {
        public bool enabled;
    }
}
