// Stand-in for HighlightingSystem.Highlighter: takes the hover and constant highlight calls; draws nothing.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public Color constantColor = Color.white;

        public void Hover(Color color)
        {
        }

        public void ConstantOn(float fadeTime)
        {
        }

        public void ConstantOff(float fadeTime)
        {
        }
    }
}
