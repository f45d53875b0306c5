// Stand-in for Unity's Canvas (screen space): a root canvas spans the screen, so its children's world positions are screen pixels; it draws nothing.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        Canvas() { }

        void Awake() { FitScreen(); }

        internal override void EngineUpdate() { FitScreen(); }

        // What Unity drives on a root canvas's RectTransform: anchors at the lower left, the screen's size,
        // and the lower left corner at the world origin.
        void FitScreen()
        {
            var rt = transform as RectTransform;
            if (rt == null || rt.parent is RectTransform) return;
            var size = new Vector2(Screen.width, Screen.height);
            if (rt.anchorMin != Vector2.zero) rt.anchorMin = Vector2.zero;
            if (rt.anchorMax != Vector2.zero) rt.anchorMax = Vector2.zero;
            if (rt.sizeDelta != size) rt.sizeDelta = size;
            var place = new Vector2(size.x * rt.pivot.x, size.y * rt.pivot.y);
            if (rt.anchoredPosition != place) rt.anchoredPosition = place;
        }
    }
}
