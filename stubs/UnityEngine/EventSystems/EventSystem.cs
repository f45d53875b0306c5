// Stand-in for Unity's EventSystem: the first enabled one is current; it keeps the selected object and answers whether the pointer is over UI as the host set it (Host.PointerOverUI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [System.NonSerialized] GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        public void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }

        public bool IsPointerOverGameObject() { return Host.PointerOverUI; }
        public bool IsPointerOverGameObject(int pointerId) { return Host.PointerOverUI; }

        void OnEnable() { s_EventSystems.Add(this); }
        void OnDisable() { s_EventSystems.Remove(this); }
    }
}
