// Stand-in for Es.InkPainter.InkCanvas: records the paint stamps it is given; draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Es.InkPainter
{
    public class InkCanvas : MonoBehaviour
    {
        public struct Stamp
        {
            public Brush brush;
            public RaycastHit hit;
        }

        public readonly List<Stamp> stamps = new List<Stamp>();

        public bool Paint(Brush brush, RaycastHit hit, Func<object, bool> materialSelector = null)
        {
            stamps.Add(new Stamp { brush = brush, hit = hit });
            return true;
        }

        public void ResetPaint()
        {
            stamps.Clear();
        }
    }
}
