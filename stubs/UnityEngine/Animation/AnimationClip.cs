// Stand-in for Unity's UnityEngine.AnimationClip: a named clip with a length in seconds, no curves, and its animation events.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; private set; }
        public bool isLooping { get; internal set; }

        // Animation events: at a time in seconds, the animator's object gets SendMessage(function).
        internal readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();

        internal AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }
}
