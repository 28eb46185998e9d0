// Stand-in for the CAD library's entity namespace devDept.Eyeshot.Entities: entities keep their vertices and triangles and transform them; display, regeneration and solid modelling draw or compute nothing.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>How an entity picks its colour or line weight.</summary>
    public enum colorMethodType
    {
        byLayer,
        byEntity,
    }

    /// <summary>
    /// Base of the CAD entities. Holds vertices, which Translate/TransformBy move and BoxMin/BoxMax
    /// bound; the display attributes are only stored.
    /// </summary>
    public abstract partial class Entity : ICloneable
    {
        public Point3D[] Vertices { get; set; } = new Point3D[0];

        public colorMethodType ColorMethod { get; set; }
        public Color Color { get; set; }
        public colorMethodType LineWeightMethod { get; set; }
        public float LineWeight { get; set; }
        public string MaterialName { get; set; }

        protected Entity()
        {
        }

        /// <summary>Copies the attributes and a deep copy of the vertices.</summary>
        protected Entity(Entity other)
        {
            Vertices = CopyPoints(other.Vertices);
            ColorMethod = other.ColorMethod;
            Color = other.Color;
            LineWeightMethod = other.LineWeightMethod;
            LineWeight = other.LineWeight;
            MaterialName = other.MaterialName;
        }

        /// <summary>Returns a deep copy of the entity.</summary>
        public virtual object Clone()
        {
            Entity e = (Entity)MemberwiseClone();
            e.Vertices = CopyPoints(Vertices);
            return e;
        }

        /// <summary>The minimum corner of the axis-aligned bounding box of the vertices (null when there are none).</summary>
        public Point3D BoxMin =>
            Vertices == null || Vertices.Length == 0 ? null
            : new Point3D(Vertices.Min(p => p.X), Vertices.Min(p => p.Y), Vertices.Min(p => p.Z));

        /// <summary>The maximum corner of the axis-aligned bounding box of the vertices (null when there are none).</summary>
        public Point3D BoxMax =>
            Vertices == null || Vertices.Length == 0 ? null
            : new Point3D(Vertices.Max(p => p.X), Vertices.Max(p => p.Y), Vertices.Max(p => p.Z));

        /// <summary>Regenerates display data: nothing to do in this stand-in.</summary>
        public void Regen(double chordalErr)
        {
        }

        public virtual void Translate(double dx, double dy, double dz)
        {
            foreach (Point3D p in Vertices)
            {
                p.X += dx;
                p.Y += dy;
                p.Z += dz;
            }
        }

        public void Translate(Point3D delta)
        {
            Translate(delta.X, delta.Y, delta.Z);
        }

        public virtual void TransformBy(Transformation t)
        {
            foreach (Point3D p in Vertices)
            {
                p.TransformBy(t);
            }
        }

        internal static Point3D[] CopyPoints(Point3D[] points)
        {
            return points?.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
        }
    }

    /// <summary>An entity made of faces (meshes and solids).</summary>
    public partial interface IFace
    {
    }

    /// <summary>A curve entity.</summary>
    public partial interface ICurve
    {
    }

    /// <summary>A triangle that can carry extra data in derived types.</summary>
    public partial class RichTriangle : IndexTriangle
    {
        public RichTriangle()
        {
        }

        public RichTriangle(int v1, int v2, int v3) : base(v1, v2, v3)
        {
        }
    }

    /// <summary>A triangle mesh: Vertices plus index Triangles.</summary>
    public partial class Mesh : Entity, IFace
    {
        /// <summary>How normals are shared between triangles.</summary>
        public enum natureType
        {
            Smooth,
        }

        public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];

        public Mesh()
        {
        }

        internal Mesh(IEnumerable<Point3D> vertices, IEnumerable<IndexTriangle> triangles)
        {
            Vertices = vertices.ToArray();
            Triangles = triangles.ToArray();
        }

        /// <summary>The distinct undirected edges of the triangles.</summary>
        public IndexLine[] Edges
        {
            get
            {
                var seen = new HashSet<(int, int)>();
                var edges = new List<IndexLine>();
                foreach (IndexTriangle t in Triangles)
                {
                    foreach (var (a, b) in new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                    {
                        if (seen.Add((Math.Min(a, b), Math.Max(a, b))))
                        {
                            edges.Add(new IndexLine(a, b));
                        }
                    }
                }
                return edges.ToArray();
            }
        }

        public override object Clone()
        {
            Mesh m = (Mesh)base.Clone();
            m.Triangles = Triangles?.Select(t => (IndexTriangle)t.Clone()).ToArray();
            return m;
        }

        /// <summary>The solid bounded by this mesh (same vertices and triangles).</summary>
        public Solid ConvertToSolid()
        {
            return new Solid(CopyPoints(Vertices), Triangles.Select(t => (IndexTriangle)t.Clone()).ToArray());
        }

        /// <summary>An axis-aligned box from (0, 0, 0) to (width, depth, height): 8 vertices, 12 outward-facing triangles.</summary>
        public static Mesh CreateBox(double width, double depth, double height)
        {
            var v = new[]
            {
                new Point3D(0, 0, 0), new Point3D(width, 0, 0), new Point3D(width, depth, 0), new Point3D(0, depth, 0),
                new Point3D(0, 0, height), new Point3D(width, 0, height), new Point3D(width, depth, height), new Point3D(0, depth, height),
            };
            var t = new[]
            {
                new IndexTriangle(0, 2, 1), new IndexTriangle(0, 3, 2),
                new IndexTriangle(4, 5, 6), new IndexTriangle(4, 6, 7),
                new IndexTriangle(0, 1, 5), new IndexTriangle(0, 5, 4),
                new IndexTriangle(1, 2, 6), new IndexTriangle(1, 6, 5),
                new IndexTriangle(2, 3, 7), new IndexTriangle(2, 7, 6),
                new IndexTriangle(3, 0, 4), new IndexTriangle(3, 4, 7),
            };
            return new Mesh(v, t);
        }

        /// <summary>A sphere centred at the origin: two poles and (stacks - 1) rings of <paramref name="slices"/> vertices.</summary>
        public static Mesh CreateSphere(double radius, int slices, int stacks)
        {
            var v = new List<Point3D> { new Point3D(0, 0, radius) };
            for (int i = 1; i < stacks; i++)
            {
                double phi = Math.PI * i / stacks;
                for (int j = 0; j < slices; j++)
                {
                    double theta = 2 * Math.PI * j / slices;
                    v.Add(new Point3D(radius * Math.Sin(phi) * Math.Cos(theta), radius * Math.Sin(phi) * Math.Sin(theta), radius * Math.Cos(phi)));
                }
            }
            v.Add(new Point3D(0, 0, -radius));
            int bottom = v.Count - 1;
            var t = new List<IndexTriangle>();
            for (int j = 0; j < slices; j++)
            {
                int j1 = (j + 1) % slices;
                t.Add(new IndexTriangle(0, 1 + j, 1 + j1));
                for (int i = 0; i < stacks - 2; i++)
                {
                    int a = 1 + i * slices + j, b = 1 + i * slices + j1;
                    t.Add(new IndexTriangle(a, a + slices, b + slices));
                    t.Add(new IndexTriangle(a, b + slices, b));
                }
                int last = 1 + (stacks - 2) * slices;
                t.Add(new IndexTriangle(last + j, bottom, last + j1));
            }
            return new Mesh(v, t);
        }
    }

    /// <summary>
    /// A solid. This stand-in holds a faceted boundary (vertices and triangles); boolean operations
    /// are not computed.
    /// </summary>
    public partial class Solid : Entity, IFace
    {
        public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];

        public Solid(Point3D[] vertices, IndexTriangle[] triangles)
        {
            Vertices = vertices;
            Triangles = triangles;
        }

        /// <summary>True when every triangle edge is shared by exactly two triangles.</summary>
        public bool IsClosed
        {
            get
            {
                if (Triangles == null || Triangles.Length == 0)
                {
                    return false;
                }
                var count = new Dictionary<(int, int), int>();
                foreach (IndexTriangle t in Triangles)
                {
                    foreach (var (a, b) in new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                    {
                        var key = (Math.Min(a, b), Math.Max(a, b));
                        count.TryGetValue(key, out int n);
                        count[key] = n + 1;
                    }
                }
                return count.Values.All(n => n == 2);
            }
        }

        public override object Clone()
        {
            Solid s = (Solid)base.Clone();
            s.Triangles = Triangles?.Select(t => (IndexTriangle)t.Clone()).ToArray();
            return s;
        }

        /// <summary>The boundary as a mesh.</summary>
        public Mesh ConvertToMesh()
        {
            return new Mesh(CopyPoints(Vertices), Triangles.Select(t => (IndexTriangle)t.Clone()));
        }

        public Mesh ConvertToMesh(bool weldNormals)
        {
            return ConvertToMesh();
        }

        /// <summary>Boolean difference a - b. Not computed by this stand-in: returns null, which callers treat as a failed operation.</summary>
        public static Solid[] Difference(Solid a, Solid b)
        {
            return null;
        }
    }

    /// <summary>A polyline through its vertices.</summary>
    public partial class LinearPath : Entity, ICurve
    {
        /// <summary>A path of <paramref name="count"/> vertices at the origin.</summary>
        public LinearPath(int count)
        {
            Vertices = Enumerable.Range(0, count).Select(i => new Point3D()).ToArray();
        }

        public LinearPath(IEnumerable<Point3D> points)
        {
            Vertices = points.ToArray();
        }

        public LinearPath(params Point3D[] points)
        {
            Vertices = points;
        }

        public Point3D StartPoint => Vertices[0];

        public Point3D EndPoint => Vertices[Vertices.Length - 1];
    }

    /// <summary>A set of polylines. Vertices (and Points) list the paths' vertices in order.</summary>
    public partial class MultiLinearPath : Entity
    {
        private List<LinearPath> _paths;

        /// <summary>A set of copies of the paths.</summary>
        public MultiLinearPath(List<LinearPath> paths)
        {
            _paths = paths.Select(p => (LinearPath)p.Clone()).ToList();
            Vertices = CopyPoints(paths.SelectMany(p => p.Vertices).ToArray());
        }

        /// <summary>A deep copy of <paramref name="other"/>.</summary>
        public MultiLinearPath(MultiLinearPath other) : base(other)
        {
            _paths = other._paths.Select(p => (LinearPath)p.Clone()).ToList();
        }

        public override object Clone()
        {
            MultiLinearPath m = (MultiLinearPath)base.Clone();
            m._paths = _paths.Select(p => (LinearPath)p.Clone()).ToList();
            return m;
        }

        /// <summary>The paths (copies of those given to the constructor).</summary>
        public IList<LinearPath> Paths => _paths;

        public IList<Point3D> Points => Vertices;

        public override void Translate(double dx, double dy, double dz)
        {
            base.Translate(dx, dy, dz);
            _paths.ForEach(p => p.Translate(dx, dy, dz));
        }

        public override void TransformBy(Transformation t)
        {
            base.TransformBy(t);
            _paths.ForEach(p => p.TransformBy(t));
        }
    }

    /// <summary>A single point entity.</summary>
    public partial class Point : Entity
    {
    }

    /// <summary>A point cloud entity.</summary>
    public partial class PointCloud : Entity
    {
    }

    /// <summary>A point cloud stored as packed coordinates x0, y0, z0, x1, ...</summary>
    public partial class FastPointCloud : Entity
    {
        public float[] PointArray { get; set; }
    }

    /// <summary>Mesh building helpers.</summary>
    public static partial class UtilityEx
    {
        /// <summary>
        /// Delaunay triangulation (Bowyer-Watson) of the points' XY projection; Z is kept. Exact
        /// duplicates are skipped. Returns null when fewer than three distinct points are given or
        /// all of them are collinear.
        /// </summary>
        public static Mesh Triangulate(this IList<Point3D> points, Mesh.natureType nature)
        {
            var pts = points.Distinct().Select(p => new Point3D(p.X, p.Y, p.Z)).ToList();
            int n = pts.Count;
            if (n < 3)
            {
                return null;
            }
            double minX = pts.Min(p => p.X), maxX = pts.Max(p => p.X);
            double minY = pts.Min(p => p.Y), maxY = pts.Max(p => p.Y);
            double size = Math.Max(maxX - minX, maxY - minY);
            if (size == 0)
            {
                return null;
            }
            double cx = (minX + maxX) / 2, cy = (minY + maxY) / 2;
            var all = new List<Point3D>(pts)
            {
                new Point3D(cx - 20 * size, cy - 20 * size), new Point3D(cx + 20 * size, cy - 20 * size), new Point3D(cx, cy + 20 * size),
            };
            var tris = new List<int[]> { new[] { n, n + 1, n + 2 } };
            for (int i = 0; i < n; i++)
            {
                Point3D p = all[i];
                var bad = tris.Where(t => InCircumcircle(all[t[0]], all[t[1]], all[t[2]], p)).ToList();
                var edgeCount = new Dictionary<(int, int), int>();
                foreach (int[] t in bad)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        var e = (Math.Min(t[k], t[(k + 1) % 3]), Math.Max(t[k], t[(k + 1) % 3]));
                        edgeCount.TryGetValue(e, out int c);
                        edgeCount[e] = c + 1;
                    }
                }
                tris.RemoveAll(t => bad.Contains(t));
                foreach (var e in edgeCount.Where(kv => kv.Value == 1).Select(kv => kv.Key))
                {
                    tris.Add(Orient(all, new[] { e.Item1, e.Item2, i }));
                }
            }
            var result = tris.Where(t => t[0] < n && t[1] < n && t[2] < n)
                .Where(t => Cross(all[t[0]], all[t[1]], all[t[2]]) != 0)
                .Select(t => new IndexTriangle(t[0], t[1], t[2])).ToList();
            return result.Count == 0 ? null : new Mesh(pts, result);
        }

        private static double Cross(Point3D a, Point3D b, Point3D c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        private static int[] Orient(List<Point3D> all, int[] t)
        {
            return Cross(all[t[0]], all[t[1]], all[t[2]]) < 0 ? new[] { t[0], t[2], t[1] } : t;
        }

        /// <summary>True when p lies strictly inside the circumcircle of the counter-clockwise triangle a, b, c.</summary>
        private static bool InCircumcircle(Point3D a, Point3D b, Point3D c, Point3D p)
        {
            double ax = a.X - p.X, ay = a.Y - p.Y, bx = b.X - p.X, by = b.Y - p.Y, cx = c.X - p.X, cy = c.Y - p.Y;
            double det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
            return Cross(a, b, c) > 0 ? det > 0 : det < 0;
        }
    }
}
