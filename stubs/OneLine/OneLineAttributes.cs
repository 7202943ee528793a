// Stand-in for OneLine's field attributes (Highlight, Separator): inspector markers only.
using System;

namespace OneLine
{
    public class HighlightAttribute : Attribute
    {
        public HighlightAttribute(float red, float green, float blue, float alpha) { }
    }

    public class SeparatorAttribute : Attribute
    {
    }
}
