// Stand-in for Unity's UI Graphic and MaskableGraphic: color, material and rectTransform; each frame the canvas asks an enabled graphic for its vertices (OnFillVBO) and draws nothing with them.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [NonSerialized] RectTransform m_RectTransform;
        [NonSerialized] List<UIVertex> m_Vbo;
        static Material s_DefaultGraphicMaterial;

        // Shared by every graphic, as Unity's is by those without a material of their own.
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultGraphicMaterial == null)
                    s_DefaultGraphicMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_DefaultGraphicMaterial;
            }
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return defaultGraphicMaterial; } }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null) m_RectTransform = GetComponent<RectTransform>();
                return m_RectTransform;
            }
        }

        // Unity's default mesh: one quad over the rect.
        protected virtual void OnFillVBO(List<UIVertex> vbo)
        {
            var r = rectTransform.rect;
            var vert = UIVertex.simpleVert;
            vert.position = new Vector3(r.x, r.y); vert.uv0 = new Vector2(0f, 0f); vbo.Add(vert);
            vert.position = new Vector3(r.x, r.y + r.height); vert.uv0 = new Vector2(0f, 1f); vbo.Add(vert);
            vert.position = new Vector3(r.x + r.width, r.y + r.height); vert.uv0 = new Vector2(1f, 1f); vbo.Add(vert);
            vert.position = new Vector3(r.x + r.width, r.y); vert.uv0 = new Vector2(1f, 0f); vbo.Add(vert);
        }

        internal override void EngineUpdate()
        {
            if (!enabled || rectTransform == null) return;
            if (m_Vbo == null) m_Vbo = new List<UIVertex>();
            m_Vbo.Clear();
            OnFillVBO(m_Vbo);
        }
    }

    public abstract class MaskableGraphic : Graphic { }
}
