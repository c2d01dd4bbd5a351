// Stand-in for UnityEngine's Animator (Mecanim): a plain headless engine; parameters, clocks and a plain state machine:
// a bool/trigger set (or an int changed) leads into the state of that parameter's name, the bool going false leads back to the
// default state once that state's clip has played through (exit time).
using System.Collections.Generic;

namespace UnityEngine
{
    // A placeholder controller asset; its clips (if the scene gives any) are the states' motions: a state plays the clip
    // of its name, the default state (and a state without a clip of its name) the first clip.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public int nameHash { get; internal set; }
        public int tagHash { get; internal set; }
        public bool loop { get; internal set; }
    }

    public struct AnimatorTransitionInfo
    {
        public float normalizedTime { get; internal set; }
        public int nameHash { get; internal set; }
        public int userNameHash { get; internal set; }
    }

    // Bool, int and trigger changes start a transition of transitionDuration seconds (float parameters feed
    // blend trees and start none); when it ends the state's normalizedTime runs from 0, one length per second times speed.
    public class Animator : Behaviour
    {
        /// <summary>
        /// Every transition takes this fixed time here, while Unity takes each transition's
        /// duration from the controller asset.
        /// </summary>
        public const float transitionDuration = 0.25f;

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed = 1f;

        readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        readonly HashSet<int> m_triggers = new HashSet<int>();

        float m_stateTime;
        int m_stateHash;
        bool m_inTransition;
        bool m_pending;
        float m_transitionTime;
        int m_nextHash;
        int m_pendingHash;
        bool m_fresh = true;
        int m_exitHash;
        bool m_exitPending;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return m_bools.TryGetValue(id, out v) ? v : m_triggers.Contains(id); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

        public void SetBool(int id, bool value)
        {
            bool old = GetBool(id);
            m_bools[id] = value;
            if (old != value) Changed(id, value);
        }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return m_floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_floats[id] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            m_floats[id] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
        }

        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return m_ints.TryGetValue(id, out v) ? v : 0; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }

        public void SetInteger(int id, int value)
        {
            if (GetInteger(id) != value) Changed(id, true);
            m_ints[id] = value;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { if (m_triggers.Add(id)) Changed(id, true); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_triggers.Remove(id); }

        int Target { get { return m_pending ? m_pendingHash : m_inTransition ? m_nextHash : m_stateHash; } }

        void Changed(int id, bool on)
        {
            // Picking the target state from the parameter's hash is this stub's own rule; in
            // Unity, transitions and their conditions come from the controller asset.
            if (!on && Target != id) return;
            m_exitPending = !on;
            m_exitHash = id;
            if (!on) return;
            int target = id;
            if (m_inTransition) { m_pending = true; m_pendingHash = target; return; }
            StartTransition(target);
        }

        void StartTransition(int nextHash)
        {
            m_inTransition = true;
            m_transitionTime = 0f;
            m_nextHash = nextHash;
        }

        public void Play(string stateName) { Play(StringToHash(stateName), 0, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }

        /// <summary>
        /// The layer is ignored, as this stub keeps a single layer; Unity plays the state on the
        /// given layer.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_inTransition = m_pending = m_exitPending = false;
            m_stateHash = stateNameHash;
            m_stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_fresh = true;
        }

        /// <summary>
        /// transitionDuration is ignored in favour of the fixed constant, unlike Unity, which
        /// blends over the given duration.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Changed(StringToHash(stateName), true); }

        public bool IsInTransition(int layerIndex) { return m_inTransition; }

        AnimationClip StateClip(int hash)
        {
            var c = runtimeAnimatorController;
            if (c == null || c.animationClips.Length == 0) return null;
            foreach (var clip in c.animationClips)
                if (clip != null && StringToHash(clip.name) == hash) return clip;
            return c.animationClips[0];
        }

        float LengthOf(int hash)
        {
            var c = StateClip(hash);
            return c != null && c.length > 0f ? c.length : 1f;
        }

        float StateLength { get { return LengthOf(m_stateHash); } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // loop is always true and tagHash is left zero, unlike Unity, which reports the
            // state's own loop setting and tag.
            return new AnimatorStateInfo { normalizedTime = m_stateTime, length = StateLength, nameHash = m_stateHash, loop = true };
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            return m_inTransition ? new AnimatorTransitionInfo { normalizedTime = m_transitionTime / transitionDuration, nameHash = m_nextHash } : new AnimatorTransitionInfo();
        }

        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
        {
            var c = StateClip(m_stateHash);
            if (c == null) return new AnimationInfo[0];
            float w = m_inTransition ? 1f - m_transitionTime / transitionDuration : 1f;
            return new[] { new AnimationInfo { clip = c, weight = w } };
        }

        /// <summary>
        /// Root motion values are fixed at zero here, while Unity reports the motion of the playing
        /// clips.
        /// </summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Vector3 velocity { get { return Vector3.zero; } }
        public Vector3 angularVelocity { get { return Vector3.zero; } }
        public Quaternion rootRotation { get { return transform.rotation; } set { transform.rotation = value; } }

        Vector3 m_lookAtPosition;
        float m_lookAtWeight;

        public void SetLookAtPosition(Vector3 lookAtPosition) { m_lookAtPosition = lookAtPosition; }
        public void SetLookAtWeight(float weight) { m_lookAtWeight = weight; }
        /// <summary>
        /// The body, head, eyes and clamp weights are ignored and the look-at values are only
        /// stored, while Unity applies them in its IK pass.
        /// </summary>
        public void SetLookAtWeight(float weight, float bodyWeight) { m_lookAtWeight = weight; }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight) { m_lookAtWeight = weight; }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight) { m_lookAtWeight = weight; }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) { m_lookAtWeight = weight; }

        internal void Step(float dt)
        {
            float d = dt * speed;
            if (m_inTransition)
            {
                m_transitionTime += d;
                if (m_transitionTime >= transitionDuration)
                {
                    m_inTransition = false;
                    m_stateHash = m_nextHash;
                    m_stateTime = 0f;
                    m_fresh = true;
                    m_triggers.Clear();
                    if (m_pending) { m_pending = false; if (m_pendingHash != m_stateHash) StartTransition(m_pendingHash); }
                    Advance(0f);
                }
                else Advance(d);
            }
            else Advance(d);
            if (m_exitPending && !m_inTransition && !m_pending && m_stateHash == m_exitHash && m_stateTime >= 1f)
            {
                m_exitPending = false;
                StartTransition(0);
            }

            Engine.Send(gameObject, "OnAnimatorMove", null);
            Engine.Send(gameObject, "OnAnimatorIK", 0);
        }

        // Runs the state's clock and fires its clip's events whose time it crosses (each cycle of a Loop clip).
        void Advance(float d)
        {
            var clip = StateClip(m_stateHash);
            float len = StateLength, from = m_stateTime * len;
            m_stateTime += d / len;
            float to = m_stateTime * len;
            bool fresh = m_fresh;
            m_fresh = false;
            if (clip == null) return;
            foreach (var e in clip.events)
                for (float t = e.time; t <= to; t += len)
                {
                    if (t > from || fresh && t == from) Animation.FireEvent(gameObject, e, clip.name);
                    if (clip.wrapMode != WrapMode.Loop) break;
                }
        }
    }
}
