// Stand-in for HighlightingSystem.Highlighter: keeps the hover and constant highlight state; draws nothing.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public Color constantColor = Color.white;
        public bool constantly { get; private set; }
        public Color hoverColor { get; private set; }
        public int hoverFrame { get; private set; } = -1;

        // A hover highlight lasts for the frame it is asked in.
        public void Hover(Color color)
        {
            hoverColor = color;
            hoverFrame = Time.frameCount;
        }

        public void ConstantOn(float fadeTime)
        {
            constantly = true;
        }

        public void ConstantOff(float fadeTime)
        {
            constantly = false;
        }
    }
}
