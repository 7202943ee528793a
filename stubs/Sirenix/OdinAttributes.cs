// Stand-in for Sirenix.OdinInspector's inspector attributes: markers only, nothing draws an inspector here.
using System;

namespace Sirenix.OdinInspector
{
    public class TitleAttribute : Attribute
    {
        /// <summary>
        /// The arguments are dropped here. Odin's attributes keep them in public fields that its
        /// inspector drawers read.
        /// </summary>
        public TitleAttribute(string title, string subtitle = null, bool horizontalLine = true) { }
    }

    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName, float order = 0) { }
    }

    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0) { }
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, object optionalValue) { }
    }

    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message, string visibleIfMemberName) { }
    }
}
