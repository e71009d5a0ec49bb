// Stand-in for Unity's UnityEngine.AudioSource and UnityEngine.AudioClip. No sound is made: an
// AudioSource plays a clip for clip.length seconds of game time (Time.time), forever when looping;
// Pause freezes the position, UnPause goes on from it.
namespace UnityEngine
{
    /// <summary>
    /// AudioSource reads no samples and makes no sound. isPlaying compares clip.length with
    /// Position, which adds the seconds banked in m_PlayedBefore at Pause to the game time since
    /// m_SegmentStart, set by the last Play or UnPause. Assigning a different clip or disabling the
    /// source calls Stop.
    /// </summary>
    public sealed class AudioClip : Object
    {
        int m_Samples;
        int m_Frequency = 44100;

        AudioClip()
        {
        }

        public float length
        {
            get { return m_Frequency <= 0 ? 0f : (float)m_Samples / m_Frequency; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Frequency = frequency;
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] int m_Priority = 128;
        [SerializeField] float m_Volume = 1f;

        bool m_Playing;
        bool m_Paused;
        double m_PlayedBefore;
        double m_SegmentStart;

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(m_Clip, value))
                {
                    Stop();
                }
                m_Clip = value;
            }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public int priority
        {
            get { return m_Priority; }
            set { m_Priority = Mathf.Clamp(value, 0, 256); }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        /// <summary>Seconds of the clip played so far.</summary>
        double Position
        {
            get { return m_PlayedBefore + (m_Paused ? 0 : Time.s_Time - m_SegmentStart); }
        }

        /// <summary>True from Play until the clip's length has played (always, when looping), false while paused.</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null || !isActiveAndEnabled)
                {
                    return false;
                }
                return m_Loop || Position < m_Clip.length;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_PlayedBefore = 0;
            m_SegmentStart = Time.s_Time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_PlayedBefore = 0;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_PlayedBefore = Position;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Playing && m_Paused)
            {
                m_Paused = false;
                m_SegmentStart = Time.s_Time;
            }
        }

        void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
