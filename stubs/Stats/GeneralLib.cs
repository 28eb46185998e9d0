// Stand-in for the outside library namespace GeneralLib: a plain replacement written from its callers in src/.

using System;

namespace GeneralLib
{
    public partial class ContourRange
    {
    }

    public partial class TypeDecorator
    {
    }

    public partial class NodeSearchEngineService
    {
    }

}
