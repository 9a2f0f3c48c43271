/*
 * Holds sound entries looked up by the hash of their key; each entry has variant clips, a volume
 * scale and playback options. Save recomputes the hashes and sorts the entries by name. OnValidate
 * only raises the changed flag, so stored hashes stay stale until Save runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Sound
{
    [CreateAssetMenu(fileName = "SoundListData", menuName = "SoundListData", order = 2)]
    public class SoundList : ScriptableObject
    {
        [HideInInspector] public bool changed;
    
        public List<Clip> clips;

        [Serializable]
        public class Clip
        {
            public string name;
            public string key;
            [HideInInspector] public int hash;
            [SerializeField] public SoundOptions options;

            public AudioClip[] variants;
            [Range(0f, 1f)] public float volumeScale = 1f;
        }

        /// <summary>
        /// Linear scan that returns the first entry whose stored hash matches, or null. Two keys
        /// with the same hash resolve to the earlier entry in name order.
        /// </summary>
        public Clip GetClip(int hash)
        {
            Clip found = null;
            foreach (var clip in clips)
                if (clip.hash == hash)
                {
                    found = clip;
                    break;
                }
            return found;
        }

        public void Save()
        {
            CalcHash();
            Sort();
        }

        private void CalcHash()
        {
            foreach (var clip in clips)
                clip.hash = clip.key.GetHashCode();
        }

        private void Sort()
        {
            clips.Sort((x, y) => string.CompareOrdinal(x.name, y.name));
        }

        private void OnValidate()
        {
            changed = true;
        }
    }

    [Serializable]
    public class SoundOptions
    {
        public bool random = true;
        public float throttle;
        public float delay;
        /// <summary>
        /// Runtime state kept on the asset entry itself, so every caller of that entry shares it;
        /// it is not written to the asset.
        /// </summary>
        [NonSerialized] public float lastPlay;
        [NonSerialized] public int lastIndex;
    }
}
