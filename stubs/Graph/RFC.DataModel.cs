// Stand-in for the outside library namespace RFC.DataModel: a plain replacement written from its callers in src/.

using System;

namespace RFC.DataModel
{
    public partial interface IAmRequiredImmediately
    {
    }

}
