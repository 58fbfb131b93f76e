// Plain stand-in for Unity's AudioClip and AudioSource so that the game's scripts run without the engine; nothing is heard, but playback time runs with the frame loop.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>A silent clip of lengthSamples samples at frequency Hz (the host's placeholder sound).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    /// <summary>
    /// While playing, time advances by the frame's unscaled time × pitch (audio ignores timeScale); at the
    /// clip's end it wraps when looping, else stops.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> _playing = new();

        [SerializeField] private AudioClip m_Clip;
        private float _time;
        private bool _paused;

        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        /// <summary>Changing the clip stops playback and rewinds, as in Unity.</summary>
        public AudioClip clip
        {
            get => m_Clip;
            set
            {
                if (m_Clip == value) return;
                Stop();
                m_Clip = value;
            }
        }

        public float time
        {
            get => _time;
            set => _time = m_Clip == null ? 0f : Mathf.Clamp(value, 0f, m_Clip.length);
        }

        public bool isPlaying => _playing.Contains(this) && !_paused;

        /// <summary>Plays from the current time (the start after Stop); a null clip plays nothing.</summary>
        public void Play()
        {
            if (m_Clip == null) return;
            if (_time >= m_Clip.length) _time = 0f;
            _paused = false;
            if (!_playing.Contains(this)) _playing.Add(this);
        }

        public void Stop()
        {
            _playing.Remove(this);
            _paused = false;
            _time = 0f;
        }

        public void Pause() => _paused = _playing.Contains(this);

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }

        internal static void Advance(float dt)
        {
            foreach (AudioSource s in _playing.ToArray())
            {
                if (s._paused || !s.isActiveAndEnabled) continue;
                s._time += dt * s.pitch;
                float length = s.m_Clip.length;
                if (s._time < length) continue;
                if (s.loop && length > 0f) s._time %= length;
                else s.Stop();
            }
        }

        internal override void Detached() => _playing.Remove(this);
    }
}
