// Stand-in for the framework's system helpers in namespace RFC.Functions.

using System;

namespace RFC.Functions
{
    public partial class SystemFunctions
    {
    }

}
