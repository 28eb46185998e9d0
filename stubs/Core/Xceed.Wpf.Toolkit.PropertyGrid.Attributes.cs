// Stand-in for the property-grid toolkit's attribute namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes.

using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>Marks a property whose value is shown expandable in a property grid.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ExpandableObjectAttribute : Attribute
    {
    }
}
