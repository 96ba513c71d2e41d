// Stand-in for UnityEngine.LayerMask (Unity engine): a layer bit mask and the project's layer names.
using System;

namespace UnityEngine
{
    /// <summary>Bit mask of layers (bit n is layer n).</summary>
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers, plus the game's layers named in code (ids as in GameGlobalConfig).
        private static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "Bullet"
        };

        [SerializeField] private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        /// <summary>The layer with this name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
        }

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
    }
}
