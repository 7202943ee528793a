// Stand-in for Rewired.Controller, ControllerType and Joystick: each pad player owns one plain joystick.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public class Controller
    {
        public readonly ControllerType type;

        internal Controller(ControllerType type)
        {
            this.type = type;
        }

        public abstract class Extension
        {
        }
    }

    public class Joystick : Controller
    {
        internal Joystick() : base(ControllerType.Joystick)
        {
        }

        // The stand-in pads are generic joysticks with no vendor extension.
        public T GetExtension<T>() where T : Controller.Extension
        {
            return null;
        }
    }
}
