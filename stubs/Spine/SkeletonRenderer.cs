// Stand-in for Spine.Unity.SkeletonRenderer (spine-unity, with this game's ValidUpdate): holds the skeleton, draws nothing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Builds a Skeleton from skeletonDataAsset in Awake (valid once it has one); no mesh is made or drawn.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        public bool clearStateOnDisable;

        [NonSerialized]
        public bool valid;

        [NonSerialized]
        public Skeleton skeleton;

        /// <summary>
        /// Added by the game's modified runtime: whether the skeleton is refreshed this frame.
        /// </summary>
        public bool ValidUpdate { get; set; } = true;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        /// <summary>
        /// Makes the skeleton from the data asset; with overwrite false a valid renderer is left as it is.
        /// </summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : null;
            valid = data != null;
            skeleton = valid ? new Skeleton(data) : null;
        }

        /// <summary>
        /// No mesh or render state is kept, so there is nothing to clear.
        /// </summary>
        public virtual void ClearState()
        {
        }

        protected virtual void Awake()
        {
            Initialize(true);
        }
    }
}
