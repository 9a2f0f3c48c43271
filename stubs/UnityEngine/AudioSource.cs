// Stand-in for UnityEngine's AudioSource, AudioClip, AudioListener and AudioRolloffMode: silent, settings stored.
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>How volume falls off with distance (stored only).</summary>
    public enum AudioRolloffMode
    {
        Linear = 1,
    }

    /// <summary>A sound asset; only its name matters here.</summary>
    public class AudioClip : Object
    {
        /// <summary>A clip with the given name.</summary>
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>Receives sound (does nothing).</summary>
    public class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// Plays nothing and prints nothing. isPlaying is true from Play until Stop or Pause
    /// (UnPause resumes it); PlayOneShot does not change it.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool mute { get; set; }
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public float spatialBlend { get; set; }
        [field: SerializeField] public float minDistance { get; set; } = 1f;
        [field: SerializeField] public float maxDistance { get; set; } = 500f;
        [field: SerializeField] public AudioRolloffMode rolloffMode { get; set; }
        [field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True from Play until Stop or Pause.</summary>
        public bool isPlaying { get; private set; }

        private bool paused;

        public void Play()
        {
            isPlaying = true;
            paused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                isPlaying = true;
                paused = false;
            }
        }

        /// <summary>Does nothing.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        /// <summary>Does nothing.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        /// <summary>Does nothing.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }
}
