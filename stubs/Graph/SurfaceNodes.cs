// Stand-in for the outside library namespace RFC (water, anisotropic, slope-limit, result and external-piece nodes): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>Helpers shared by the nodes that read their property from the first stage.</summary>
    internal static class FirstStage
    {
        public static PropertyData Property(GeometryNode node)
        {
            IStagedProject proj = node.GeomGraph?.StagedProject;
            if (proj == null || proj.Stages.Count == 0)
            {
                return node.AppliedProperties.OrderedValues().FirstOrDefault();
            }
            return node.AppliedProperties[proj.Stages[0]];
        }
    }

    #region Water

    /// <summary>Operation that turns a surface into a water surface.</summary>
    public partial class WaterSurfaceOperationNode : OperationNode
    {
        public WaterSurfaceOperationNode(string uid, string name, GeometryNode surface, PropertyData property, CAD3DGraph graph, bool isParentDeletable)
            : this(uid, name, property, graph, isParentDeletable)
        {
            addParent(surface);
        }

        public WaterSurfaceOperationNode(string uid, string name, PropertyData property, CAD3DGraph graph, bool isParentDeletable)
            : base(uid, name, graph)
        {
            WaterProperty = property;
            IsParentDeletable = isParentDeletable;
        }

        /// <summary>The water property given to the operation.</summary>
        public PropertyData WaterProperty { get; set; }

        public WaterSurfaceData WaterSurfaceProperty
        {
            get { return WaterProperty as WaterSurfaceData; }
        }

        /// <summary>Creates the water surface from the first parent's clean entity.</summary>
        public override bool perform()
        {
            clearChildren();
            GeometryNode surface = Parents.OfType<GeometryNode>().FirstOrDefault();
            if (surface == null || surface.CleanEntity == null)
            {
                Log = "The water surface has no source geometry.";
                return false;
            }
            string name = WaterProperty != null ? WaterProperty.Name : Name;
            WaterSurfaceGeometryNode n = new WaterSurfaceGeometryNode(Guid.NewGuid().ToString(), name, null, surface.CleanEntity, null, this, GeomGraph, false);
            n.ApplyPropertyForAllStages(WaterProperty);
            addChild(n);
            Log = "";
            return true;
        }
    }

    /// <summary>A water surface derived from another surface.</summary>
    public partial class WaterSurfaceGeometryNode : DerivedGeometryNode
    {
        public WaterSurfaceGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, OperationNode parent, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, false, initializeLater)
        {
            Role = CAD3DGraph.WATERSURFACE_ROLE;
        }

        public WaterSurfaceData current_property
        {
            get { return FirstStage.Property(this) as WaterSurfaceData; }
        }
    }

    /// <summary>A water surface interpolated from point locations.</summary>
    public partial class WaterSurfaceByLocationNode : GeometryNode
    {
        public WaterSurfaceByLocationNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, graph, false, initializeLater)
        {
            Role = CAD3DGraph.WATERSURFACE_ROLE;
        }

        public WaterSurfaceData current_property
        {
            get { return FirstStage.Property(this) as WaterSurfaceData; }
        }

        /// <summary>
        /// Rebuilds the surface from the location points over the given extents (the external's
        /// bounding box).
        /// </summary>
        public void UpdateIfExtendOn(Point3D min_point, Point3D max_point)
        {
            WaterSurfaceByLocationData property = FirstStage.Property(this) as WaterSurfaceByLocationData;
            if (property == null)
            {
                return;
            }
            BoreholeContainer bholes = new BoreholeContainer();
            Entity clean = new SurfaceInterpolation(bholes, true).MainInterpolation_(new List<Point3D>(property.points), true, min_point, max_point);
            setCleanEntity(clean, true, true);
            updateOriginalEntityFromClean(false);
        }
    }

    #endregion

    #region Anisotropic surfaces

    /// <summary>Operation that turns a surface into an anisotropic surface.</summary>
    public partial class AnisotropicSurfaceOperationNode : OperationNode
    {
        public AnisotropicSurfaceOperationNode(string uid, string name, GeometryNode surface, PropertyData property, CAD3DGraph graph, bool isParentDeletable)
            : this(uid, name, property, graph, isParentDeletable)
        {
            addParent(surface);
        }

        public AnisotropicSurfaceOperationNode(string uid, string name, PropertyData property, CAD3DGraph graph, bool isParentDeletable)
            : base(uid, name, graph)
        {
            AnisotropicSurfaceProperty = property;
            IsParentDeletable = isParentDeletable;
        }

        public PropertyData AnisotropicSurfaceProperty { get; set; }

        public override bool perform()
        {
            clearChildren();
            GeometryNode surface = Parents.OfType<GeometryNode>().FirstOrDefault();
            if (surface == null || surface.CleanEntity == null)
            {
                Log = "The anisotropic surface has no source geometry.";
                return false;
            }
            string name = AnisotropicSurfaceProperty != null ? AnisotropicSurfaceProperty.Name : Name;
            AnisotropicSurfaceGeometryNode n = new AnisotropicSurfaceGeometryNode(Guid.NewGuid().ToString(), name, null, surface.CleanEntity, null, this, GeomGraph, false);
            n.ApplyPropertyForAllStages(AnisotropicSurfaceProperty);
            addChild(n);
            Log = "";
            return true;
        }
    }

    public partial class AnisotropicSurfaceGeometryNode : DerivedGeometryNode
    {
        public AnisotropicSurfaceGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, OperationNode parent, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, false, initializeLater)
        {
            Role = CAD3DGraph.ANISOTROPICSURFACE_ROLE;
        }

        public AnisotropicSurfaceData current_property
        {
            get { return FirstStage.Property(this) as AnisotropicSurfaceData; }
        }
    }

    public partial class AnisotropicSurfaceByLocationNode : GeometryNode
    {
        public AnisotropicSurfaceByLocationNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, graph, false, initializeLater)
        {
            Role = CAD3DGraph.ANISOTROPICSURFACE_ROLE;
        }

        public AnisotropicSurfaceByLocationData current_property
        {
            get { return FirstStage.Property(this) as AnisotropicSurfaceByLocationData; }
        }
    }

    #endregion

    #region Slope limits

    /// <summary>Properties of a slope limit.</summary>
    public partial class SlopeLimitData : PropertyData
    {
        public const string SLOPE_LIMIT_STRING = "Slope Limit";

        public enum SlopeLimitType
        {
            NoLimit,
            INSIDE,
            OUTSIDE,
            INTERSECTION,
            COMPLETELY_INSIDE_FACING_LEFT,
        }

        public SlopeLimitData()
            : base(SLOPE_LIMIT_STRING)
        {
            FileLabel = SLOPE_LIMIT_STRING;
        }

        public SlopeLimitType LimitType { get; set; }

        /// <summary>Lowest elevation of a Z-limit surface.</summary>
        public double min_z { get; set; }

        /// <summary>Highest elevation of a Z-limit surface.</summary>
        public double max_z { get; set; }

        public override void copyProperties(PropertyData other)
        {
            base.copyProperties(other);
            SlopeLimitData o = other as SlopeLimitData;
            if (o != null)
            {
                LimitType = o.LimitType;
                min_z = o.min_z;
                max_z = o.max_z;
            }
        }

        public override object Clone()
        {
            SlopeLimitData c = new SlopeLimitData();
            c.copyPropertyDataFrom(this);
            c.LimitType = LimitType;
            c.min_z = min_z;
            c.max_z = max_z;
            return c;
        }
    }

    /// <summary>Operation that turns a surface into a slope limit.</summary>
    public partial class SlopeLimitOperationNode : OperationNode
    {
        public SlopeLimitOperationNode(string uid, string name, PropertyData property, CAD3DGraph graph, bool isParentDeletable)
            : base(uid, name, graph)
        {
            slopeLimitProperty = property;
            IsParentDeletable = isParentDeletable;
        }

        public PropertyData slopeLimitProperty { get; set; }

        public override bool perform()
        {
            clearChildren();
            GeometryNode surface = Parents.OfType<GeometryNode>().FirstOrDefault();
            if (surface == null || surface.CleanEntity == null)
            {
                Log = "The slope limit has no source geometry.";
                return false;
            }
            string name = slopeLimitProperty != null ? slopeLimitProperty.Name : Name;
            SlopeLimitGeometryNode n = new SlopeLimitGeometryNode(Guid.NewGuid().ToString(), name, null, surface.CleanEntity, null, this, GeomGraph, false);
            n.ApplyPropertyForAllStages(slopeLimitProperty);
            addChild(n);
            Log = "";
            return true;
        }
    }

    /// <summary>A slope limit (projection limit, area, entity or surface limit).</summary>
    public partial class SlopeLimitGeometryNode : DerivedGeometryNode
    {
        public SlopeLimitGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, OperationNode parent, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, false, initializeLater)
        {
            Role = CAD3DGraph.SLOPELIMIT_ROLE;
        }

        public SlopeLimitData current_property
        {
            get { return FirstStage.Property(this) as SlopeLimitData; }
        }

        /// <summary>Setting it raises a change so views refresh against a new bounding box.</summary>
        public bool dummyPropertyChangeRaiser
        {
            get { return false; }
            set { RaisePropertyChanged("dummyPropertyChangeRaiser"); }
        }

        /// <summary>The limit's geometry in world coordinates (a copy).</summary>
        public static Entity construct_surface(SlopeLimitGeometryNode node, bool applyGlobalOffset)
        {
            if (node == null || node.CleanEntity == null)
            {
                return null;
            }
            if (applyGlobalOffset && node.GeomGraph != null)
            {
                return node.GeomGraph.ApplyGlobalOffset(node.CleanEntity, true);
            }
            return (Entity)node.CleanEntity.Clone();
        }
    }

    public partial class SlopeLimitAreaNode : SlopeLimitGeometryNode
    {
        public SlopeLimitAreaNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool initializeLater, OperationNode parent)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, initializeLater)
        {
            Role = CAD3DGraph.SLOPELIMITAREA_ROLE;
        }
    }

    public partial class SlopeLimitEntityNode : SlopeLimitGeometryNode
    {
        public SlopeLimitEntityNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool initializeLater, OperationNode parent)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, initializeLater)
        {
            Role = CAD3DGraph.SLOPELIMITENTITY_ROLE;
        }
    }

    public partial class SlopeLimitZLimitSurfaceNode : SlopeLimitGeometryNode
    {
        public SlopeLimitZLimitSurfaceNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool initializeLater, OperationNode parent)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, initializeLater)
        {
            Role = CAD3DGraph.SLOPELIMITZSURFACE_ROLE;
        }
    }

    public partial class SlopeLimitNonProjectionSurfaceNode : SlopeLimitGeometryNode
    {
        public SlopeLimitNonProjectionSurfaceNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool initializeLater, OperationNode parent)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, initializeLater)
        {
            Role = CAD3DGraph.SLOPELIMITNPSURFACE_ROLE;
        }
    }

    /// <summary>Settings of the slope wizard.</summary>
    public partial class SlopeWizardModel
    {
    }

    #endregion

    #region External pieces, results and helpers

    /// <summary>A piece of an external volume that was divided before import.</summary>
    public partial class PredividedExternalPieceNode : GeometryNode
    {
        public PredividedExternalPieceNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, null, graph, true, initializeLater)
        {
        }

        public PredividedExternalPieceNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, graph, true, initializeLater)
        {
        }
    }

    /// <summary>Map of an elevation over the model surface.</summary>
    public partial class ElevationMapNode : PrimitiveGeomNode, ISpecialPrimitiveGeomNode
    {
        public ElevationMapNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, initializeLater)
        {
            Role = CAD3DGraph.RESULT_ROLE;
        }
    }

    /// <summary>A geometry node made directly in the CAD view.</summary>
    public partial class CADNode : GeometryNode
    {
        public CADNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, false)
        {
        }
    }

    /// <summary>A node that only shows something in the view.</summary>
    public partial class VisualizationNode : CAD3DNode
    {
        public VisualizationNode(string uid, string name, CAD3DGraph graph)
            : base(uid, name, graph)
        {
            Role = CAD3DGraph.VISUALIZATION_ROLE;
        }
    }

    /// <summary>Nodes made by queries (surfaces, points) that are not part of the model.</summary>
    public partial class QueryNode : GeometryNode
    {
        public QueryNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, false)
        {
        }
    }

    public partial class SurfaceQueryNode : QueryNode
    {
        public SurfaceQueryNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, graph)
        {
        }
    }

    /// <summary>Operation left over after its inputs were removed.</summary>
    public partial class DiscardedOperationNode : OperationNode
    {
        public DiscardedOperationNode(string uid, string name, CAD3DGraph graph)
            : base(uid, name, graph)
        {
        }
    }

    /// <summary>Geometry left over after its operation was discarded.</summary>
    public partial class DiscardedGeometryNode : DerivedGeometryNode
    {
        public DiscardedGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, OperationNode parent, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, parent, graph, false, false)
        {
        }
    }

    /// <summary>A block model shown in the graph.</summary>
    public partial class BlockModelNode : PrimitiveGeomNode, ISpecialPrimitiveGeomNode
    {
        public BlockModelNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, false)
        {
        }
    }

    /// <summary>A terrain model shown in the graph.</summary>
    public partial class DigitalTerrainModelNode : PrimitiveGeomNode, ISpecialPrimitiveGeomNode
    {
        public DigitalTerrainModelNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, false)
        {
        }
    }

    /// <summary>Points of a discrete strength function shown in the graph.</summary>
    public partial class DiscreteFunctionPointSetNode : PrimitiveGeomNode, ISpecialPrimitiveGeomNode
    {
        public DiscreteFunctionPointSetNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, false)
        {
        }
    }

    /// <summary>Seismic loading data shown in the graph.</summary>
    public partial class SeismicDataNode : GeometryNode
    {
        public SeismicDataNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, false)
        {
        }
    }

    #endregion
}
