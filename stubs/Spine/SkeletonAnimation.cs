// Stand-in for Spine.Unity.SkeletonAnimation (spine-unity): a skeleton driven by an AnimationState advanced each frame.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// SkeletonRenderer whose AnimationState advances by Time.deltaTime times timeScale in Update.
    /// </summary>
    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized]
        public Spine.AnimationState state;

        public float timeScale = 1f;

        public Spine.AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            state = valid ? new Spine.AnimationState(skeleton.Data) : null;
        }

        protected virtual void Update()
        {
            if (valid)
            {
                state.Update(Time.deltaTime * timeScale);
            }
        }
    }
}
