// Stand-in for Unity's UI CanvasScaler: keeps its scale mode (the stand-in canvas is never scaled).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } }
    }
}
