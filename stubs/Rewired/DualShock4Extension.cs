// Stand-in for Rewired.ControllerExtensions.DualShock4Extension: keeps the light bar colour.
using UnityEngine;

namespace Rewired.ControllerExtensions
{
    public class DualShock4Extension : Rewired.Controller.Extension
    {
        public Color lightColor;

        public void SetLightColor(Color color)
        {
            lightColor = color;
        }
    }
}
