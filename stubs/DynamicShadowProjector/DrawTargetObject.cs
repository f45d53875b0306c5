// Stand-in for Dynamic Shadow Projector's DrawTargetObject (a shadow renderer, not rebuilt): keeps updateRenderersRealtime and hands a size step to the project's ProjectorAdjust on the same object.
namespace DynamicShadowProjector
{
    public class DrawTargetObject : UnityEngine.MonoBehaviour
    {
        public bool updateRenderersRealtime;

        [System.NonSerialized] bool sending;

        // SendMessage reaches this method too; the flag lets only the other receivers (ProjectorAdjust) act.
        public void UpdateSize(float multiplier)
        {
            if (sending) return;
            sending = true;
            try { SendMessage("UpdateSize", multiplier); }
            finally { sending = false; }
        }
    }
}
