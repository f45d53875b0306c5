// Stand-in for Unity's UnityEngine.AnimationClip: a named clip with a length in seconds and no curves.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; private set; }

        internal AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }
}
