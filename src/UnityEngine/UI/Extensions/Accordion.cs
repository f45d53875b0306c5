namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Accordion Group Script for Accordion Functionality.
    /// Attach to a gameobject and reference the element prefab and gameobject.
    /// </summary>
    [AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
    [RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup))]
    public class Accordion : MonoBehaviour
    {
        /// <summary>
        /// Transition modes for the elements
        /// </summary>
        public enum Transition
        {
            /// <summary>
            /// Instant applies changes immediately. Tween animates them over transitionDuration.
            /// </summary>
            Instant,
            Tween
        }

        /// <summary>
        /// The transition mode to use, set by enum
        /// </summary>
        [SerializeField]
        private Transition m_Transition;

        /// <summary>
        /// The duration of the transition if set to Tween
        /// </summary>
        [Range(0.01f, 5.0f)]
        [SerializeField]
        private float m_TransitionDuration = 0.3f;

        /// <summary>
        /// Transition mode to use, uses the Transition enum
        /// </summary>
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }

        /// <summary>
        /// The duration of the transition should that be set to Tween in seconds
        /// </summary>
        public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
    }
}
