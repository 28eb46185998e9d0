// Stand-in for the outside library namespace RFC (boundary-condition nodes: property applicators, loads, bolts, water loads): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>The stages over which a boundary condition is applied.</summary>
    public partial class BoundaryApplicationDuration
    {
        public BoundaryApplicationDuration()
        {
            InstallationStage = Stage.BEFORE_FIRST;
            RemovalStage = Stage.AFTER_LAST;
        }

        public Stage InstallationStage { get; set; }

        public Stage RemovalStage { get; set; }
    }

    /// <summary>How the geometry of a boundary application wizard was chosen.</summary>
    public enum BCGeometryApplicationMode
    {
        NewGeometry,
        ExistingGeometry,
        SlopeLimitSections,
        BOLT_PATTERN,
    }

    /// <summary>Choices made in the boundary-condition application wizard.</summary>
    public partial class BCApplicationWizardParameters
    {
        public BCApplicationWizardParameters()
        {
            geom_node_ids = new List<string>();
        }

        public BCGeometryApplicationMode mode { get; set; }

        /// <summary>UIDs of the geometry nodes the condition was applied to.</summary>
        public List<string> geom_node_ids { get; set; }

        /// <summary>Writes the mode and the node UIDs.</summary>
        public void Write(SerialHierarchicalObjectElement shObject)
        {
            shObject.Write((int)mode);
            shObject.Write(geom_node_ids.Count);
            foreach (string id in geom_node_ids)
            {
                shObject.Write(id);
            }
        }

        /// <summary>Reads what Write wrote.</summary>
        public void Read(SerialHierarchicalObjectElement shObject)
        {
            mode = (BCGeometryApplicationMode)shObject.ReadInt32();
            int n = shObject.ReadInt32();
            geom_node_ids = new List<string>(n);
            for (int i = 0; i < n; i++)
            {
                geom_node_ids.Add(shObject.ReadString());
            }
        }
    }

    /// <summary>
    /// An operation that applies a property to pieces (faces, edges, vertices) of its parent
    /// nodes; each applied piece becomes a child geometry node.
    /// </summary>
    public partial class PropertyApplicatorNode : OperationNode
    {
        public PropertyApplicatorNode(string uid, string name, IList<GeometryNode> parents, IList<EntityPiece> pieces, PropertyData appliedProperty, BoundaryApplicationDuration duration, CAD3DGraph graph)
            : this(uid, name, parents, pieces, null, appliedProperty, duration, graph)
        {
        }

        public PropertyApplicatorNode(string uid, string name, IList<GeometryNode> parents, IList<EntityPiece> pieces, List<Tuple<Entity, EntityLevel, List<int>>> appliedGeometry, PropertyData appliedProperty, BoundaryApplicationDuration duration, CAD3DGraph graph)
            : base(uid, name, graph)
        {
            SubEntityPieces = pieces != null ? new List<EntityPiece>(pieces) : new List<EntityPiece>();
            AppliedGeometry = appliedGeometry ?? buildAppliedGeometry(SubEntityPieces);
            AppliedProperty = appliedProperty;
            Duration = duration ?? new BoundaryApplicationDuration();
            if (parents != null)
            {
                foreach (GeometryNode p in parents)
                {
                    addParent(p);
                }
            }
        }

        private static List<Tuple<Entity, EntityLevel, List<int>>> buildAppliedGeometry(List<EntityPiece> pieces)
        {
            List<Tuple<Entity, EntityLevel, List<int>>> result = new List<Tuple<Entity, EntityLevel, List<int>>>();
            for (int i = 0; i < pieces.Count; i++)
            {
                result.Add(new Tuple<Entity, EntityLevel, List<int>>(pieces[i].Entity, pieces[i].EntityLevel, new List<int> { i }));
            }
            return result;
        }

        /// <summary>The pieces the property is applied to.</summary>
        public List<EntityPiece> SubEntityPieces { get; protected set; }

        /// <summary>The geometry of each child: entity, level and the indices of its pieces.</summary>
        public List<Tuple<Entity, EntityLevel, List<int>>> AppliedGeometry { get; protected set; }

        public PropertyData AppliedProperty { get; set; }

        public BoundaryApplicationDuration Duration { get; set; }

        /// <summary>Creates one child per applied geometry.</summary>
        public override bool perform()
        {
            clearChildren();
            foreach (Tuple<Entity, EntityLevel, List<int>> g in AppliedGeometry)
            {
                GeometryNode child = createChild(Guid.NewGuid().ToString(), g);
                if (child != null)
                {
                    addChild(child);
                }
            }
            return true;
        }

        /// <summary>The child node for one applied geometry.</summary>
        protected virtual GeometryNode createChild(string uid, Tuple<Entity, EntityLevel, List<int>> appliedGeometry)
        {
            BoundaryApplicationGeometryNode n = new BoundaryApplicationGeometryNode(uid, Name, this, appliedGeometry, false);
            return n;
        }
    }

    /// <summary>Geometry of a boundary condition applied to pieces of a node.</summary>
    public partial class BoundaryApplicationGeometryNode : DerivedGeometryNode
    {
        public BoundaryApplicationGeometryNode(string uid, string name, PropertyApplicatorNode parent, Tuple<Entity, EntityLevel, List<int>> appliedGeometry, bool initializeLater)
            : base(uid, name, appliedGeometry?.Item1, appliedGeometry?.Item1, null, parent, parent?.GeomGraph, false, initializeLater)
        {
            AppliedOn = appliedGeometry != null ? appliedGeometry.Item2 : EntityLevel.Entity;
            SubEntityPieceIdx = appliedGeometry?.Item3 ?? new List<int>();
            if (parent != null)
            {
                Role = parent.Role;
                ApplyPropertyForStages(parent.AppliedProperty, parent.Duration.InstallationStage, parent.Duration.RemovalStage);
            }
        }

        public BoundaryApplicationGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, EntityLevel appliedOn, List<int> subEntityPieceIdx, LabelModel label, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, null, graph, requiresSubEntities, initializeLater)
        {
            AppliedOn = appliedOn;
            SubEntityPieceIdx = subEntityPieceIdx ?? new List<int>();
        }

        /// <summary>Level of the pieces the condition is applied on.</summary>
        public EntityLevel AppliedOn { get; protected set; }

        /// <summary>Indices into the parent applicator's SubEntityPieces.</summary>
        public List<int> SubEntityPieceIdx { get; protected set; }

        /// <summary>The node as held by the graph, whatever view shows it.</summary>
        public GeometryNode ViewIndependentNode
        {
            get { return this; }
        }
    }

    /// <summary>Operation that applies a load to pieces of its parents.</summary>
    public partial class LoadOperationNode : PropertyApplicatorNode
    {
        public LoadOperationNode(string uid, string name, IList<GeometryNode> parents, IList<EntityPiece> pieces, PropertyData appliedProperty, BoundaryApplicationDuration duration, CAD3DGraph graph, GeometryNode imprint_operand_ = null, List<GeometryNode> imprint_nodes_ = null, BCApplicationWizardParameters params_ = null)
            : base(uid, name, parents, pieces, appliedProperty, duration, graph)
        {
            imprint_operand = imprint_operand_;
            imprint_nodes = imprint_nodes_;
            bc_application_parameters = params_;
            Role = CAD3DGraph.LOAD_ROLE;
        }

        public GeometryNode imprint_operand { get; set; }

        public List<GeometryNode> imprint_nodes { get; set; }

        public BCApplicationWizardParameters bc_application_parameters { get; set; }

        protected override GeometryNode createChild(string uid, Tuple<Entity, EntityLevel, List<int>> appliedGeometry)
        {
            return new LoadGeometryNode(uid, Name, this, appliedGeometry, false);
        }
    }

    /// <summary>A load applied to pieces of a node.</summary>
    public partial class LoadGeometryNode : BoundaryApplicationGeometryNode
    {
        public LoadGeometryNode(string uid, string name, PropertyApplicatorNode parent, Tuple<Entity, EntityLevel, List<int>> appliedGeometry, bool initializeLater)
            : base(uid, name, parent, appliedGeometry, initializeLater)
        {
            Role = CAD3DGraph.LOAD_ROLE;
        }

        public LoadGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, EntityLevel appliedOn, List<int> subEntityPieceIdx, LabelModel label, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, appliedOn, subEntityPieceIdx, label, graph, false, initializeLater)
        {
            Role = CAD3DGraph.LOAD_ROLE;
        }

        /// <summary>
        /// Runs a named notification on the node ("Remove" drops the cached load glyphs); the
        /// stand-in keeps no glyphs.
        /// </summary>
        public void Call(string what, LoadConditions conditions)
        {
            RaisePropertyChanged(what);
        }

        /// <summary>The load point highest along the up direction (the origin when there are none).</summary>
        public static Point3D getMaximumElevationPtOnLoadPoints(Vector3D up, IEnumerable<LoadPoint> points)
        {
            Point3D best = null;
            double bestElevation = double.MinValue;
            if (points != null)
            {
                foreach (LoadPoint lp in points)
                {
                    Point3D p = lp.Point;
                    double e = p.X * up.X + p.Y * up.Y + p.Z * up.Z;
                    if (best == null || e > bestElevation)
                    {
                        best = p;
                        bestElevation = e;
                    }
                }
            }
            return best ?? new Point3D(0, 0, 0);
        }

        /// <summary>
        /// Magnitude of an elevation load at pt: the top magnitude plus the change per unit length
        /// times the depth of pt below the top point (measured along up).
        /// </summary>
        public static double getElevationMagnitude(double topMagnitude, double deltaPerUnitLength, Vector3D up, Point3D top, Point3D pt)
        {
            double depth = (top.X - pt.X) * up.X + (top.Y - pt.Y) * up.Y + (top.Z - pt.Z) * up.Z;
            return topMagnitude + deltaPerUnitLength * depth;
        }

        /// <summary>
        /// Direction of the load on a surface with the given outward normal: against the normal
        /// (pointing into the surface) when inward is set.
        /// </summary>
        public static Vector3D getLoadDirection(LoadConditions conditions, Vector3D normal, bool inward)
        {
            if (normal == null)
            {
                return new Vector3D(0, 0, 0);
            }
            double len = Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
            double s = (inward ? -1.0 : 1.0) / (len > 0 ? len : 1.0);
            return new Vector3D(normal.X * s, normal.Y * s, normal.Z * s);
        }

        public static Vector3D getLoadDirection(LoadConditions conditions, EntityPiece piece, bool inward)
        {
            return getLoadDirection(conditions, piece?.GetNormal(), inward);
        }
    }

    /// <summary>Operation that applies a water pressure load to pieces of its parents.</summary>
    public partial class WP_LoadOperationNode : PropertyApplicatorNode
    {
        public WP_LoadOperationNode(string uid, string name, IList<GeometryNode> parents, IList<EntityPiece> pieces, PropertyData appliedProperty, BoundaryApplicationDuration duration, CAD3DGraph graph)
            : base(uid, name, parents, pieces, appliedProperty, duration, graph)
        {
            Role = CAD3DGraph.Roles.Get("WATER_LOAD_ROLE");
        }

        protected override GeometryNode createChild(string uid, Tuple<Entity, EntityLevel, List<int>> appliedGeometry)
        {
            return new WP_LoadNode(uid, Name, this, appliedGeometry, false);
        }
    }

    /// <summary>A water pressure load on pieces of a node.</summary>
    public partial class WP_LoadNode : BoundaryApplicationGeometryNode
    {
        public WP_LoadNode(string uid, string name, PropertyApplicatorNode parent, Tuple<Entity, EntityLevel, List<int>> appliedGeometry, bool initializeLater)
            : base(uid, name, parent, appliedGeometry, initializeLater)
        {
            Role = CAD3DGraph.Roles.Get("WATER_LOAD_ROLE");
        }

        public WP_LoadNode(string uid, string name, Entity origEntity, Entity cleanEntity, EntityLevel appliedOn, List<int> subEntityPieceIdx, LabelModel label, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, appliedOn, subEntityPieceIdx, label, graph, false, initializeLater)
        {
            Role = CAD3DGraph.Roles.Get("WATER_LOAD_ROLE");
        }
    }

    /// <summary>Operation that places bolts at locations on pieces of its parents.</summary>
    public partial class BoltOperationNode : PropertyApplicatorNode
    {
        public BoltOperationNode(string uid, string name, IList<GeometryNode> parents, IList<EntityPiece> pieces, List<Point3D> locations, Dictionary<int, int> location_to_subEntityIdx, PropertyData appliedProperty, BoltApplicationProperties boltAppProps, BoundaryApplicationDuration duration, CAD3DGraph graph, GeometryNode imprint_operand_ = null, List<GeometryNode> imprint_nodes_ = null, BCApplicationWizardParameters params_ = null)
            : base(uid, name, parents, pieces, appliedProperty, duration, graph)
        {
            Locations = locations ?? new List<Point3D>();
            LocationToPieceIndex = location_to_subEntityIdx ?? new Dictionary<int, int>();
            BoltAppProps = boltAppProps;
            imprint_operand = imprint_operand_;
            imprint_nodes = imprint_nodes_;
            bc_application_parameters = params_;
            Role = CAD3DGraph.BOUNDARY_ROLE;
            FileLabel = "BoltOperationNode";
        }

        /// <summary>Bolt locations.</summary>
        public List<Point3D> Locations { get; protected set; }

        /// <summary>For each location index, the index of the piece it lies on.</summary>
        public Dictionary<int, int> LocationToPieceIndex { get; protected set; }

        public BoltApplicationProperties BoltAppProps { get; set; }

        /// <summary>The bolt property as a line element property.</summary>
        public LineElementProperty AppProps
        {
            get { return AppliedProperty as LineElementProperty; }
        }

        public GeometryNode imprint_operand { get; set; }

        public List<GeometryNode> imprint_nodes { get; set; }

        public BCApplicationWizardParameters bc_application_parameters { get; set; }
    }

    /// <summary>Geometry of bolts applied to a node.</summary>
    public partial class BoltGeometryNode : BoundaryApplicationGeometryNode
    {
        protected List<Point3D> _start_locations = new List<Point3D>();
        protected List<Point3D> _end_locations = new List<Point3D>();
        protected List<int> _element_index_to_piece_index = new List<int>();

        public BoltGeometryNode(string uid, string name, PropertyApplicatorNode parent, Tuple<Entity, EntityLevel, List<int>> appliedGeometry, bool initializeLater)
            : base(uid, name, parent, appliedGeometry, initializeLater)
        {
            BoltOperationNode op = parent as BoltOperationNode;
            if (op != null)
            {
                BoltAppProps = op.BoltAppProps;
            }
            Role = CAD3DGraph.BOLT_ROLE;
            FileLabel = "BoltGeometryNode";
        }

        public BoltGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, EntityLevel appliedOn, List<int> idx, LabelModel label, CAD3DGraph graph, OperationNode parent, List<Point3D> startLocations, List<Point3D> endLocations, List<int> boltToFace, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, appliedOn, idx, label, graph, false, initializeLater)
        {
            if (parent != null)
            {
                addParent(parent);
            }
            _start_locations = startLocations ?? new List<Point3D>();
            _end_locations = endLocations ?? new List<Point3D>();
            _element_index_to_piece_index = boltToFace ?? new List<int>();
            Role = CAD3DGraph.BOLT_ROLE;
            FileLabel = "BoltGeometryNode";
        }

        public BoltApplicationProperties BoltAppProps { get; set; }

        /// <summary>A bolt linked to its operation after construction (a read one) takes the operation's application properties.</summary>
        public override void addParent(CAD3DNode p)
        {
            base.addParent(p);
            if (BoltAppProps == null && p is BoltOperationNode op)
            {
                BoltAppProps = op.BoltAppProps;
            }
        }

        public List<Point3D> StartLocations
        {
            get { return _start_locations; }
        }

        public List<Point3D> EndLocations
        {
            get { return _end_locations; }
        }

        /// <summary>For each bolt, the index of the piece it lies on.</summary>
        public List<int> BoltIndexToPieceIndex
        {
            get { return _element_index_to_piece_index; }
        }

        public Point3D GetEndLocation(int i)
        {
            return _end_locations[i];
        }

        /// <summary>
        /// One bolt per location that lies on this node's pieces. The stand-in knows no bolt
        /// length, so each bolt ends where it starts.
        /// </summary>
        protected virtual void generate_start_and_end_locations(IReadOnlyList<Point3D> locations, IReadOnlyDictionary<int, int> location_to_subEntityIdx, LineElementProperty prop)
        {
            _start_locations = new List<Point3D>();
            _end_locations = new List<Point3D>();
            _element_index_to_piece_index = new List<int>();
            if (locations == null)
            {
                return;
            }
            for (int i = 0; i < locations.Count; i++)
            {
                int piece = 0;
                if (location_to_subEntityIdx != null && location_to_subEntityIdx.TryGetValue(i, out piece) && SubEntityPieceIdx.Count > 0 && !SubEntityPieceIdx.Contains(piece))
                {
                    continue;
                }
                _start_locations.Add(locations[i]);
                _end_locations.Add(locations[i]);
                _element_index_to_piece_index.Add(piece);
            }
        }
    }

    /// <summary>Bolt geometry that also shows force diagrams from results.</summary>
    public partial class BoltForceDiagramGeometryNode : BoltGeometryNode
    {
        private readonly List<Tuple<Point3D, BoltForceDiagram>> _diagrams = new List<Tuple<Point3D, BoltForceDiagram>>();

        public BoltForceDiagramGeometryNode(string uid, string name, PropertyApplicatorNode parent, Tuple<Entity, EntityLevel, List<int>> appliedGeometry, bool initializeLater)
            : base(uid, name, parent, appliedGeometry, initializeLater)
        {
        }

        public BoltForceDiagramGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, EntityLevel appliedOn, List<int> idx, LabelModel label, CAD3DGraph graph, OperationNode parent, List<Point3D> startLocations, List<Point3D> endLocations, List<int> boltToFace, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, appliedOn, idx, label, graph, parent, startLocations, endLocations, boltToFace, initializeLater)
        {
        }

        /// <summary>Force diagrams attached to bolt start locations.</summary>
        public IReadOnlyList<Tuple<Point3D, BoltForceDiagram>> BoltForceDiagrams
        {
            get { return _diagrams; }
        }

        public void ClearBoltForceDiagrams()
        {
            _diagrams.Clear();
        }

        public void AddNewBoltForceDiagram(Point3D startLocation, BoltForceDiagram diagram)
        {
            _diagrams.Add(new Tuple<Point3D, BoltForceDiagram>(startLocation, diagram));
        }

        /// <summary>Tells the view the diagrams changed; the stand-in draws nothing.</summary>
        public void UpdateBoltForceDiagramView()
        {
            RaisePropertyChanged("BoltForceDiagrams");
        }
    }

    /// <summary>Pore-pressure point set shown as a node.</summary>
    public partial class PWPPointSetNode : GeometryNode
    {
        public PWPPointSetNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, false)
        {
            Role = CAD3DGraph.PWP_POINT_SET;
        }

        /// <summary>Scratch flag used while matching nodes to new point sets.</summary>
        public bool aux_reuse { get; set; }
    }
}
