// Stand-in for Unity's Animator, AnimatorStateInfo, MatchTargetWeightMask and legacy Animation (UnityEngine): parameters and state names are recorded, nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string _name, _layerName;

        internal AnimatorStateInfo(string name, string layerName, float length, float normalizedTime)
        {
            _name = name; _layerName = layerName; this.length = length; this.normalizedTime = normalizedTime;
        }

        public float length { get; }
        public float normalizedTime { get; }
        public bool IsName(string name) => name == _name || name == _layerName + "." + _name;
    }

    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            this.positionXYZWeight = positionXYZWeight; this.rotationWeight = rotationWeight;
        }

        public Vector3 positionXYZWeight { get; set; }
        public float rotationWeight { get; set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        readonly HashSet<string> _triggers = new HashSet<string>();
        readonly Dictionary<int, (string name, float start)> _states = new Dictionary<int, (string, float)>();
        // The animator's own clock: game time scaled by speed.
        float _clockBase, _clockRef = Time.time, _speed = 1f;

        // --- Stand-in only: triggers set and not reset, every SetTrigger in order, layer names,
        // state lengths by name (others last defaultStateLength) and the state each layer starts in.
        public bool GetTrigger(string name) => _triggers.Contains(name);
        public readonly List<string> firedTriggers = new List<string>();
        public readonly List<string> layerNames = new List<string> { "Base Layer" };
        public readonly Dictionary<string, float> stateLengths = new Dictionary<string, float>();
        public float defaultStateLength = 1f;
        public string defaultState = "Idle";

        float Clock => _clockBase + (Time.time - _clockRef) * _speed;

        public float speed
        {
            get { return _speed; }
            set { _clockBase = Clock; _clockRef = Time.time; _speed = value; }
        }

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;
        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetInteger(string name, int value) { _ints[name] = value; }
        public int GetInteger(string name) => _ints.TryGetValue(name, out var v) ? v : 0;
        /// <summary>
        /// A trigger stays set until ResetTrigger, because no transition consumes it here as one
        /// does in Unity.
        /// </summary>
        public void SetTrigger(string name) { _triggers.Add(name); firedTriggers.Add(name); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }

        public int GetLayerIndex(string layerName) => layerNames.IndexOf(layerName);
        public bool IsInTransition(int layerIndex) => false;
        /// <summary>
        /// Does nothing in this stub; in Unity it moves the avatar so the body part reaches the
        /// target.
        /// </summary>
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f) { }
        public void StopPlayback() { }

        // The state starts at once; the fade time is not modelled.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1)
        {
            _states[layer < 0 ? 0 : layer] = (stateName, Clock);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var state = _states.TryGetValue(layerIndex, out var s) ? s : (name: defaultState, start: 0f);
            float length = stateLengths.TryGetValue(state.name, out var l) ? l : defaultStateLength;
            string layerName = layerIndex >= 0 && layerIndex < layerNames.Count ? layerNames[layerIndex] : "";
            return new AnimatorStateInfo(state.name, layerName, length, length > 0f ? (Clock - state.start) / length : 0f);
        }
    }

    public class Animation : Behaviour
    {
        // --- Stand-in only: how many times Play was called.
        public int playCount;

        /// <summary>
        /// Always reports success in this stub; Unity returns false when there is no default clip
        /// to play.
        /// </summary>
        public bool Play() { playCount++; return true; }
    }
}
