// Stand-in for Unity's UI ContentSizeFitter: once a frame, sizes its RectTransform to the Text on the same object (its preferred or minimum size) along the axes it fits.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }

        internal override void EngineUpdate()
        {
            var rt = transform as RectTransform;
            var text = GetComponent<Text>();
            if (!enabled || rt == null || text == null) return;
            Fit(rt, RectTransform.Axis.Horizontal, m_HorizontalFit, rt.rect.width, text.preferredWidth);
            Fit(rt, RectTransform.Axis.Vertical, m_VerticalFit, rt.rect.height, text.preferredHeight);
        }

        static void Fit(RectTransform rt, RectTransform.Axis axis, FitMode mode, float current, float preferred)
        {
            if (mode == FitMode.Unconstrained) return;
            float size = mode == FitMode.PreferredSize ? preferred : 0f;
            if (current != size) rt.SetSizeWithCurrentAnchors(axis, size);
        }
    }
}
