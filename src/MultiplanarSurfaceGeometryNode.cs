/*
 * Defines the derived geometry node that an operation node creates as its multiplanar surface
 * result. Both constructors forward fixed false and true flags to the base and tag the node with
 * the multiplanar role, which lets other code pick these nodes out of the graph. The node also
 * exposes the surface settings applied to the project's first stage.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;

namespace Slide3
{
    public class MultiplanarSurfaceGeometryNode : DerivedGeometryNode
    {
        public MultiplanarSurfaceGeometryNode(string uid, string name, Entity dummy, Entity surface, OperationNode parent,
            CAD3DGraph graph, bool initializeLater)
            : base(uid, name, dummy, surface, parent, graph, false, true)
        {
            FileLabel = "MultiplanarSurfaceGeometryNode";
            Role = CAD3DGraph.MULTIPLANAR_ROLE;
        }

        public MultiplanarSurfaceGeometryNode(string uid, string name, Entity origEnt, Entity cleanEnt, LabelModel label, OperationNode parent, CAD3DGraph graph, bool initializeLater)
    : base(uid, name, origEnt, cleanEnt, label, parent, graph, false, true)
        {
            FileLabel = "MultiplanarSurfaceGeometryNode";
            Role = CAD3DGraph.MULTIPLANAR_ROLE;
        }

        /// <summary>
        /// Reads the property applied at the project's first stage. It is null when that property
        /// is not MultiplanarSurfaceData, because the cast uses as.
        /// </summary>
        public MultiplanarSurfaceData current_property
        {
            get
            {
                return AppliedProperties[GeomGraph.StagedProject.Stages[0]] as MultiplanarSurfaceData;
            }
        }
    }
}
