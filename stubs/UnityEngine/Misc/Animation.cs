// Stand-in for the Unity engine's Animation, AnimationState and AnimationClip.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds its clips by name, each with an AnimationState, and knows what plays. No curves are applied.
    /// A playing state's time follows Time.time (so it stands still while timeScale is 0); it is brought up to
    /// date whenever it is read.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_states = new List<AnimationState>();
        private AnimationClip m_clip;

        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        /// <summary>The default clip; setting it also adds it under its name if no state has that name.</summary>
        public AnimationClip clip
        {
            get { return m_clip; }
            set
            {
                m_clip = value;
                if (value != null && this[value.name] == null)
                {
                    AddClip(value, value.name);
                }
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in States())
                {
                    if (s.name == name) return s;
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States())
                {
                    if (s.IsPlaying()) return true;
                }
                return false;
            }
        }

        /// <summary>Adds the clip under newName, replacing a state of that name.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = this[newName];
            if (old != null)
            {
                m_states.Remove(old);
            }
            m_states.Add(new AnimationState(this, clip, newName, null));
        }

        /// <summary>Adds the frames firstFrame..lastFrame of clip as a new clip named newName.</summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
        {
            AnimationClip part = new AnimationClip();
            part.name = newName;
            part.frameRate = clip.frameRate;
            part.wrapMode = clip.wrapMode;
            part.length = (lastFrame - firstFrame) / clip.frameRate;
            AddClip(part, newName);
        }

        /// <summary>Plays the default clip.</summary>
        public bool Play()
        {
            return m_clip != null && Play(m_clip.name);
        }

        /// <summary>Plays the named state and stops the others of its layer; a state already playing goes on from where it is.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in States())
            {
                if (s != state && s.layer == state.layer)
                {
                    s.Stop();
                }
            }
            state.Start();
            return true;
        }

        /// <summary>No blending is computed: the named state plays at once at full weight.</summary>
        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in States())
            {
                s.Stop();
            }
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                state.Stop();
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in States())
            {
                s.time = 0f;
            }
        }

        /// <summary>Applies the states at their current times; with no curves here there is nothing to move.</summary>
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(States()).GetEnumerator();
        }

        /// <summary>
        /// The states of this Animation. A copy made by Instantiate starts out holding the original's states:
        /// it then takes copies of them as its own.
        /// </summary>
        private List<AnimationState> States()
        {
            if (m_states.Count > 0 && !m_states[0].IsOf(this))
            {
                List<AnimationState> own = new List<AnimationState>();
                foreach (AnimationState s in m_states)
                {
                    own.Add(new AnimationState(this, s.clip, s.name, s));
                }
                m_states = own;
            }
            return m_states;
        }
    }

    /// <summary>The playback of one clip on an Animation.</summary>
    public sealed class AnimationState
    {
        private readonly Animation m_owner;
        private float m_time;
        private float m_stamp;
        private bool m_enabled;

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }

        /// <summary>A new state of clip, or a copy of the given state for another Animation.</summary>
        internal AnimationState(Animation owner, AnimationClip clip, string name, AnimationState from)
        {
            m_owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
            if (from != null)
            {
                speed = from.speed;
                weight = from.weight;
                layer = from.layer;
                wrapMode = from.wrapMode;
                m_time = from.time;
                m_enabled = from.m_enabled;
                m_stamp = Time.time;
            }
        }

        internal bool IsOf(Animation owner)
        {
            return ReferenceEquals(m_owner, owner);
        }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public bool enabled
        {
            get { Advance(); return m_enabled; }
            set { Advance(); m_enabled = value; }
        }

        public float time
        {
            get { Advance(); return m_time; }
            set { m_time = value; m_stamp = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal bool IsPlaying()
        {
            return enabled;
        }

        internal void Start()
        {
            Advance();
            m_enabled = true;
            m_stamp = Time.time;
        }

        internal void Stop()
        {
            m_enabled = false;
            m_time = 0f;
        }

        /// <summary>Brings time up to Time.time. A state that does not loop stops and rewinds when it passes its end.</summary>
        private void Advance()
        {
            float now = Time.time;
            if (m_enabled)
            {
                m_time += (now - m_stamp) * speed;
                WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : m_owner.wrapMode;
                bool pastEnd = speed >= 0f ? m_time >= length : m_time <= 0f;
                if (pastEnd && mode != WrapMode.Loop)
                {
                    Stop();
                }
            }
            m_stamp = now;
        }
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>Set by whoever builds the clip: no curves are kept here to measure it from.</summary>
        public float length { get; set; }
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        public AnimationClip()
        {
            name = "";
        }
    }
}
