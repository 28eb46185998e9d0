/*
 * A geometry node in the grid-search role that carries grid-search property data. Both
 * constructors set the file label and role, then apply the given data to every stage. They differ
 * only in that the first passes one dummy entity as both the original and the clean entity and
 * gives no label. A second property lets callers trigger a change notification by assigning to it.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;


namespace Slide3
{
    public class GridSearchGeometryNode : RFC.GeometryNode
    {
        /// <summary>
        /// The same dummy entity serves as both the original and the clean geometry, and no label
        /// is passed.
        /// </summary>
        public GridSearchGeometryNode(string uid, string name, Entity dummy, RFC.PropertyData gridSearchData,
            RFC.CAD3DGraph graph, bool initializeLater) : base(uid, name, dummy, dummy, 
                                         graph,  false, true)
        {
            FileLabel = "GridSearchGeometryNode";
            Role = RFC.CAD3DGraph.GRID_SEARCH_ROLE;

            // The data is applied to all stages, so GridSearchPropertyData, which reads stage 0,
            // sees it.
            ApplyPropertyForAllStages(gridSearchData);
        }

        public GridSearchGeometryNode(string uid, string name, Entity origEnt, Entity cleanEnt, RFC.PropertyData gridSearchData, RFC.LabelModel label,
            RFC.CAD3DGraph graph, bool initializeLater) : base(uid, name, origEnt, cleanEnt, label,
                                         graph,  false, true)
        {
            FileLabel = "GridSearchGeometryNode";
            Role = RFC.CAD3DGraph.GRID_SEARCH_ROLE;

            ApplyPropertyForAllStages(gridSearchData);
        }

        /// <summary>
        /// Null when the stage-0 property is not a GridSearchData.
        /// </summary>
        public GridSearchData GridSearchPropertyData
        {
            get
            {
                return AppliedProperties[GeomGraph.StagedProject.Stages[0]] as GridSearchData;
            }
        }

        /// <summary>
        /// The getter always returns true, and the setter ignores the assigned value, only raising
        /// a change notification named "DummyProperty".
        /// </summary>
        public bool dummyPropertyChangeRaiser
        { 
            get
            {
                return true;
            }
            set { RaisePropertyChanged("DummyProperty"); }

        }
    }
}
