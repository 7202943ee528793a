using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// A button hint on the shop screen showing the keyboard or the gamepad glyph for the
    /// controller the shop user last used. A null controller means the keyboard.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ControllerGlyph : MonoBehaviour
    {
        public Sprite keyboardGlyph;
        public Sprite joystickGlyph;

        public void ControllerChanged(Controller controller)
        {
            bool joystick = controller != null && controller.type == ControllerType.Joystick;
            GetComponent<Image>().sprite = joystick ? joystickGlyph : keyboardGlyph;
        }
    }
}
