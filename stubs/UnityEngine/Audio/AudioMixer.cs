// Stand-in for UnityEngine.Audio's AudioMixer and AudioMixerGroup: named groups and stored parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset holding named groups; parameters set on it are stored.</summary>
    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>A mixer with a "Master" group and one group per given name (host side).</summary>
        public AudioMixer(params string[] groupNames)
        {
            groups.Add(new AudioMixerGroup(this, "Master"));
            foreach (string groupName in groupNames)
            {
                groups.Add(new AudioMixerGroup(this, groupName));
            }
        }

        /// <summary>
        /// The groups whose path ("Master" or "Master/Name") contains subPath, ignoring case.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.FindAll(g => Path(g).IndexOf(subPath ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }

        private string Path(AudioMixerGroup group) => group.name == "Master" ? "Master" : "Master/" + group.name;

        /// <summary>Stores the value; returns true.</summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>The stored value; false when it was never set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    /// <summary>A group of a mixer.</summary>
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }
    }
}
