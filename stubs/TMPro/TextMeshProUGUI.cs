// Stand-in for TMPro.TextMeshProUGUI: a UI graphic that keeps its text, colour and font size; draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = string.Empty;
        public float fontSize = 36f;

        public float alpha
        {
            get { return color.a; }
            set { color = new Color(color.r, color.g, color.b, value); }
        }
    }
}
