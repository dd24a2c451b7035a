// Stand-in for PropertyTools' ItemsSourcePropertyAttribute (not served by NuGet here): it names
// the property that lists the choices of a setting in the host's property grid.
using System;

namespace PropertyTools.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ItemsSourcePropertyAttribute : Attribute
    {
        public ItemsSourcePropertyAttribute(string propertyName)
        {
        }
    }
}
