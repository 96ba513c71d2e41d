/*
 * Keeps one loading channel per audio clip, indexed by asset bundle name and then by clip name.
 * OrderClip finds or creates the channel, which asks SimpleABManager for the clip and queues the
 * caller's callback. DoUpdate then hands the loaded clip to every queued callback and counts each
 * one as a user. RecycleClip uses the clip-to-channel map to release a user. When the stage
 * reports ready, Clear first unloads channels marked for it that are no longer in use, then
 * unloads any requested bundle whose channels are all destroyed.
 */
using System;
using System.Collections.Generic;
using Alrolio;
using UnityEngine;

public sealed class AudioClipPool : ManagerSingleton<AudioClipPool>
{
    /// <summary>
    /// State of one clip in one bundle: whether it is loading, loaded or unloaded, the callbacks
    /// still waiting for it, and how many users currently hold it.
    /// </summary>
    public class ClipChannel
    {
        public enum EState
        {
            Preparing,
            Working,
            Destroyed,
        }

        public EState State = EState.Preparing;

        public string AssetBundleName = string.Empty;

        public string AssetName = string.Empty;

        public AudioClip Clip;

        /// <summary>
        /// Goes up once for each order delivered in Update and down once in Recycle; together with
        /// the pending orders it decides IsInUse.
        /// </summary>
        public int UserCount;

        public bool TryDestoryOnClear;

        private bool _tryingToDestroy;

        private Action<AudioClip, ClipChannel> _onloaded;

        private Action<AudioClip> _onUnloaded;

        /// <summary>
        /// Callbacks waiting for the clip; they are kept until the channel reaches Working and are
        /// then delivered by Update.
        /// </summary>
        private DEQueue<Action<string, AudioClip>> _orders = new DEQueue<Action<string, AudioClip>>();

        public ClipChannel(string abName, string clipName, Action<AudioClip, ClipChannel> onClipLoaded, Action<AudioClip> onClipUnloaded, bool destroyOnClear = false)
        {
            AssetBundleName = abName;
            AssetName = clipName;
            _onloaded = onClipLoaded;
            _onUnloaded = onClipUnloaded;
            TryDestoryOnClear = destroyOnClear;
            State = EState.Preparing;
            // Creating a channel starts the load at once; the clip arrives later through
            // OnClipReturnFromAssetBundle.
            SimpleABManager.Instance.OrderAsset<AudioClip>(abName, clipName, OnClipReturnFromAssetBundle);
        }

        public bool IsInUse => _orders.Count + UserCount > 0;

        public void Update()
        {
            if (State == EState.Working)
            {
                // Null orders are skipped and add no user, but the Clear below still drops them
                // with the rest.
                foreach (Action<string, AudioClip> order in _orders)
                {
                    if (order != null)
                    {
                        order(AssetName, Clip);
                        UserCount++;
                    }
                }

                _orders.Clear();
            }
        }

        public void UpdateDestroy()
        {
            // All three conditions must hold: a pending destroy request, no queued orders or
            // users, and a loaded clip; otherwise the call does nothing and the channel keeps its
            // state.
            if (_tryingToDestroy && !IsInUse && Clip != null)
            {
                // The pool's handler removes the clip from its reverse map, so it has to run while
                // Clip is still set.
                if (_onUnloaded != null)
                {
                    _onUnloaded(Clip);
                }

                Clip.UnloadAudioData();
                Clip = null;
                State = EState.Destroyed;
            }
        }

        public void AddOrder(Action<string, AudioClip> order)
        {
            // A destroyed channel loads again when a new order arrives, so the order below is
            // served once the fresh clip returns.
            if (State == EState.Destroyed)
            {
                State = EState.Preparing;
                SimpleABManager.Instance.OrderAsset<AudioClip>(AssetBundleName, AssetName, OnClipReturnFromAssetBundle);
            }

            _orders.AddLast(order);
        }

        public void Recycle(AudioClip clip)
        {
            UserCount--;
        }

        public void TryToDestroy()
        {
            _tryingToDestroy = true;
        }

        /// <summary>
        /// A loaded clip makes the channel Working and registers it with the pool; a null result
        /// marks it Destroyed and drops every pending order, so those callbacks never run.
        /// </summary>
        private void OnClipReturnFromAssetBundle(string clipName, AudioClip ac)
        {
            if (ac != null)
            {
                Clip = ac;
                State = EState.Working;
                _onloaded(ac, this);
            }
            else
            {
                Clip = null;
                State = EState.Destroyed;
                _orders.Clear();
            }
        }
    }

    protected override bool InitExecute()
    {
        IsUpdating = true;
        // Every stage-ready notification with true runs Clear through OnStageReady.
        Singleton<StageManager>.Instance.AddStageReadyListoner(OnStageReady);

        return true;
    }

    /// <summary>
    /// Gives each channel of every bundle one Update per call, which is the point where queued
    /// orders get their clips.
    /// </summary>
    public override void DoUpdate()
    {
        Dictionary<string, Dictionary<string, ClipChannel>>.Enumerator abEnumrtor = _loadedClips.GetEnumerator();

        while (abEnumrtor.MoveNext())
        {
            Dictionary<string, ClipChannel>.Enumerator chEnum = abEnumrtor.Current.Value.GetEnumerator();

            while (chEnum.MoveNext())
            {
                chEnum.Current.Value.Update();
            }
        }
    }

    /// <summary>
    /// Only bundles that already have an entry are recorded; other names are ignored.
    /// </summary>
    public void UnloadBundleWhenCleared(string bundleName)
    {
        if (_loadedClips.ContainsKey(bundleName))
        {
            _bundleToUnloadWhenClear.Add(bundleName);
        }
    }

