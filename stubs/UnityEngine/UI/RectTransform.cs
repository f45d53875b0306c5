// Stand-in for Unity's RectTransform: anchors, pivot, sizeDelta and anchoredPosition laid over the parent's rect (the screen when the parent is not a RectTransform); localPosition holds the place, anchoredPosition is read from it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { ChangeLayout(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { ChangeLayout(() => m_AnchorMax = value); } }
        public Vector2 pivot { get { return m_Pivot; } set { ChangeLayout(() => m_Pivot = value); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { ChangeLayout(() => m_SizeDelta = value); } }

        // The pivot's place relative to the reference point that the anchors mark in the parent's rect.
        public Vector2 anchoredPosition
        {
            get
            {
                var reference = AnchorReference();
                var p = localPosition;
                return new Vector2(p.x - reference.x, p.y - reference.y);
            }
            set
            {
                var reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        // Upper right corner relative to the upper right anchor.
        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(m_SizeDelta.x * (1f - m_Pivot.x), m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                var offset = value - offsetMax;
                sizeDelta = m_SizeDelta + offset;
                anchoredPosition += new Vector2(offset.x * m_Pivot.x, offset.y * m_Pivot.y);
            }
        }

        // In local space: the pivot is the origin.
        public Rect rect
        {
            get
            {
                var parentRect = ParentRect();
                float width = (m_AnchorMax.x - m_AnchorMin.x) * parentRect.width + m_SizeDelta.x;
                float height = (m_AnchorMax.y - m_AnchorMin.y) * parentRect.height + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentRect = ParentRect();
            var delta = m_SizeDelta;
            if (axis == Axis.Horizontal) delta.x = size - parentRect.width * (m_AnchorMax.x - m_AnchorMin.x);
            else delta.y = size - parentRect.height * (m_AnchorMax.y - m_AnchorMin.y);
            sizeDelta = delta;
        }

        Rect ParentRect()
        {
            var parentRect = parent as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0f, 0f, Screen.width, Screen.height);
        }

        Vector2 AnchorReference()
        {
            var parentRect = ParentRect();
            float x = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float y = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(parentRect.x + x * parentRect.width, parentRect.y + y * parentRect.height);
        }

        // As Unity does: a change of anchors, pivot or size keeps the anchoredPosition of this rect and of
        // every rect below it, so their localPositions follow the new layout.
        void ChangeLayout(Action change)
        {
            var held = new List<KeyValuePair<RectTransform, Vector2>>();
            Collect(this, held);
            change();
            foreach (var pair in held) pair.Key.anchoredPosition = pair.Value;
        }

        static void Collect(RectTransform rt, List<KeyValuePair<RectTransform, Vector2>> held)
        {
            held.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.anchoredPosition));
            for (int i = 0; i < rt.childCount; i++)
            {
                var child = rt.GetChild(i) as RectTransform;
                if (child != null) Collect(child, held);
            }
        }
    }
}
