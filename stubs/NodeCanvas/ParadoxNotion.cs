// Stand-in for ParadoxNotion's editor attributes (ParadoxNotion.Design): markers only.
using System;

namespace ParadoxNotion.Design
{
    public class CategoryAttribute : Attribute
    {
        public readonly string category;

        public CategoryAttribute(string category)
        {
            this.category = category;
        }
    }

    public class DescriptionAttribute : Attribute
    {
        public readonly string description;

        public DescriptionAttribute(string description)
        {
            this.description = description;
        }
    }
}

namespace ParadoxNotion.Serialization
{
}
