// Stand-in for UnityEngine.EventSystems.EventSystem: remembers the selected UI object; no input is routed through it.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        [System.NonSerialized] GameObject m_CurrentSelected;

        /// <summary>The live, enabled event system (the one set last if it is still live), or null.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_Current != null && s_Current.isActiveAndEnabled)
                    return s_Current;
                s_Current = null;
                foreach (EventSystem e in Object.FindObjectsOfType<EventSystem>())
                {
                    if (e != null && e.isActiveAndEnabled)
                    {
                        s_Current = e;
                        break;
                    }
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        /// <summary>Only records the selection; no select/deselect events are sent.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }
    }
}
