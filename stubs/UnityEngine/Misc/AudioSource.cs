// Stand-in for the Unity engine's AudioSource.
namespace UnityEngine
{
    /// <summary>
    /// No sound is made, but playback is followed: after Play the source plays until Stop, or until a
    /// non-looping clip's length has passed at its pitch. Its time follows Time.time and is brought up to date
    /// whenever it is read.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private float m_time;
        private float m_stamp;
        private bool m_playing;
        private bool m_paused;
        private float m_oneShotEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { Advance(); return m_playing || Time.time < m_oneShotEnd; }
        }

        public float time
        {
            get { Advance(); return m_time; }
            set { m_time = value; m_stamp = Time.time; }
        }

        /// <summary>Starts the clip from the beginning, or resumes it after Pause.</summary>
        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            if (!m_paused)
            {
                m_time = 0f;
            }
            m_paused = false;
            m_playing = true;
            m_stamp = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_time = 0f;
            m_oneShotEnd = float.NegativeInfinity;
        }

        public void Pause()
        {
            Advance();
            if (m_playing)
            {
                m_playing = false;
                m_paused = true;
            }
        }

        /// <summary>Plays the clip over whatever plays, without touching clip; the source counts as playing until it ends.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && pitch > 0f)
            {
                m_oneShotEnd = System.Math.Max(m_oneShotEnd, Time.time + clip.length / pitch);
            }
        }

        private void Advance()
        {
            float now = Time.time;
            if (m_playing && clip != null)
            {
                m_time += (now - m_stamp) * pitch;
                if (m_time >= clip.length)
                {
                    if (loop && clip.length > 0f)
                    {
                        m_time %= clip.length;
                    }
                    else
                    {
                        m_playing = false;
                        m_time = 0f;
                    }
                }
            }
            m_stamp = now;
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>Its length in seconds.</summary>
        public float length { get; private set; }

        /// <summary>Clips are data the project does not hold; whoever builds a scene makes them with a length.</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>The ear of the scene: holds the master volume and pause.</summary>
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
