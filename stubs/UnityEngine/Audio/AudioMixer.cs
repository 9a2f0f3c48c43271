// Stand-in for UnityEngine.Audio's AudioMixer and AudioMixerGroup: a mixer asset with named groups.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset holding named groups.</summary>
    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        /// <summary>A mixer with a "Master" group and one group per given name (host side).</summary>
        public AudioMixer(params string[] groupNames)
        {
            groups.Add(new AudioMixerGroup("Master"));
            foreach (string groupName in groupNames)
            {
                groups.Add(new AudioMixerGroup(groupName));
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
    }

    /// <summary>A group of a mixer.</summary>
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name)
        {
            this.name = name;
        }
    }
}
