// Stand-in for Unity's UnityEngine.Audio.AudioMixer: keeps exposed float values by name and its snapshots;
// the host makes one with its snapshot names (the first is current). currentSnapshot is not Unity API.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixer(string name, params string[] snapshotNames)
        {
            this.name = name;
            foreach (string snapshotName in snapshotNames)
                snapshots.Add(new AudioMixerSnapshot(snapshotName, this));
            if (snapshots.Count > 0)
                currentSnapshot = snapshots[0];
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return snapshots.Find(s => s.name == name);
        }

        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        // False (and 0) for a name never set.
        public bool GetFloat(string name, out float value)
        {
            return floats.TryGetValue(name, out value);
        }
    }
}
