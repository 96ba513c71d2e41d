// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters and the state Play sets; no controller runs.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Animator that keeps parameter values (a parameter exists once set) and the current state.</summary>
    public class Animator : Behaviour
    {
        private readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();
        private AnimatorStateInfo _state;

        public float speed { get; set; } = 1f;
        public bool logWarnings { get; set; } = true;

        /// <summary>No root motion is played, so this is the object's position.</summary>
        public Vector3 rootPosition => transform.position;

        public int parameterCount => _parameters.Count;

        public AnimatorControllerParameter GetParameter(int index) => _parameters[index];

        public void SetBool(string name, bool value) => Param(name, AnimatorControllerParameterType.Bool).boolValue = value;
        public void SetFloat(string name, float value) => Param(name, AnimatorControllerParameterType.Float).floatValue = value;
        public void SetInteger(string name, int value) => Param(name, AnimatorControllerParameterType.Int).intValue = value;
        public void SetTrigger(string name) => Param(name, AnimatorControllerParameterType.Trigger).boolValue = true;
        public void ResetTrigger(string name) => Param(name, AnimatorControllerParameterType.Trigger).boolValue = false;

        /// <summary>The bool or trigger value; false for a parameter never set.</summary>
        public bool GetBool(string name) => Find(name)?.boolValue ?? false;
        public float GetFloat(string name) => Find(name)?.floatValue ?? 0f;
        public int GetInteger(string name) => Find(name)?.intValue ?? 0;

        /// <summary>Makes the named state current, at normalizedTime through it (the host and tests drive states this way).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            _state = new AnimatorStateInfo { fullPathHash = StringToHash(stateName), normalizedTime = normalizedTime };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;

        /// <summary>A stable id for a name (FNV-1a of its characters).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name)
                {
                    h = (h ^ c) * 16777619;
                }
                return h;
            }
        }

        private AnimatorControllerParameter Find(string name) => _parameters.Find(p => p.name == name);

        private AnimatorControllerParameter Param(string name, AnimatorControllerParameterType type)
        {
            AnimatorControllerParameter p = Find(name);
            if (p == null)
            {
                _parameters.Add(p = new AnimatorControllerParameter { name = name, type = type });
            }
            return p;
        }
    }
}
