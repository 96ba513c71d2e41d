// Stand-in for Spine.Unity.SkeletonAnimator (spine-unity, with this game's flash/spawn/dissolve/outline members): keeps the values set.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// SkeletonRenderer posed by an Animator. The shader effects the game's runtime added are kept as values;
    /// a hit flash lasts flashNumber times (interval + duration) seconds of scaled time.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class SkeletonAnimator : SkeletonRenderer
    {
        private float _flashTimeLeft;

        public bool IsEffectFlashing
        {
            get { return _flashTimeLeft > 0f; }
        }

        public Color FlashColor { get; private set; }

        public Color CustomFlashColor { get; private set; }

        public bool HasCustomFlashColor { get; private set; }

        public Color SpawnColor { get; private set; } = Color.white;

        public float DissolveTime { get; private set; }

        public bool MaskNois { get; private set; }

        public float OutlineStrength { get; private set; }

        public void StartFlashHit(int flashNumber, float flashInterval, float flashDuration, Color flashColor)
        {
            FlashColor = flashColor;
            _flashTimeLeft = flashNumber * (flashInterval + flashDuration);
        }

        public void SetCustomFlashColor(Color color)
        {
            CustomFlashColor = color;
            HasCustomFlashColor = true;
        }

        public void ResetFlashColor()
        {
            HasCustomFlashColor = false;
        }

        public void SetSpawnColor(Color color)
        {
            SpawnColor = color;
        }

        /// <summary>
        /// Keeps the dissolve time; ResetDissolve sets it back to 0 (no dissolve).
        /// </summary>
        public void StartDissolve(float time)
        {
            DissolveTime = time;
        }

        public void ResetDissolve()
        {
            DissolveTime = 0f;
        }

        public void SetMaskNois(bool valid)
        {
            MaskNois = valid;
        }

        public void SetOutlineStrength(float strength)
        {
            OutlineStrength = strength;
        }

        protected virtual void Update()
        {
            if (_flashTimeLeft > 0f)
            {
                _flashTimeLeft -= Time.deltaTime;
            }
        }
    }
}
