// Stand-in for UnityEngine.PostProcessing.PostProcessingModel (Post-processing Stack v1): base of an effect's settings.
using System;

namespace UnityEngine.PostProcessing
{
    /// <summary>Settings of one effect, with its on/off switch.</summary>
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField] private bool m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }
    }
}
