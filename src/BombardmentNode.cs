/*
 * Extends the surface safety-map node for a preliminary result. The same results object goes to
 * the base constructor and is also kept in a readonly field here, along with a method index. The
 * role is set only after the base constructor has run.
 */
using System;
using devDept.Eyeshot.Entities;

using RFC;

namespace Slide3
{
    /// <summary>
    /// Class used for the bombardment after the first finding the global min node.
    /// </summary>
    public class BombardmentNode : SurfaceSafetyMapNode
    {
        public readonly SafetyMapResults SafetyMapResults;
        public readonly int method_index;

        public BombardmentNode(
            String uid, String name, SafetyMapResults results, int method_indx, Entity origEnt, Entity cleanEnt, 
            RFC.CAD3DGraph graph, bool initializeLater) 
            : base(uid, name, results, origEnt, cleanEnt, graph, initializeLater)
        {
            Role = CAD3DGraph.PRELIMINARY_RESULT_ROLE;

            SafetyMapResults = results;
            method_index = method_indx;
            FileLabel = "BombardmentNode";
        }
    }
}
