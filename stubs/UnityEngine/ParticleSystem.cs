// Stand-in for UnityEngine's ParticleSystem (Shuriken, Unity 4 API): a plain headless engine; particles are counted, not drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    // Emitted particles live startLifetime seconds; while playing (after startDelay, within duration unless loop)
    // emission adds emissionRate particles a second.
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public bool enableEmission = true;
        public float emissionRate = 10f;
        public float startDelay;
        public float startLifetime = 1f;

        bool m_playing;
        float m_time;
        float m_emitDebt;
        readonly List<float> m_ages = new List<float>();

        public bool isPlaying { get { return m_playing; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.m_playing) continue;
                ps.m_playing = true;
                ps.m_time = 0f;
                ps.m_emitDebt = 0f;
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.m_playing = false; }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.m_ages.Clear(); }

        public void Emit(int count)
        {
            // Each emitted particle is only an age counted toward startLifetime. In Unity a
            // particle also has a position, velocity, colour and size.
            for (int i = 0; i < count; i++) m_ages.Add(0f);
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        void OnEnable()
        {
            if (playOnAwake) Play(false);
        }

        internal void Step(float dt)
        {
            for (int i = m_ages.Count - 1; i >= 0; i--)
            {
                m_ages[i] += dt;
                if (m_ages[i] >= startLifetime) m_ages.RemoveAt(i);
            }
            if (!m_playing) return;
            float before = m_time;
            m_time += dt;
            float from = Mathf.Max(before, startDelay);
            float to = loop ? m_time : Mathf.Min(m_time, startDelay + duration);
            if (enableEmission && to > from)
            {
                m_emitDebt += emissionRate * (to - from);
                int n = (int)m_emitDebt;
                m_emitDebt -= n;
                Emit(n);
            }
            if (!loop && m_time >= startDelay + duration && m_ages.Count == 0) m_playing = false;
        }
    }
}
