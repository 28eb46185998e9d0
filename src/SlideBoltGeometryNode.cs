/*
 * A bolt geometry node that computes its start and end locations. The first constructor generates
 * them from its parent bolt operation's locations, location-to-piece map and application
 * properties. The second receives precomputed lists and passes them to the base unchanged. For
 * geotextile bands the generated locations come from the application properties' primary and
 * secondary path endpoints as a single element; other bolts defer to the base generation.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Slide3
{
    public class SlideBoltGeometryNode : RFC.BoltForceDiagramGeometryNode
    {
        public SlideBoltGeometryNode(string uid, string name, RFC.PropertyApplicatorNode parent,  
                                    System.Tuple<Entity, RFC.EntityLevel, System.Collections.Generic.List<int>> appliedGeometry,
                                    bool initializeLater) : base(uid, name, parent, appliedGeometry, initializeLater)
        {
            // Locations are generated only when the parent is a SlideBoltOperationNode; otherwise
            // nothing is generated here.
            if (parent != null && parent is SlideBoltOperationNode)
            {
                SlideBoltOperationNode bon = (ParentOperation as SlideBoltOperationNode);

                generate_start_and_end_locations(bon.Locations, bon.LocationToPieceIndex, bon.AppProps);
            }
        }

        /// <summary>
        /// The start and end locations and the bolt-to-face map arrive already computed, so no
        /// generation happens.
        /// </summary>
        public SlideBoltGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, RFC.EntityLevel applied_on,
            System.Collections.Generic.List<int> idx, RFC.LabelModel label, RFC.CAD3DGraph graph, RFC.OperationNode parent,
            System.Collections.Generic.List<devDept.Geometry.Point3D> startLocations,
            System.Collections.Generic.List<devDept.Geometry.Point3D> endLocations,
            System.Collections.Generic.List<int> boltToFace,
            bool initializeLater) : base(uid, name, origEntity, cleanEntity, applied_on, idx, label, graph, parent, startLocations, endLocations, boltToFace, initializeLater)
        {
        }

        /// <summary>
        /// Returns null when BoltAppProps is not a SlideBoltApplicationProperties.
        /// </summary>
        public SlideBoltApplicationProperties SlideBoltAppProps
        {
            get
            {
                return BoltAppProps as SlideBoltApplicationProperties;
            }

            set
            {
                BoltAppProps = value;
            }
        }


        protected override void generate_start_and_end_locations(System.Collections.Generic.IReadOnlyList<devDept.Geometry.Point3D> locations, System.Collections.Generic.IReadOnlyDictionary<int, int> location_to_subEntityIdx, RFC.LineElementProperty prop)
        {
            // In the geotextile case the locations, mapping and prop arguments are ignored; the
            // geometry comes from BoltAppProps paths instead.
            if (IsGeotextile)
            {
                // The start list holds the primary path's start and end points, and the end list
                // holds the secondary path's start and end points.
                _start_locations = new System.Collections.Generic.List<Point3D>() { BoltAppProps.PrimaryPath.StartPoint, BoltAppProps.PrimaryPath.EndPoint };
                _end_locations = new System.Collections.Generic.List<Point3D>() { BoltAppProps.SecondaryPath.StartPoint, BoltAppProps.SecondaryPath.EndPoint };
                // A single entry maps element 0 to piece 0, so the band counts as one piece.
                _element_index_to_piece_index = new System.Collections.Generic.List<int>() { 0 };
            }
            else
            {
                base.generate_start_and_end_locations(locations, location_to_subEntityIdx, prop);
            }
        }

        public bool IsGeotextile
        {
            get
            {
                // True only when the view-independent node and its parent operation exist and that
                // operation's applied property is a SlideBoltData whose BoltType is GEOTEXT_BAND.
                if (ViewIndependentNode != null && ViewIndependentNode.ParentOperation != null &&
                    (ViewIndependentNode.ParentOperation as RFC.PropertyApplicatorNode).AppliedProperty is SlideBoltData &&
                    ((ViewIndependentNode.ParentOperation as RFC.PropertyApplicatorNode).AppliedProperty as SlideBoltData).BoltType == RFC.BoltType.GEOTEXT_BAND)
                    return true;
                return false; 
            }
        }
    }
}
