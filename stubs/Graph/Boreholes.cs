// Stand-in for the outside library namespace RFC (boreholes and surfaces interpolated from them): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>How surfaces are interpolated from borehole (or location) points.</summary>
    public partial class BoreholeSettings
    {
        public SurfaceInterpolationMethod InterpolationMode { get; set; }

        public SurfaceResolutionType SurfaceResolution { get; set; }

        public void fromXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            if (xData == null)
            {
                return;
            }
            InterpolationMode = (SurfaceInterpolationMethod)xData.Item("InterpolationMode", (int)InterpolationMode);
            SurfaceResolution = (SurfaceResolutionType)xData.Item("SurfaceResolution", (int)SurfaceResolution);
        }

        public XObjectElement toXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            xData.Item("InterpolationMode", (int)InterpolationMode);
            xData.Item("SurfaceResolution", (int)SurfaceResolution);
            return xData;
        }
    }

    /// <summary>
    /// The boreholes of a graph and the volume they are bounded by. Applying the boreholes to a
    /// volume makes a BoreholeApplicationNode under it.
    /// </summary>
    public partial class BoreholeContainer
    {
        private readonly List<BoreholeNode> _boreholes = new List<BoreholeNode>();
        private BoreholeApplicationNode _application;

        public BoreholeContainer()
            : this(null)
        {
        }

        public BoreholeContainer(CAD3DGraph graph)
        {
            Graph = graph;
            BoreholeSettings = new BoreholeSettings();
        }

        public CAD3DGraph Graph { get; private set; }

        public BoreholeSettings BoreholeSettings { get; set; }

        /// <summary>The volume the boreholes are applied to; null when detached.</summary>
        public GeometryNode BoundingVolume { get; private set; }

        public void addBorehole(BoreholeNode node)
        {
            if (node != null && !_boreholes.Contains(node))
            {
                _boreholes.Add(node);
            }
        }

        public bool removeBorehole(BoreholeNode node)
        {
            return _boreholes.Remove(node);
        }

        /// <summary>The borehole nodes of this container (and those in the graph that use it).</summary>
        public IList<BoreholeNode> getBoreholeNodes()
        {
            List<BoreholeNode> result = new List<BoreholeNode>(_boreholes);
            if (Graph != null)
            {
                foreach (BoreholeNode n in Graph.Nodes.OfType<BoreholeNode>())
                {
                    if (n.Container == this && !result.Contains(n))
                    {
                        result.Add(n);
                    }
                }
            }
            return result;
        }

        public void setBoundingVolume(GeometryNode volume)
        {
            BoreholeApplicationNode removed;
            BoreholeApplicationNode added;
            setBoundingVolume(volume, out removed, out added, true);
        }

        /// <summary>
        /// Detaches the boreholes from the current volume (its application node is removed and
        /// reported) and, with volume set and apply true, applies them to the new volume.
        /// </summary>
        public void setBoundingVolume(GeometryNode volume, out BoreholeApplicationNode removedApplication, out BoreholeApplicationNode newApplication, bool apply)
        {
            removedApplication = null;
            newApplication = null;
            if (_application != null)
            {
                removedApplication = _application;
                Graph?.removeSubTreeFromGraph(_application);
                _application = null;
            }
            BoundingVolume = volume;
            if (volume == null || !apply || getBoreholeNodes().Count == 0)
            {
                return;
            }
            BoreholeApplicationNode app = new BoreholeApplicationNode(Guid.NewGuid().ToString(), "<boreholes>", new List<GeometryNode> { volume }, this);
            volume.attachOperation(app);
            if (app.perform())
            {
                Graph?.addExistingNode(app);
                _application = app;
                newApplication = app;
            }
            else
            {
                volume.detachOperation(app);
            }
        }
    }

    /// <summary>A borehole: its property (layers, water) shown as a node.</summary>
    public partial class BoreholeNode : GeometryNode
    {
        public BoreholeNode(string uid, PropertyData boreholeProperty, BoreholeContainer container, bool initializeLater)
            : base(uid, boreholeProperty != null ? boreholeProperty.Name : "Borehole", null, null, null, container?.Graph, false, initializeLater)
        {
            BoreholeProperty = boreholeProperty as BoreholeData;
            Container = container;
            Role = CAD3DGraph.BOREHOLE_ROLE;
            container?.addBorehole(this);
        }

        public BoreholeData BoreholeProperty { get; private set; }

        public BoreholeContainer Container { get; private set; }
    }

    /// <summary>Operation that applies the boreholes to a volume, making the layer surfaces.</summary>
    public partial class BoreholeApplicationNode : OperationNode
    {
        public BoreholeApplicationNode(string uid, string name, IList<GeometryNode> parents, BoreholeContainer container)
            : base(uid, name, container?.Graph)
        {
            BoreholeContainer = container;
            if (parents != null)
            {
                foreach (GeometryNode p in parents)
                {
                    addParent(p);
                }
            }
        }

        public BoreholeContainer BoreholeContainer { get; private set; }

        /// <summary>The layer surfaces need the interpolation of the borehole layers; the stand-in makes none.</summary>
        public override bool perform()
        {
            clearChildren();
            return true;
        }
    }

    /// <summary>A surface between two borehole layers.</summary>
    public partial class BoreholeSurfaceNode : DerivedGeometryNode
    {
        public BoreholeSurfaceNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, OperationNode parent, PropertyData materialPositive, PropertyData materialNegative, CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, false, initializeLater)
        {
            MaterialPositive = materialPositive;
            MaterialNegative = materialNegative;
            Role = CAD3DGraph.BOREHOLE_SURFACE_ROLE;
        }

        /// <summary>Material above the surface.</summary>
        public PropertyData MaterialPositive { get; set; }

        /// <summary>Material below the surface.</summary>
        public PropertyData MaterialNegative { get; set; }
    }

    /// <summary>
    /// Builds a surface through scattered points. Plain stand-in: it does not interpolate, it
    /// returns the points as a polyline (clipped to the extents when given).
    /// </summary>
    public partial class SurfaceInterpolation
    {
        public SurfaceInterpolation(BoreholeContainer boreholes, bool advancedMessages)
        {
            Boreholes = boreholes;
        }

        public BoreholeContainer Boreholes { get; private set; }

        public Entity MainInterpolation_(List<Point3D> points, bool extrapolate, Point3D min_point, Point3D max_point)
        {
            List<Point3D> pts = points ?? new List<Point3D>();
            if (min_point != null && max_point != null)
            {
                pts = pts.Where(p => p.X >= min_point.X && p.X <= max_point.X && p.Y >= min_point.Y && p.Y <= max_point.Y).ToList();
            }
            return new LinearPath(pts.ToArray());
        }
    }
}
