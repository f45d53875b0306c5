// Stand-in for Unity's UI layout groups: markers that arrange nothing.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : MonoBehaviour { }

    public class VerticalLayoutGroup : LayoutGroup { }
}
