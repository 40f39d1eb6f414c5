// Stand-in for the maker's ELTools inspector attributes: markers with no behaviour.
using System;

namespace ELTools
{
    public class ReadOnlyAttribute : Attribute { }

    public class InspectorTagAttribute : Attribute
    {
        public enum TagColor { Orange }

        public InspectorTagAttribute(TagColor color, string tag) { }
    }
}
