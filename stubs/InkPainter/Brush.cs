// Stand-in for Es.InkPainter.Brush: the texture, size, colour and angle of one paint stamp.
using System;
using UnityEngine;

namespace Es.InkPainter
{
    [Serializable]
    public class Brush
    {
        [SerializeField] Texture brushTexture;
        [SerializeField] float scale;
        [SerializeField] float rotateAngle;
        [SerializeField] Color color;

        public Brush(Texture brushTex, float scale, Color color)
        {
            brushTexture = brushTex;
            this.scale = scale;
            this.color = color;
        }

        public Texture BrushTexture { get { return brushTexture; } set { brushTexture = value; } }
        public float Scale { get { return scale; } set { scale = value; } }
        public float RotateAngle { get { return rotateAngle; } set { rotateAngle = value; } }
        public Color Color { get { return color; } set { color = value; } }
    }
}
