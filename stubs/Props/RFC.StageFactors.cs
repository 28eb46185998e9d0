// Stand-in for the outside library namespace RFC.StageFactors: a plain replacement written from its callers in src/.

using System;

namespace RFC.StageFactors
{
    public partial class StageDictionary<T>
    {
    }

}
