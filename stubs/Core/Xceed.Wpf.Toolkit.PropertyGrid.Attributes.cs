// Stand-in for the outside library namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes: a plain replacement written from its callers in src/.

using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ExpandableObjectAttribute : Attribute
    {
    }

}
