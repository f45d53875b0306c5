// Stand-in for Unity's UnityEngine.Audio.AudioMixerSnapshot: TransitionTo makes it its mixer's current snapshot at once.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; private set; }

        internal AudioMixerSnapshot(string name, AudioMixer audioMixer)
        {
            this.name = name;
            this.audioMixer = audioMixer;
        }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.currentSnapshot = this;
        }
    }
}