    /// <summary>
    /// The destroyOnClear flag only applies when the channel is created here; an existing channel
    /// keeps its flag.
    /// </summary>
    public ClipChannel ClaimClipChannel(string abName, string clipName, bool destoryOnClear)
    {
        Dictionary<string, ClipChannel> chanDic;

        if (!_loadedClips.TryGetValue(abName, out chanDic))
        {
            chanDic = new Dictionary<string, ClipChannel>();
            _loadedClips.Add(abName, chanDic);
        }

        ClipChannel chan;
        if (!chanDic.TryGetValue(clipName, out chan))
        {
            chan = new ClipChannel(abName, clipName, OnClipLoaded, OnClipUnloaded, destoryOnClear);
            chanDic.Add(clipName, chan);
        }

        return chan;
    }

    public void OrderClip(string abName, string assetName, Action<string, AudioClip> order, bool destoryOnClear = false)
    {
        ClipChannel chan = ClaimClipChannel(abName, assetName, destoryOnClear);
        chan.AddOrder(order);
    }

    /// <summary>
    /// The clip check also fails for a Unity object that has been destroyed. The release overwrites
    /// the channel's TryDestoryOnClear with the passed value, false by default.
    /// </summary>
    public void RecycleClip(AudioClip clip, bool destoryOnClear = false)
    {
        ClipChannel chan;

        if (clip && _reverseMap.TryGetValue(clip, out chan))
        {
            chan.Recycle(clip);
            chan.TryDestoryOnClear = destoryOnClear;
        }
    }

    /// <summary>
    /// Channels are cleared first, so channels that became Destroyed earlier count when deciding
    /// which bundles can be unloaded.
    /// </summary>
    public void Clear()
    {
        ClearDestoryableChannel();
        UnloadBundleIfDesignative();
    }

    private void ClearDestoryableChannel()
    {
        Dictionary<string, Dictionary<string, ClipChannel>>.Enumerator abEnumrtor = _loadedClips.GetEnumerator();

        while (abEnumrtor.MoveNext())
        {
            Dictionary<string, ClipChannel>.Enumerator chEnum = abEnumrtor.Current.Value.GetEnumerator();

            while (chEnum.MoveNext())
            {
                ClipChannel chan = chEnum.Current.Value;
                // A Working channel is unloaded now only if nothing uses it; it becomes Destroyed
                // here but is removed from the dictionary by a later Clear, because the else-if is
                // not checked in the same pass.
                if (chan.State == ClipChannel.EState.Working && chan.TryDestoryOnClear)
                {
                    chan.TryToDestroy();
                    chan.UpdateDestroy();
                }
                else if (chan.State == ClipChannel.EState.Destroyed && chan.TryDestoryOnClear)
                {
                    // Channels are collected here and removed after the inner loop, because
                    // removing entries from a Dictionary during enumeration invalidates the
                    // enumerator.
                    _chanToDel.Add(chan);
                }
            }

            foreach (ClipChannel chan in _chanToDel)
            {
                if (chan.Clip != null)
                {
                    _reverseMap.Remove(chan.Clip);
                }
                // Channels are stored under their AssetName, so this key matches the one used in
                // ClaimClipChannel.
                abEnumrtor.Current.Value.Remove(chan.AssetName);
            }
            _chanToDel.Clear();
        }
    }

    private void UnloadBundleIfDesignative()
    {
        Dictionary<string, Dictionary<string, ClipChannel>>.Enumerator abEnumrtor = _loadedClips.GetEnumerator();

        while (abEnumrtor.MoveNext())
        {
            string abName = abEnumrtor.Current.Key;

            if (_bundleToUnloadWhenClear.Contains(abName))
            {
                bool allDestoyed = true;
                Dictionary<string, ClipChannel> chDic = abEnumrtor.Current.Value;

                // A requested bundle with no channels counts as fully destroyed and is unloaded.
                if (chDic.Count > 0)
                {
                    Dictionary<string, ClipChannel>.Enumerator chEnum = chDic.GetEnumerator();

                    while (chEnum.MoveNext())
                    {
                        if (chEnum.Current.Value.State != ClipChannel.EState.Destroyed)
                        {
                            allDestoyed = false;
                            break;
                        }
                    }
                }

                if (allDestoyed)
                {
                    _bundleToRemove.Add(abName);
                }
            }
        }

        // The bundle is unloaded and its entries are removed after the scan, for the same
        // enumeration reason as in ClearDestoryableChannel.
        foreach (string abName in _bundleToRemove)
        {
            SimpleABManager.Instance.UnloadAssetBundle(abName, true);
            _bundleToUnloadWhenClear.Remove(abName);
            _loadedClips.Remove(abName);
        }
        _bundleToRemove.Clear();
    }

    private void OnClipLoaded(AudioClip ac, ClipChannel reverseInfo)
    {
        // Dictionary.Add throws if this clip is already a key, so each loaded clip object must map
        // to only one channel.
        _reverseMap.Add(ac, reverseInfo);
    }

    private void OnClipUnloaded(AudioClip ac)
    {
        _reverseMap.Remove(ac);
    }

    private void OnStageReady(bool ready)
    {
        if (ready)
        {
            Clear();
        }
    }

    private Dictionary<string, Dictionary<string, ClipChannel>> _loadedClips = new Dictionary<string, Dictionary<string, ClipChannel>>();

    private Dictionary<AudioClip, ClipChannel> _reverseMap = new Dictionary<AudioClip, ClipChannel>();

    private HashSet<ClipChannel> _chanToDel = new HashSet<ClipChannel>();

    private HashSet<string> _bundleToUnloadWhenClear = new HashSet<string>();

    private HashSet<string> _bundleToRemove = new HashSet<string>();
}
