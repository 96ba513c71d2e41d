/*
 * Runs a Spine character through a sequence of acts. Each act plays a weighted-random animation on
 * track 0 until it has completed a random number of loops, or for moving acts until the object
 * reaches the act's destination, and then the next act starts. Only acts with at least one
 * animation are kept in _validActInfos, and act indices refer to that list. Spine's Complete event
 * counts loops, and Update checks that count or the walk. A 2D trigger contact interrupts with a
 * one-shot shake animation whose completion restarts the current act.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Spine;
using Spine.Unity;

// 动作设置
namespace XSpine
{
    [Serializable]
    public class AnimSetup
    {
        public int AnimIndex = 0;       // 对应的动作索引
        public AudioClip AnimSound = null;  // 对应声音
        /// <summary>
        /// Compared with the 0..1 fraction from GetCurrPlayingAnimationTimePercent. The sound plays
        /// on the first frame that fraction exceeds this value.
        /// </summary>
        public float PlaySoundAtPercent = 0f;
        //随机权重
        public int Weight = 50;
        //循环参数(动画时间轴播放)
        public int MinLoop = 1;
        public int Maxloop = 1;

        public float AnimSpeed = 1f;

        public int ValidLoopCount
        {
            get; private set;
        }

        /// <summary>
        /// Unity's integer Random.Range excludes its upper bound, so the result runs from MinLoop
        /// to Maxloop - 1. It equals MinLoop when both bounds are equal, as with the defaults of 1.
        /// </summary>
        public void RefreshValidLoopCount()
        {
            ValidLoopCount = UnityEngine.Random.Range(MinLoop, Maxloop);
        }
    }

    [Serializable]
    public class ActInfo
    {
        public bool IsMoving = false;   // 是否走位
        public Vector3 DestPoint = Vector3.zero;   // 走位时的目的地

        public float MoveSpeed = 1;     // 走位速度

        // 动作列表
        public List<AnimSetup> Anims = new List<AnimSetup>();

        private WeightPool<AnimSetup> _weightPool = new WeightPool<AnimSetup>();

        public void AddAnimSetup()
        {
            Anims.Add(new AnimSetup());
        }

        /// <summary>
        /// Registers each animation with its Weight in the pool that GetRandomAnim draws from.
        /// BuildUpValidActions calls this before an act is used.
        /// </summary>
        public void RebuildWeightPool()
        {
            for (int i = 0; i < Anims.Count; ++i)
            {
                _weightPool.AddWeight(Anims[i], Anims[i].Weight);
            }
        }

        public AnimSetup GetRandomAnim()
        {
            return _weightPool.GetRandomElement();
        }
    }

    [RequireComponent(typeof(SkeletonAnimation))]
    public class SpineAutoActController : MonoBehaviour
    {
        public int DefaultActIndex = 0; // 播放默认动作索引
        // 摇晃支持
        public float ShakeSpeed = 1;
        public int ShakeToRightAnimIndex = 0;
        public int ShakeToLeftAnimIndex = 0;

        public AudioClip ContactSound = null;

        // 播放方式
        public bool LoopAction = true; // 循环播放
        public List<ActInfo> ActInfoList = new List<ActInfo>();

        private int _currActIndex = 0;
        private AnimSetup _currAnimSetup;

        private bool _isShaking = false;
        private bool _toPlaySound = false;
        /// <summary>
        /// Incremented by the Complete callback for each finished loop, and reset to 0 whenever a
        /// new animation is set.
        /// </summary>
        private int _currAnimLoopCount = 0;

        /// <summary>
        /// Filled by BuildUpValidActions. With configured acts A, an empty B and C, index 1 here
        /// means C.
        /// </summary>
        private List<ActInfo> _validActInfos = new List<ActInfo>();

        private Collider2D _collider2d;
        private SkeletonAnimation _spineAnim;
        private string[] _spineAnimNames;
        private TrackEntry _currTrack;

        public int CurrActIndex
        {
            get { return _currActIndex; }
            // Every assignment is normalised by GetValidActIndex before it is stored.
            set { _currActIndex = GetValidActIndex(value); }
        }

        public ActInfo CurrAct
        {
            get { return _validActInfos.Count > 0 ? _validActInfos[CurrActIndex] : null; }
        }

        public SkeletonAnimation SpineAnim
        {
            get
            {
                if( !_spineAnim)
                {
                    _spineAnim = GetComponent<SkeletonAnimation>();
                }
                return _spineAnim;
            }
        }

        public SkeletonData SpineSkelData
        {
            get
            {
                return SpineAnim.skeletonDataAsset != null ? SpineAnim.skeletonDataAsset.GetSkeletonData(false) : null;
            }
        }

        public string[] SpineAnimNames
        {
            get
            {
                // Rebuilt when the cache is null, empty or starts with an empty name, so a missing
                // skeleton gives an empty array that is retried on the next read. Names follow the
                // skeleton data's animation order, which is the order the index fields refer to.
                if(_spineAnimNames == null || _spineAnimNames.Length == 0 || _spineAnimNames[0] == null || _spineAnimNames[0].Length == 0)
                {
                    if( SpineSkelData == null)
                    {
                        _spineAnimNames = new string[0];
                        Debug.LogWarningFormat("{0}的SpineSkelData为Null", gameObject.name);
                    }
                    else
                    {
                        _spineAnimNames = new string[SpineSkelData.Animations.Count];
                        for(int i = 0; i < SpineSkelData.Animations.Count; ++i)
                        {
                            var anim = SpineSkelData.Animations.Items[i];
                            _spineAnimNames[i] = anim.Name;
                        }
                    }
                }
                return _spineAnimNames;
            }
        }

        void Start()
        {
            // 层级切换
            gameObject.layer = Singleton<ManagerRoot>.Instance.GlobalCfg.InteractEnvLayer;

            // The collider is made a trigger so contacts arrive through OnTriggerEnter2D.
            _collider2d = GetComponent<Collider2D>();
            if (_collider2d)
            {
                _collider2d.isTrigger = true;
            }

            // 监听动作事件
            if (SpineAnim)
            {
                if(SpineAnim.AnimationState == null)
                {
                    Debug.LogErrorFormat("{0}的SpineAnim.AnimationState为null", gameObject.name);
                }
                else
                {
                    // All five events are forwarded, but OnReturnTrackEntry acts only on Complete.
                    SpineAnim.AnimationState.Start += (TrackEntry te) => OnReturnTrackEntry(ESpineAnimationEventType.Start, te);
                    SpineAnim.AnimationState.Interrupt += (TrackEntry te) => OnReturnTrackEntry(ESpineAnimationEventType.Interrupt, te);
                    SpineAnim.AnimationState.End += (TrackEntry te) => OnReturnTrackEntry(ESpineAnimationEventType.End, te);
                    SpineAnim.AnimationState.Dispose += (TrackEntry te) =>  OnReturnTrackEntry(ESpineAnimationEventType.Dispose, te);
                    SpineAnim.AnimationState.Complete += (TrackEntry te) => OnReturnTrackEntry(ESpineAnimationEventType.Complete, te);
                }
            }

            // 构建动作数据
            BuildUpValidActions();

            // 开始
            ResetAction();
        }

        void Update()
        {
            if (SpineAnim == null || SpineAnim.AnimationState == null)
            {
                return;
            }

            // _toPlaySound is cleared once the sound plays, so each chosen animation plays its
            // sound once rather than once per loop.
            if (_toPlaySound && _currAnimSetup != null && _currAnimSetup.AnimSound)
            {
                if( GetCurrPlayingAnimationTimePercent() > _currAnimSetup.PlaySoundAtPercent)
                {
                    _toPlaySound = false;
                    Singleton<AudioManager>.Instance.PlayAudioClip(_currAnimSetup.AnimSound);
                } 
            }

            if (CurrAct != null && !_isShaking)
            {
                if (CurrAct.IsMoving)
                {
                    // A squared distance below 0.01 means the object is within 0.1 units of the
                    // destination.
                    if ((CurrAct.DestPoint - transform.position).sqrMagnitude < 0.01f)
                    {
                        NextAction();
                    }
                    else
                    {
                        // The x scale becomes negative when the destination lies to the left.
                        // Assigning the Vector2 result to position sets z to 0.
                        transform.localScale = new Vector3(((CurrAct.DestPoint.x < transform.position.x) ? -1 : 1) * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                        transform.position = Vector2.MoveTowards(transform.position, CurrAct.DestPoint, CurrAct.MoveSpeed * Time.deltaTime);
                    }
                }
                else
                {
                    // A non-moving act ends after ValidLoopCount completed loops. A moving act
                    // ignores the loop count until it arrives.
                    if( _currAnimLoopCount >= _currAnimSetup.ValidLoopCount)
                    {
                        NextAction();
                    }
                }
            }
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (SpineAnim == null || SpineAnim.AnimationState == null)
            {
                return;
            }
            // 摇晃
            bool toTheLeft = collision.transform.position.x < transform.position.x;
            string animName = GetAnimNameByIndex(toTheLeft ? ShakeToRightAnimIndex : ShakeToLeftAnimIndex);
            if (animName.Length > 0)
            {
                // Speeds up the AnimationState rather than SpineAnim.timeScale, and the Complete
                // handler restores it to 1. An empty name skips the shake, but the contact sound
                // still plays.
                SpineAnim.AnimationState.TimeScale = ShakeSpeed;
                SpineAnim.AnimationState.SetAnimation(0, animName, false);

                _isShaking = true;
            }

            if (ContactSound)
            {
                Singleton<AudioManager>.Instance.PlayAudioClip(ContactSound);
            }
        }

        // 构建当前有效的动作数据
        // 无动作的ActInfo被移除
        public void BuildUpValidActions()
        {
            _validActInfos.Clear();
            for(int i = 0; i < ActInfoList.Count; ++i)
            {
                ActInfo info = ActInfoList[i];
                if(info.Anims.Count > 0)
                {
                    info.RebuildWeightPool();
                    _validActInfos.Add(info);
                }
            }
        }

        // 重置动作
        public void ResetAction()
        {
            FadeInAction(0, true);
        }

        // 下一个动作
        public void NextAction()
        {
            // With LoopAction the index wraps past the last act; without it the index clamps, so
            // the last act repeats.
            FadeInAction(CurrActIndex + 1);
        }

        // 切换动作
        void FadeInAction(int actIndex, bool randomTimeLine = false)
        {
            if (SpineAnim == null || SpineAnim.AnimationState == null)
            {
                return;
            }

            if (_validActInfos.Count > 0)
            {
                CurrActIndex = actIndex;

                AnimSetup animSetup = CurrAct.GetRandomAnim();
                if (animSetup != null)
                {
                    _currAnimSetup = animSetup;
                    _currAnimSetup.RefreshValidLoopCount();
                    _toPlaySound = _currAnimSetup.AnimSound != null;

                    // This component time scale is separate from AnimationState.TimeScale, which
                    // only the shake changes.
                    SpineAnim.timeScale = _currAnimSetup.AnimSpeed;

                    _currTrack = SpineAnim.AnimationState.SetAnimation(0, GetAnimNameByIndex(_currAnimSetup.AnimIndex), true);
                    if(_currTrack != null)
                    {
                        _currAnimLoopCount = 0;
                        // A MixDuration of 0 makes the new animation replace the previous one at
                        // once instead of blending.
                        _currTrack.MixDuration = 0;
                    }

                }
            }
            else
            {
                // With no valid acts, the DefaultActIndex animation loops and Update has no act to
                // advance.
                _currTrack = SpineAnim.AnimationState.SetAnimation(0, GetAnimNameByIndex(DefaultActIndex), true);
                if(_currTrack != null)
                {
                    _currAnimLoopCount = 0;
                    _currTrack.MixDuration = 0;
                }
            }

            // 暂时是设置时间线为随机的，目前逻辑是在Stage初次创建时的情况，暂时的处理
            if (randomTimeLine)
            {
                // Used by ResetAction to start the track at a random time within the default
                // animation's duration. That duration is used even when the act chose a different
                // animation.
                if (SpineSkelData != null)
                {
                    string defaultAnimName = GetAnimNameByIndex(DefaultActIndex);
                    Spine.Animation defaultAnim = SpineSkelData.FindAnimation(defaultAnimName);
                    if (defaultAnim != null && _currTrack != null)
                    {
                        _currTrack.TrackTime = UnityEngine.Random.Range(0.0f, defaultAnim.Duration);
                    }
                }
            }
        }

        public int GetValidActIndex(int expectActIndex)
        {
            if( LoopAction)
            {
                // Without looping, the index is clamped: for example, a count of 3 and an expected
                // index of 5 give 2.
                return XMath.RepeatInteger(expectActIndex, 0, _validActInfos.Count - 1);
            }
            return Mathf.Clamp(expectActIndex, 0, _validActInfos.Count - 1);
        }

        public string GetAnimNameByIndex(int index)
        {
            // The index is taken modulo the name count, so index 7 with 5 names gives the third
            // name. With no names the result is the empty string, which OnTriggerEnter2D treats as
            // no shake animation.
            return SpineAnimNames.Length > 0 ? SpineAnimNames[index % SpineAnimNames.Length] : string.Empty;
        }

        // 获得当前动画播放的百分比
        public float GetCurrPlayingAnimationTimePercent()
        {
            TrackEntry trackEntry = SpineAnim.AnimationState.GetCurrent(0);
            float duration = trackEntry.AnimationEnd - trackEntry.AnimationStart;
            // For example, start 0, end 2 and time 0.5 give 0.25. A zero-length range returns 1,
            // so a pending sound with a threshold below 1 plays at once.
            return duration > 0.0f ? ((trackEntry.AnimationTime - trackEntry.AnimationStart) / duration) : 1.0f;
        }

        //              监听回调
        void OnReturnTrackEntry(ESpineAnimationEventType eventType, TrackEntry te)
        {
            switch (eventType)
            {
                case ESpineAnimationEventType.Complete:
                    // A completed shake restores the time scale and restarts the current act with
                    // a fresh random animation and loop count. Any other completion counts one
                    // loop for Update.
                    if (_isShaking)
                    {
                        _isShaking = false;
                        SpineAnim.AnimationState.TimeScale = 1f;
                        FadeInAction(CurrActIndex);
                    }
                    else
                    {
                        _currAnimLoopCount++;
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the walking route as a chain from the current position through each moving act's
        /// DestPoint, in ActInfoList order. A small sphere marks every point, and the selected
        /// variant draws the same route opaque.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
            if (ActInfoList.Count > 0)
            {
                bool hasDraw = false;
                Vector3 p0 = transform.position;
                for (int i = 0; i < ActInfoList.Count; ++i)
                {
                    ActInfo info = ActInfoList[i];
                    if (info.IsMoving)
                    {
                        Gizmos.DrawLine(p0, info.DestPoint);
                        Gizmos.DrawWireSphere(p0, 0.125f);
                        p0 = info.DestPoint;

                        hasDraw = true;
                    }
                }
                if (hasDraw)
                {
                    Gizmos.DrawWireSphere(p0, 0.125f);
                }
            }
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.white;
            if (ActInfoList.Count > 0)
            {
                bool hasDraw = false;
                Vector3 p0 = transform.position;
                for (int i = 0; i < ActInfoList.Count; ++i)
                {
                    ActInfo info = ActInfoList[i];
                    if (info.IsMoving)
                    {
                        Gizmos.DrawLine(p0, info.DestPoint);
                        Gizmos.DrawWireSphere(p0, 0.125f);
                        p0 = info.DestPoint;

                        hasDraw = true;
                    }
                }
                if(hasDraw)
                {
                    Gizmos.DrawWireSphere(p0, 0.125f);
                }
            }
        }
    }
}
