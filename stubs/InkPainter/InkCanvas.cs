// Stand-in for Es.InkPainter.InkCanvas: takes the paint calls; draws nothing.
using System;
using UnityEngine;

namespace Es.InkPainter
{
    public class InkCanvas : MonoBehaviour
    {
        public bool Paint(Brush brush, RaycastHit hit, Func<object, bool> materialSelector = null)
        {
            return true;
        }

        public void ResetPaint()
        {
        }
    }
}
