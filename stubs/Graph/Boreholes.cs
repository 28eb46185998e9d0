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
    /// Builds a surface through scattered points: a regular grid over the extents (the points'
    /// own extents when none are given) whose elevations are inverse-distance weighted from the
    /// points, triangulated into a mesh.
    /// </summary>
    public partial class SurfaceInterpolation
    {
        private const int GRID_CELLS = 20;

        public SurfaceInterpolation(BoreholeContainer boreholes, bool advancedMessages)
        {
            Boreholes = boreholes;
        }

        public BoreholeContainer Boreholes { get; private set; }

        /// <summary>The interpolated surface; null when there are no points.</summary>
        public Entity MainInterpolation_(List<Point3D> points, bool extrapolate, Point3D min_point, Point3D max_point)
        {
            if (points == null || points.Count == 0)
            {
                return null;
            }
            bool extents = extrapolate && min_point != null && max_point != null;
            double x0 = extents ? min_point.X : points.Min(p => p.X);
            double x1 = extents ? max_point.X : points.Max(p => p.X);
            double y0 = extents ? min_point.Y : points.Min(p => p.Y);
            double y1 = extents ? max_point.Y : points.Max(p => p.Y);
            int n = GRID_CELLS;
            Point3D[] vertices = new Point3D[(n + 1) * (n + 1)];
            for (int i = 0; i <= n; i++)
            {
                for (int j = 0; j <= n; j++)
                {
                    double x = x0 + (x1 - x0) * i / n;
                    double y = y0 + (y1 - y0) * j / n;
                    vertices[i * (n + 1) + j] = new Point3D(x, y, interpolate(points, x, y));
                }
            }
            List<IndexTriangle> triangles = new List<IndexTriangle>(2 * n * n);
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    int a = i * (n + 1) + j;
                    int b = a + n + 1;
                    triangles.Add(new IndexTriangle(a, b, b + 1));
                    triangles.Add(new IndexTriangle(a, b + 1, a + 1));
                }
            }
            Mesh mesh = new Mesh();
            mesh.Vertices = vertices;
            mesh.Triangles = triangles.ToArray();
            return mesh;
        }

        /// <summary>Inverse-distance-squared weighted elevation at (x, y).</summary>
        private static double interpolate(List<Point3D> points, double x, double y)
        {
            double sw = 0.0;
            double sz = 0.0;
            foreach (Point3D p in points)
            {
                double d2 = (p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y);
                if (d2 < 1e-12)
                {
                    return p.Z;
                }
                double w = 1.0 / d2;
                sw += w;
                sz += w * p.Z;
            }
            return sz / sw;
        }
    }
}
