/*
 * Represents a user defined surface in the geometry graph, with its surface data held as
 * stage-applied properties. When the graph's global offset changes, the node passes the old and
 * new offsets to that data, if it is user defined surface data, before the base class reacts.
 */
using System.Linq;
using devDept.Eyeshot.Entities;
using RFC;

namespace Slide3
{
    public class SurfaceNode : GeometryNode, IValidChildNodeOfModelLeaf, ITaggable
    {
        // -- constructors and destructors -- 
        public SurfaceNode(string uid, string name, Entity original_entity, CAD3DGraph graph)
            : base(uid, name, original_entity, original_entity, graph, false, false)
        {
            Role = CAD3DGraph.SURFACE_ROLE;
            FileLabel = "UserDefSurfaceNode";
        }

        /// <summary>
        /// Builds the node on a 10 by 10 by 10 box mesh with no second entity, then applies props
        /// to every stage.
        /// </summary>
        public SurfaceNode(string uid, string name, PropertyData props, CAD3DGraph graph, bool initializeLater)
            : base (uid, name, Mesh.CreateBox(10, 10, 10), null, graph, false, initializeLater)
        {
            Role = CAD3DGraph.SURFACE_ROLE;
            FileLabel = "UserDefSurfaceNode";
            ApplyPropertyForAllStages(props);
        }


        // -- class commands -- 
        /// <summary>
        /// Get the surface property (properties are always at the first stage under the surface node).
        /// </summary>
        public PropertyData surface_props
        {
            get
            {
                // Takes the value of the first ordered stage; First throws if no property has been
                // applied.
                return AppliedProperties.OrderedStageValues().First().Value;
            }
        }
        /// <summary>
        /// The getter always returns true; any assignment, whatever its value, raises a change
        /// notification named "DummyProperty".
        /// </summary>
        public bool dummyPropertyChangeRaiser
        {
            get { return true; }
            set
            {
                RaisePropertyChanged("DummyProperty");
            }
        }

        public override void OnGraphGlobalOffsetChanged (object sender, PropertyChangedExtendedEventArgs args)
        {
            if (args.PropertyName == CAD3DGraph.GLOBAL_OFFSET)
            {
                UserDefinedSurfaceData data = surface_props as UserDefinedSurfaceData;
                if (data != null)
                {
                    // The old offset comes from the event arguments and the new one from the
                    // graph; data of any other type is skipped.
                    var oldOffset = (devDept.Geometry.Vector3D)args.OldValue;
                    var newOffset = GeomGraph.GlobalOffset;
                    data.OnGraphGlobalOffsetChanged(oldOffset, newOffset);
                }
            }
            // The base handler runs for every property change, including global offset changes.
            base.OnGraphGlobalOffsetChanged (sender, args);
        }
        // accessors

        public override bool getShouldUseViewForExport()
        {
            return true;
        }
    }
}
