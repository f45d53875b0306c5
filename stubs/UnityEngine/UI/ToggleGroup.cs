// Stand-in for Unity's UI ToggleGroup: a marker that groups nothing (no toggle names a group).
namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour { }
}
