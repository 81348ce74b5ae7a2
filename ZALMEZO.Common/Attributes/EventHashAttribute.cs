using System;

namespace ZALMEZO.Common.Attributes
{
    /// <summary>
    /// Marks the properties of an entity that make up its event hash.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EventHashAttribute : Attribute
    {
    }
}
