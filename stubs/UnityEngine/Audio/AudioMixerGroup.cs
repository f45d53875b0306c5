// Stand-in for Unity's UnityEngine.Audio.AudioMixerGroup: a named output of a mixer; the host makes them.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name)
        {
            this.name = name;
        }
    }
}
