// Stand-in for the outside mesher utilities in namespace CM2Util: meshing and mesh booleans are not computed.

using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace CM2Util
{
    /// <summary>Boolean operations on closed meshes.</summary>
    public static partial class Boolean
    {
        /// <summary>Mesh difference a - b. Not computed by this stand-in: returns null, which callers treat as a failed operation.</summary>
        public static List<Mesh> Difference(Mesh a, Mesh b)
        {
            return null;
        }
    }
}
