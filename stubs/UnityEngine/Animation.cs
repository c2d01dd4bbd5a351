// Stand-in for UnityEngine's legacy Animation system: a plain headless engine, renders nothing; clips are named clocks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public int intParameter;
        public float floatParameter;
        public string stringParameter = "";
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
    }

    // A placeholder asset: a name, a length in seconds and its events. Scenes make one with
    // `new AnimationClip { name = "walk", length = 1f }`.
    public class AnimationClip : Object
    {
        /// <summary>
        /// Length is settable and defaults to one second in this stub, whereas Unity's
        /// AnimationClip.length is read-only and comes from the clip's curves.
        /// </summary>
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

        public AnimationEvent[] events
        {
            get { return m_events.ToArray(); }
            set { m_events.Clear(); foreach (var e in value) AddEvent(e); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            int i = m_events.Count;
            while (i > 0 && m_events[i - 1].time > evt.time) i--;
            m_events.Insert(i, evt);
        }
    }

    public struct AnimationInfo
    {
        public AnimationClip clip { get; set; }
        public float weight { get; set; }
    }

    public class AnimationState
    {
        internal readonly Animation owner;
        bool m_enabled;
        bool m_fresh;
        int m_direction = 1;
        readonly List<Transform> m_mixing = new List<Transform>();

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public float weight { get; set; }
        public float length { get { return clip.length; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (value && !m_enabled) { m_fresh = true; m_direction = 1; }
                m_enabled = value;
            }
        }

        public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
        /// <summary>
        /// The recursive flag is ignored and the list is never read, while Unity limits the state
        /// to that transform and, when recursive, its children.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive) { if (!m_mixing.Contains(mix)) m_mixing.Add(mix); }
        public void RemoveMixingTransform(Transform mix) { m_mixing.Remove(mix); }

        internal void Start()
        {
            enabled = true;
            weight = 1f;
        }

        internal void StopAndRewind()
        {
            m_enabled = false;
            weight = 0f;
            time = 0f;
            m_direction = 1;
        }

        internal void Rewind()
        {
            time = 0f;
            m_direction = 1;
            m_fresh = true;
        }

        // Advances the clock by dt*speed as the wrap mode says, firing the clip events crossed on the way.
        internal void Step(float dt)
        {
            bool inclusive = m_fresh;
            m_fresh = false;
            float len = length;
            float delta = dt * speed;
            WrapMode mode = wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode;
            float t = time;

            if (len <= 0f)
            {
                Sweep(0f, 0f, inclusive);
                if (mode == WrapMode.Once) StopAndRewind();
                return;
            }

            switch (mode)
            {
                case WrapMode.Loop:
                    {
                        float rest = delta;
                        for (int guard = 0; guard < 1000; guard++)
                        {
                            float end = t + rest;
                            if (end <= len && end >= 0f) { Sweep(t, end, inclusive); t = end; break; }
                            if (rest > 0f) { Sweep(t, len, inclusive); rest -= len - t; t = 0f; }
                            else { Sweep(t, 0f, inclusive); rest += t; t = len; }
                            inclusive = true;
                        }
                        time = t;
                        break;
                    }
                case WrapMode.PingPong:
                    {
                        float rest = Math.Abs(delta);
                        int dir = m_direction * Math.Sign(delta);
                        if (dir == 0) dir = m_direction;
                        for (int guard = 0; guard < 1000 && rest > 0f; guard++)
                        {
                            float end = t + dir * rest;
                            if (end <= len && end >= 0f) { Sweep(t, end, inclusive); t = end; break; }
                            float edge = dir > 0 ? len : 0f;
                            Sweep(t, edge, inclusive);
                            rest -= Math.Abs(edge - t);
                            t = edge;
                            dir = -dir;
                            inclusive = false;
                        }
                        if (delta != 0f) m_direction = dir * Math.Sign(delta);
                        time = t;
                        break;
                    }
                case WrapMode.ClampForever:
                    {
                        float end = Math.Clamp(t + delta, 0f, len);
                        Sweep(t, end, inclusive);
                        time = end;
                        break;
                    }
                default:
                    {
                        float end = t + delta;
                        if (end >= len && delta > 0f || end <= 0f && delta < 0f)
                        {
                            Sweep(t, delta > 0f ? len : 0f, inclusive);
                            StopAndRewind();
                        }
                        else
                        {
                            Sweep(t, end, inclusive);
                            time = end;
                        }
                        break;
                    }
            }
        }

        // Fires the events whose time lies between from (included only if inclusive) and to, in the order of travel.
        void Sweep(float from, float to, bool inclusive)
        {
            var evts = clip.events;
            if (evts.Length == 0) return;
            var hit = new List<AnimationEvent>();
            foreach (var e in evts)
            {
                bool inside = from <= to
                    ? (e.time > from || inclusive && e.time == from) && e.time <= to
                    : (e.time < from || inclusive && e.time == from) && e.time >= to;
                if (inside) hit.Add(e);
            }
            if (from > to) hit.Reverse();
            foreach (var e in hit) owner.FireEvent(e, this);
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] List<AnimationClip> m_Animations = new List<AnimationClip>();
        [SerializeField] WrapMode m_WrapMode;
        public bool playAutomatically = true;

        List<AnimationState> m_states;

        public AnimationClip clip
        {
            get { return m_Animation; }
            set
            {
                m_Animation = value;
                if (value != null && GetState(value.name) == null) AddClip(value, value.name);
            }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; foreach (var s in States) s.wrapMode = value; }
        }

        List<AnimationState> States
        {
            get
            {
                if (m_states == null)
                {
                    m_states = new List<AnimationState>();
                    if (m_Animation != null && !m_Animations.Contains(m_Animation)) m_Animations.Insert(0, m_Animation);
                    foreach (var c in m_Animations)
                        if (c != null && GetState(c.name) == null) m_states.Add(new AnimationState(this, c, c.name));
                }
                return m_states;
            }
        }

        AnimationState GetState(string name)
        {
            foreach (var s in States) if (s.name == name) return s;
            return null;
        }

        public AnimationState this[string name] { get { return GetState(name); } }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public bool isPlaying
        {
            get { foreach (var s in States) if (s.enabled) return true; return false; }
        }

        public bool IsPlaying(string name)
        {
            var s = GetState(name);
            return s != null && s.enabled;
        }

        // A clip added under another name becomes a copy with that name (as Unity does).
        public void AddClip(AnimationClip clip, string newName)
        {
            var c = clip;
            if (clip.name != newName)
            {
                c = new AnimationClip { name = newName, length = clip.length, frameRate = clip.frameRate, wrapMode = clip.wrapMode };
                c.events = clip.events;
            }
            RemoveClip(newName);
            m_Animations.Add(c);
            States.Add(new AnimationState(this, c, newName));
        }

        public void RemoveClip(string clipName)
        {
            var s = GetState(clipName);
            if (s == null) return;
            States.Remove(s);
            m_Animations.Remove(s.clip);
        }

        public void RemoveClip(AnimationClip clip)
        {
            foreach (var s in States.ToArray()) if (s.clip == clip) RemoveClip(s.name);
        }

        public AnimationClip GetClip(string name)
        {
            var s = GetState(name);
            return s != null ? s.clip : null;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return m_Animation != null && Play(m_Animation.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            var s = GetState(animation);
            if (s == null) return false;
            foreach (var o in States)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.StopAndRewind();
            s.Start();
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        /// <summary>
        /// Plays at once and ignores fadeLength; Unity fades the other states out and this one in
        /// over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }

        /// <summary>
        /// Sets the weight at once and ignores fadeLength, whereas Unity moves the weight toward
        /// targetWeight over fadeLength seconds.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            var s = GetState(animation);
            if (s == null) return;
            s.enabled = true;
            s.weight = targetWeight;
        }

        public void Stop() { foreach (var s in States) s.StopAndRewind(); }

        public void Stop(string name)
        {
            var s = GetState(name);
            if (s != null) s.StopAndRewind();
        }

        public void Rewind() { foreach (var s in States) s.Rewind(); }

        public void Rewind(string name)
        {
            var s = GetState(name);
            if (s != null) s.Rewind();
        }

        void OnEnable()
        {
            if (playAutomatically && m_Animation != null) Play();
        }

        internal void Step(float dt)
        {
            foreach (var s in States.ToArray())
                if (s.enabled) s.Step(dt);
        }

        internal void FireEvent(AnimationEvent e, AnimationState state) { FireEvent(gameObject, e, state.name); }

        internal static void FireEvent(GameObject go, AnimationEvent e, string clipName)
        {
            object arg;
            if (FindReceiver(go, e, out arg)) Engine.Send(go, e.functionName, arg);
            else if (e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clipName + "' has no receiver!");
        }

        // Finds the event's method on the object's scripts and picks the argument its parameter asks for.
        static bool FindReceiver(GameObject go, AnimationEvent e, out object arg)
        {
            arg = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(flags))
                    {
                        if (m.Name != e.functionName) continue;
                        var ps = m.GetParameters();
                        if (ps.Length > 1) continue;
                        if (ps.Length == 1)
                        {
                            var pt = ps[0].ParameterType;
                            if (pt == typeof(AnimationEvent)) arg = e;
                            else if (pt == typeof(int)) arg = e.intParameter;
                            else if (pt == typeof(float)) arg = e.floatParameter;
                            else if (pt == typeof(string)) arg = e.stringParameter;
                            else if (typeof(Object).IsAssignableFrom(pt)) arg = e.objectReferenceParameter;
                        }
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
