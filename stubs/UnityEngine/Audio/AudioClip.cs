// Stand-in for Unity's UnityEngine.AudioClip: a named clip with a length (samples / frequency) and no data.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int samples;
        int frequency;

        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }
}
