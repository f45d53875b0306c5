// Stand-in for Unity's UI ToggleGroup: turning one of its active toggles on turns the others off.
using System.Linq;

namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        Toggle[] Toggles()
        {
            return FindObjectsOfType<Toggle>().Where(t => t.group == this && t.isActiveAndEnabled).ToArray();
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in Toggles())
                if (other != toggle) other.isOn = false;
        }

        public bool AnyTogglesOn() { return Toggles().Any(t => t.isOn); }
    }
}
