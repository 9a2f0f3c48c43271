/*
 * A static sound player fed by the SoundList asset in Resources. Init must run first: it loads the
 * list and creates one reserved AudioSource for one-shots plus a pool of looping entries on child
 * objects. Names are hashed with GetHashCode and matched against each entry's key hash, so the
 * name passed in must be the entry's key. One-shots pass through PrepareAudioClip for the throttle
 * and variant rules. Looped sounds also take a free pool entry and return an integer link, which
 * Stop uses to free that entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Sound
{
    public static class SoundManager
    {
        private static SoundEntity[] sourceList;
        private static Dictionary<int, SoundEntity> sourceLinks;
        private static int link;

        private static SoundList list;
    
        private static AudioSource reservedSource;

        public static void Init(int length)
        {
            // Calling Init again builds a new pool, link table and container, so links issued
            // earlier no longer reach their entries.
            sourceList = new SoundEntity[length];
            sourceLinks = new Dictionary<int, SoundEntity>();

            var container = new GameObject("SoundManagerContainer"); 

            reservedSource = container.AddComponent<AudioSource>();

            list = (SoundList)Resources.Load("SoundData/SoundListData");

            for (var i = 0; i < length; i++)
            {
                var gameObject = new GameObject(i.ToString());
                gameObject.transform.SetParent(container.transform, false);
                var source = gameObject.AddComponent<AudioSource>();
                sourceList[i] = new SoundEntity();
                sourceList[i].SetSource(source);
            }
        }
        /// <summary>
        /// Same as the other overload, except that the reserved source and every pool source send
        /// their output to audioMixerGroup.
        /// </summary>
        public static void Init(int length, UnityEngine.Audio.AudioMixerGroup audioMixerGroup)
        {
            sourceList = new SoundEntity[length];
            sourceLinks = new Dictionary<int, SoundEntity>();

            var container = new GameObject("SoundManagerContainer"); 

            reservedSource = container.AddComponent<AudioSource>();
            reservedSource.outputAudioMixerGroup = audioMixerGroup;

            list = (SoundList)Resources.Load("SoundData/SoundListData");

            for (var i = 0; i < length; i++)
            {
                var gameObject = new GameObject(i.ToString());
                gameObject.transform.SetParent(container.transform, false);
                var source = gameObject.AddComponent<AudioSource>();
                source.outputAudioMixerGroup = audioMixerGroup;
                sourceList[i] = new SoundEntity();
                sourceList[i].SetSource(source);
            }
        }
        
        /// <summary>
        /// Returns the first idle entry by index, so low indices are reused first. Returns null
        /// with a warning when every entry is looping.
        /// </summary>
        private static SoundEntity GetSoundEntity()
        {
            SoundEntity free = null;
            var length = sourceList.Length;
            for (var i = 0; i < length; i++)
                if (sourceList[i].IsReady())
                {
                    free = sourceList[i];
                    break;
                }
            if (free == null)
                Debug.LogWarning("No free AudioSource!");
            return free;
        }

        public static int ClipNameToId(string clipName)
        {
            return clipName.GetHashCode();
        }

        public static void Play(string name)
        {
            if (string.IsNullOrEmpty(name)) return;
            Play(name.GetHashCode());
        }

        public static void Play(string name, Vector3 pos)
        {
            if (string.IsNullOrEmpty(name)) return;
            Play(name.GetHashCode(), pos);
        }

        /// <summary>
        /// All of these one-shots share the reserved source and play at the entry's volumeScale;
        /// PlayOneShot lets them overlap instead of cutting each other off.
        /// </summary>
        public static void Play(int nameHash)
        {
            float volume;
            var clip = PrepareAudioClip(nameHash, out volume);
            if (clip == null) return;
            reservedSource.PlayOneShot(clip, volume);
        }

        /// <summary>
        /// Bypasses the sound list, so no throttle or variant rule applies and the clip plays at
        /// volume scale 1.
        /// </summary>
        public static void Play(AudioClip audioClip)
        {
            if (audioClip == null) return;
            reservedSource.PlayOneShot(audioClip);
        }

        public static void Play(int nameHash, Vector3 pos)
        {
            float volume;
            var clip = PrepareAudioClip(nameHash, out volume);
            if (clip == null) return;
            // Plays in 3D at pos without using the reserved source or the pool.
            AudioSource.PlayClipAtPoint(clip, pos, volume);
        }

        public static int? PlayLooped(string name, Vector3? pos = null)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return PlayLooped(name.GetHashCode(), pos);
        }

        public static int? PlayLooped(int nameHash, Vector3? pos = null)
        {
            float volume;
            var clip = PrepareAudioClip(nameHash, out volume);
            if (clip == null) return null;

            // With no free entry no link is issued.
            var source = GetSoundEntity();
            if (source == null) return null;
            source.Play(clip, volume, pos);
            // Links only ever count up; Stop removes each one, so an old link never reaches an
            // entry reused by a later loop.
            link++;
            sourceLinks.Add(link, source);
            return link;
        }

        /// <summary>
        /// A null link, or one already stopped, is ignored.
        /// </summary>
        public static void Stop(int? link)
        {
            SoundEntity source;
            if (link.HasValue && sourceLinks.Remove(link.Value, out source))
                source.Stop();
        }


        /// <summary>
        /// Returns null with volume 0 when the hash is unknown, and null when a random entry is
        /// throttled; variants must not be empty. Random example: with throttle 0.2 and a last play
        /// at 3.0, a call at 3.1 gives 0.1 &lt; 0.2 and plays nothing. Sequential example, three
        /// variants and delay 1: calls at 0, 0.5 and 0.9 play variants 0, 1 and 2. A call at 1.2
        /// wraps to 0 because the index reached 3, and any gap longer than 1 second also restarts
        /// at 0.
        /// </summary>
        private static AudioClip PrepareAudioClip(int nameHash, out float volume)
        {
            volume = 0f;
            var clip = list.GetClip(nameHash);
            if (clip == null)
            {
                Debug.LogWarning("AudioClip is null");
                return null;
            }
            var isRandom = clip.options.random;
            volume = clip.volumeScale;
            AudioClip audioClip;
            if (isRandom)
            {
                if (Time.time - clip.options.lastPlay < clip.options.throttle) return null;
                audioClip = clip.variants[Random.Range(0, clip.variants.Length)];
            }
            else
            {
                if (clip.options.lastIndex >= clip.variants.Length || Time.time - clip.options.lastPlay > clip.options.delay)
                    clip.options.lastIndex = 0;
                audioClip = clip.variants[clip.options.lastIndex];
                clip.options.lastIndex++;
            }
            // Updated only when a clip is returned, so throttled calls do not extend the throttle
            // window.
            clip.options.lastPlay = Time.time;
            return audioClip;
        }
    }

    /// <summary>
    /// Wraps one pooled AudioSource. ready is false from Play until Stop, whether or not the source
    /// is still sounding.
    /// </summary>
    internal class SoundEntity
    {
        private AudioSource audioSource;
        private bool ready = true;

        public void SetSource(AudioSource source)
        {
            audioSource = source;
            // With linear rolloff the sound is at full volume within 15 units and silent at 20.
            // This applies only when Play sets spatialBlend to 1.
            audioSource.maxDistance = 20f;
            audioSource.minDistance = 15f;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
        }

        public bool IsReady()
        {
            return ready;
        }

        public void Play(AudioClip clip, float volume, Vector3? pos)
        {
            // With a position, the source moves there and plays fully in 3D. Without one,
            // spatialBlend 0 makes it play in 2D at the same level everywhere.
            if (pos != null)
            {
                audioSource.transform.position = pos.Value;
                audioSource.spatialBlend = 1f;
            }
            else
                audioSource.spatialBlend = 0f;
            audioSource.loop = true;
            audioSource.clip = clip;
            audioSource.volume = volume;
            audioSource.Play();
            ready = false;
        }

        public void Stop()
        {
            // The entry is marked ready before the null check, so it returns to the pool even when
            // its AudioSource is gone.
            ready = true;
            if (audioSource != null)
                audioSource.Stop();
        }
    }
}
