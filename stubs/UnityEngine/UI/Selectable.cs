// Stand-in for UnityEngine.UI.Selectable, Navigation and ColorBlock: selection state only, no visuals.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Select records this object on EventSystem.current, if one exists; the other members are
    /// plain fields.
    /// </summary>
    [Serializable]
    public struct ColorBlock
    {
        public Color highlightedColor;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                // Unity's default block also sets the other state colours, the multiplier and the
                // fade duration; this stub has only highlightedColor.
                return new ColorBlock
                {
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f)
                };
            }
        }
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        public virtual bool IsInteractable() { return interactable; }

        /// <summary>Makes this the event system's selected object.</summary>
        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system != null)
                system.SetSelectedGameObject(gameObject);
        }

        /// <summary>Unity shows the selected look here; nothing is drawn in this stand-in.</summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }
    }
}
