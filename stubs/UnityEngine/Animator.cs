// Stand-in for Unity's Animator, AnimationCurve and AnimationClip: parameters are kept; a trigger,
// a bool's transition or Play starts the state of that name, and when its clip ends the clip's event function is sent
// to the animator's GameObject, as Unity raises animation events. Clips are set by the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;

        /// <summary>Function the clip's end event calls on the animator's GameObject (none if empty).</summary>
        public string endEventFunction;
    }

    public class Animator : MonoBehaviour
    {
        /// <summary>The controller's states: state (or trigger) name to its clip.</summary>
        public Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();

        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private AnimationClip _current;
        private float _elapsed;

        public void SetFloat(string name, float value) { _floats[name] = value; }

        public float GetFloat(string name) { return _floats.TryGetValue(name, out float v) ? v : 0f; }

        /// <summary>The controller's transitions on a bool: "name=True"/"name=False" to the state entered when it changes so.</summary>
        public Dictionary<string, string> boolTransitions = new Dictionary<string, string>();

        public void SetBool(string name, bool value)
        {
            bool changed = GetBool(name) != value;
            _bools[name] = value;
            if (changed && boolTransitions.TryGetValue(name + "=" + value, out string state)) Play(state, 0, 0f);
        }

        public bool GetBool(string name) { return _bools.TryGetValue(name, out bool v) && v; }

        public void SetTrigger(string name) { Play(name, 0, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            states.TryGetValue(stateName, out AnimationClip clip);
            _current = clip;
            _elapsed = clip == null ? 0f : clip.length * normalizedTime;
            if (clip != null && normalizedTime >= 1f) _current = null;   // jumped to the end: its events are passed
        }

        public void Rebind()
        {
            _current = null;
            _floats.Clear();
            _bools.Clear();
        }

        private void Update()
        {
            if (_current == null) return;
            _elapsed += Time.deltaTime;
            if (_elapsed < _current.length) return;
            AnimationClip ended = _current;
            _current = null;
            if (!string.IsNullOrEmpty(ended.endEventFunction))
                gameObject.SendMessage(ended.endEventFunction, null, SendMessageOptions.DontRequireReceiver);
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>Linear between the keys, clamped at the ends.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    float t = span <= 0f ? 1f : (time - keys[i - 1].time) / span;
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * t;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
