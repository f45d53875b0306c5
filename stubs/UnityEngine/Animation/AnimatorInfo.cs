// Stand-in for Unity's UnityEngine.AnimatorStateInfo and AnimatorClipInfo: what an Animator reports about its current state.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; private set; }
        public float length { get; private set; }

        internal AnimatorStateInfo(float normalizedTime, float length)
        {
            this.normalizedTime = normalizedTime;
            this.length = length;
        }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; private set; }

        internal AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }
    }
}
