/*
 * Derived geometry node for a user defined surface that an operation node produces. Its surface
 * data is held both in a public field and as a property applied per stage.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using RFC;

namespace Slide3
{
    public class UserDefinedSurfaceGeometryNode : DerivedGeometryNode
    {
        /// <summary>
        /// Set by the operation node right after construction; otherwise it stays null.
        /// </summary>
        public UserDefinedSurfaceData surface_params = null;
      
        public UserDefinedSurfaceGeometryNode(string uid, string name, Entity dummy, Entity surface, OperationNode parent, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, dummy, surface, parent, graph, false, true)
        {
            FileLabel = "UserDefinedSurfaceGeometryNode";
            Role = CAD3DGraph.SURFACE_ROLE;
        }
        
        public UserDefinedSurfaceGeometryNode(string uid, string name, Entity origEnt, Entity cleanEnt, LabelModel label, 
            OperationNode parent, CAD3DGraph graph, bool initializeLater) :
            base(uid, name, origEnt, cleanEnt, label, parent, graph, false, true)
        {
            FileLabel = "UserDefinedSurfaceGeometryNode";
            Role = CAD3DGraph.SURFACE_ROLE;
        }

        public UserDefinedSurfaceData current_property
        {
            get
            {
                // Reads the property applied at the project's first stage; the as-cast gives null
                // when it is of another type.
                return AppliedProperties[GeomGraph.StagedProject.Stages[0]] as UserDefinedSurfaceData;
            }
        }
    }
}
