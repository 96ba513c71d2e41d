// Stand-in for DragonBones.UnityArmatureComponent (DragonBones Unity runtime): an armature that plays animations and dispatches their events; draws nothing.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// Builds its armature from unityData in Awake (none without data) and advances its animation each frame.
    /// </summary>
    public class UnityArmatureComponent : MonoBehaviour
    {
        public UnityDragonBonesData unityData;

        public string armatureName;

        private Armature _armature;
        private readonly List<KeyValuePair<string, Delegate>> _listeners = new List<KeyValuePair<string, Delegate>>();

        public Armature armature
        {
            get { return _armature; }
        }

        public Animation animation
        {
            get { return _armature != null ? _armature.animation : null; }
        }

        /// <summary>
        /// Adds a listener for events of that type; listener is a ListenerDelegate&lt;EventObject&gt;,
        /// called with (type, eventObject).
        /// </summary>
        public void AddEventListener(string type, Delegate listener)
        {
            _listeners.Add(new KeyValuePair<string, Delegate>(type, listener));
        }

        internal void DispatchEvent(string type, AnimationState animationState)
        {
            object[] arguments = { type, new EventObject(type, animationState) };
            foreach (KeyValuePair<string, Delegate> listener in _listeners.ToArray())
            {
                if (listener.Key != type)
                {
                    continue;
                }
                foreach (Delegate call in listener.Value.GetInvocationList())
                {
                    call.Method.Invoke(call.Target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
                }
            }
        }

        private void Awake()
        {
            _armature = unityData != null ? new Armature(unityData.ReadAnimation(armatureName, this)) : null;
        }

        private void Update()
        {
            if (_armature != null)
            {
                _armature.animation.AdvanceTime(Time.deltaTime);
            }
        }
    }
}
