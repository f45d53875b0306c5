// Stand-in for Unity's Projector: keeps its settings; projects nothing.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        public float orthographicSize = 10f;
    }
}
