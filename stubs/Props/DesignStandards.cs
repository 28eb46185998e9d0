// Stand-in for the outside library namespace DesignStandards: a plain replacement written from its callers in src/.

using System;

namespace DesignStandards
{
    public partial class DesignStandard
    {
    }

    public partial class DesignStandardSettingsController
    {
    }

}
