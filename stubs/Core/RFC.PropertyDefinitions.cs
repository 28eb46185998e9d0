// Stand-in for the outside library namespace RFC.PropertyDefinitions: a plain replacement written from its callers in src/.

using System;

namespace RFC.PropertyDefinitions
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class BlockModelPropertyAttribute : Attribute
    {
    }

}
