// Stand-in for UnityEngine's audio (AudioClip, AudioSource, AudioListener): a plain headless engine, plays no sound, keeps the clocks.
namespace UnityEngine
{
    // A placeholder asset with a length in seconds. Scenes make one with `new AudioClip { name = "shot", length = 0.5f }`.
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    // Audio runs on unscaled time (as in Unity, Time.timeScale does not slow sound); pitch scales it.
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;

        bool m_playing;
        float m_delay;
        float m_time;

        public AudioClip clip
        {
            get { return m_clip; }
            set { if (value != m_clip) Stop(); m_clip = value; }
        }

        public bool isPlaying { get { return m_playing; } }

        public float time { get { return m_time; } set { m_time = value; } }

        public void Play()
        {
            if (m_clip == null) return;
            m_playing = true;
            m_time = 0f;
            m_delay = 0f;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            if (m_playing) m_delay = delay;
        }

        public void Stop()
        {
            m_playing = false;
            m_time = 0f;
            m_delay = 0f;
        }

        void OnEnable()
        {
            if (playOnAwake) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        internal void Step(float dt)
        {
            if (!m_playing || AudioListener.pause) return;
            float d = dt * Mathf.Abs(pitch);
            if (m_delay > 0f)
            {
                m_delay -= dt;
                if (m_delay > 0f) return;
                d = -m_delay * Mathf.Abs(pitch);
                m_delay = 0f;
            }
            m_time += d;
            float len = m_clip != null ? m_clip.length : 0f;
            if (m_time >= len)
            {
                if (loop && len > 0f) m_time %= len;
                else Stop();
            }
        }
    }
}
