// Stand-in for Unity's UI Text: keeps its string and font size; its preferred size is estimated from them (half the font size per character, one font size per line), as a ContentSizeFitter reads it.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in m_Text.Split('\n')) longest = Mathf.Max(longest, line.Length);
                return longest * m_FontSize * 0.5f;
            }
        }

        public float preferredHeight { get { return m_Text.Split('\n').Length * m_FontSize; } }
    }
}
