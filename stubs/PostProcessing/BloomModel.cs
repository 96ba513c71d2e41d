// Stand-in for UnityEngine.PostProcessing.BloomModel (Post-processing Stack v1): the bloom effect's settings.
using System;

namespace UnityEngine.PostProcessing
{
    /// <summary>Bloom settings (only the on/off switch).</summary>
    [Serializable]
    public class BloomModel : PostProcessingModel
    {
    }
}
