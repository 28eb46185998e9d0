// Stand-in for the outside library namespace RFCCore: a plain replacement written from its callers in src/.

using System;

namespace RFCCore
{
    public partial class ExportToSlideCommon
    {
    }

}
