// Stand-in for the framework's property definitions in namespace RFC.PropertyDefinitions: the block-model property marker.

using System;

namespace RFC.PropertyDefinitions
{
    /// <summary>Marks a property whose value may come from a block model parameter.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class BlockModelPropertyAttribute : Attribute
    {
    }
}
