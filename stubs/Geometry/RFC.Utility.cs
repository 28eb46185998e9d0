// Stand-in for the framework's geometry helpers in namespace RFC: mesh cleaning, plane fitting, point tests, entity queries, intersections and point comparers.

using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>Geometry helpers.</summary>
    public static partial class Utility
    {
        /// <summary>True when <paramref name="index"/> is a valid position in the list.</summary>
        public static bool IsValidIndex<T>(this IList<T> list, int index)
        {
            return index >= 0 && index < list.Count;
        }

        /// <summary>Degrees to radians.</summary>
        public static double ToRadians(this double degrees)
        {
            return degrees * Math.PI / 180;
        }

        /// <summary>
        /// Merges equal vertices (exact coordinates) and drops triangles that become degenerate
        /// (two equal corners). Triangles keep their type (they are cloned) with remapped indices.
        /// </summary>
        public static void CleanTriangles(List<IndexTriangle> triangles, List<Point3D> points,
            out List<IndexTriangle> cleanTriangles, out List<Point3D> cleanPoints)
        {
            CleanTriangles(triangles, points, out cleanTriangles, out cleanPoints, out int[] _);
        }

        /// <summary>
        /// As the other overload; <paramref name="map"/>[i] is the index in
        /// <paramref name="cleanPoints"/> of input vertex i.
        /// </summary>
        public static void CleanTriangles(List<IndexTriangle> triangles, List<Point3D> points,
            out List<IndexTriangle> cleanTriangles, out List<Point3D> cleanPoints, out int[] map)
        {
            var index = new Dictionary<Point3D, int>();
            cleanPoints = new List<Point3D>();
            map = new int[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                if (!index.TryGetValue(points[i], out int j))
                {
                    j = cleanPoints.Count;
                    index.Add(points[i], j);
                    cleanPoints.Add(points[i]);
                }
                map[i] = j;
            }
            cleanTriangles = new List<IndexTriangle>();
            foreach (IndexTriangle t in triangles)
            {
                int a = map[t.V1], b = map[t.V2], c = map[t.V3];
                if (a == b || b == c || a == c)
                {
                    continue;
                }
                var nt = (IndexTriangle)t.Clone();
                nt.V1 = a;
                nt.V2 = b;
                nt.V3 = c;
                cleanTriangles.Add(nt);
            }
        }

        /// <summary>
        /// The least-squares plane of the points: through their centroid, normal along the
        /// direction of least spread (turned to point up, Z &gt;= 0).
        /// </summary>
        public static Plane FitPlane(IList<Point3D> points)
        {
            int n = points.Count;
            double cx = points.Average(p => p.X), cy = points.Average(p => p.Y), cz = points.Average(p => p.Z);
            var m = new double[3, 3];
            foreach (Point3D p in points)
            {
                double[] d = { p.X - cx, p.Y - cy, p.Z - cz };
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        m[i, j] += d[i] * d[j];
                    }
                }
            }
            double[,] v = SymmetricEigen(m);
            int k = 0;
            for (int i = 1; i < 3; i++)
            {
                if (m[i, i] < m[k, k])
                {
                    k = i;
                }
            }
            var normal = new Vector3D(v[0, k], v[1, k], v[2, k]);
            if (normal.Z < 0)
            {
                normal.Negate();
            }
            return new Plane(new Point3D(cx, cy, cz), normal);
        }

        /// <summary>
        /// Jacobi rotations: diagonalises the symmetric 3x3 matrix in place (eigenvalues on the
        /// diagonal) and returns the eigenvectors as columns.
        /// </summary>
        private static double[,] SymmetricEigen(double[,] a)
        {
            var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            for (int sweep = 0; sweep < 50; sweep++)
            {
                double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
                if (off < 1e-300)
                {
                    break;
                }
                for (int p = 0; p < 2; p++)
                {
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (a[p, q] == 0)
                        {
                            continue;
                        }
                        double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                        double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                        double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
                        for (int k = 0; k < 3; k++)
                        {
                            double akp = a[k, p], akq = a[k, q];
                            a[k, p] = c * akp - s * akq;
                            a[k, q] = s * akp + c * akq;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double apk = a[p, k], aqk = a[q, k];
                            a[p, k] = c * apk - s * aqk;
                            a[q, k] = s * apk + c * aqk;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double vkp = v[k, p], vkq = v[k, q];
                            v[k, p] = c * vkp - s * vkq;
                            v[k, q] = s * vkp + c * vkq;
                        }
                    }
                }
            }
            return v;
        }

        /// <summary>True when (px, py) is inside the triangle or on its edges.</summary>
        public static bool PointInTriangle(double px, double py, double ax, double ay, double bx, double by, double cx, double cy)
        {
            double d1 = (px - bx) * (ay - by) - (ax - bx) * (py - by);
            double d2 = (px - cx) * (by - cy) - (bx - cx) * (py - cy);
            double d3 = (px - ax) * (cy - ay) - (cx - ax) * (py - ay);
            bool hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
            bool hasPos = d1 > 0 || d2 > 0 || d3 > 0;
            return !(hasNeg && hasPos);
        }

        /// <summary>
        /// True when <paramref name="p"/> lies on segment (a, b), within a tolerance relative to
        /// <paramref name="lengthScale"/> (1e-8 of it).
        /// </summary>
        public static bool IsPointOnSegment(Point2D p, Point2D a, Point2D b, double lengthScale)
        {
            double tol = 1e-8 * lengthScale;
            double dx = b.X - a.X, dy = b.Y - a.Y, l2 = dx * dx + dy * dy;
            double t = l2 == 0 ? 0 : ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / l2;
            if (t < 0 || t > 1)
            {
                return p.DistanceTo(a) <= tol || p.DistanceTo(b) <= tol;
            }
            return p.DistanceTo(new Point2D(a.X + t * dx, a.Y + t * dy)) <= tol;
        }
    }

    /// <summary>Queries and intersections on entities, lines and planes.</summary>
    public static partial class Geometer
    {
        /// <summary>How two lines meet.</summary>
        public enum LineIntersectionType
        {
            NonIntersect = 0,
            Intersect = 1,
        }

        /// <summary>Whether a line is infinite or a segment between its two points.</summary>
        public enum LineType
        {
            Line,
            Segment,
        }

        /// <summary>
        /// The mesh of a Mesh (a copy unless <paramref name="useCopy"/> is false) or of a Solid's
        /// boundary; null for other entities. The settings and welding arguments are not used.
        /// </summary>
        public static Mesh ConvertToMesh(Entity entity, object settings = null, bool weldVertices = false, bool useCopy = true)
        {
            if (entity is Mesh mesh)
            {
                return useCopy ? (Mesh)mesh.Clone() : mesh;
            }
            if (entity is Solid solid)
            {
                return solid.ConvertToMesh();
            }
            return null;
        }

        /// <summary>True for a triangulated surface (Mesh or Solid) that does not enclose a volume.</summary>
        public static bool IsOpenSurface(Entity entity)
        {
            var solid = AsSolid(entity);
            return solid != null && solid.Triangles.Length > 0 && !solid.IsClosed;
        }

        /// <summary>True for a Mesh or Solid whose triangles enclose a volume.</summary>
        public static bool IsVolume(Entity entity)
        {
            var solid = AsSolid(entity);
            return solid != null && solid.IsClosed;
        }

        private static Solid AsSolid(Entity entity)
        {
            return entity is Mesh m ? new Solid(m.Vertices, m.Triangles) : entity as Solid;
        }

        /// <summary>
        /// The curves where a Mesh or Solid meets the plane: the triangle-plane segments joined end
        /// to end into polylines (LinearPath). Other entities give no curves.
        /// </summary>
        public static List<ICurve> getSectionCurves(Entity entity, Plane plane, double tolerance)
        {
            var result = new List<ICurve>();
            Mesh mesh = ConvertToMesh(entity, null, false, false);
            if (mesh == null)
            {
                return result;
            }
            double[] dist = mesh.Vertices.Select(plane.DistanceTo).ToArray();
            var segments = new List<Point3D[]>();
            foreach (IndexTriangle t in mesh.Triangles)
            {
                var pts = new List<Point3D>();
                foreach (var (a, b) in new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                {
                    Point3D p = EdgePoint(mesh.Vertices, dist, Math.Min(a, b), Math.Max(a, b));
                    if (p != null && !pts.Contains(p))
                    {
                        pts.Add(p);
                    }
                }
                if (pts.Count == 2)
                {
                    segments.Add(pts.ToArray());
                }
            }
            while (segments.Count > 0)
            {
                var chain = new List<Point3D>(segments[0]);
                segments.RemoveAt(0);
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    for (int i = 0; i < segments.Count; i++)
                    {
                        Point3D[] s = segments[i];
                        if (s[0] == chain[chain.Count - 1]) { chain.Add(s[1]); }
                        else if (s[1] == chain[chain.Count - 1]) { chain.Add(s[0]); }
                        else if (s[1] == chain[0]) { chain.Insert(0, s[0]); }
                        else if (s[0] == chain[0]) { chain.Insert(0, s[1]); }
                        else { continue; }
                        segments.RemoveAt(i);
                        grown = true;
                        break;
                    }
                }
                result.Add(new LinearPath(chain));
            }
            return result;
        }

        /// <summary>Where edge (a, b), a &lt; b, meets the plane (signed distances in dist), or null.</summary>
        private static Point3D EdgePoint(Point3D[] v, double[] dist, int a, int b)
        {
            double da = dist[a], db = dist[b];
            if (da == 0)
            {
                return new Point3D(v[a].X, v[a].Y, v[a].Z);
            }
            if (db == 0)
            {
                return new Point3D(v[b].X, v[b].Y, v[b].Z);
            }
            if ((da > 0) == (db > 0))
            {
                return null;
            }
            double t = da / (da - db);
            return new Point3D(v[a].X + t * (v[b].X - v[a].X), v[a].Y + t * (v[b].Y - v[a].Y), v[a].Z + t * (v[b].Z - v[a].Z));
        }

        /// <summary>
        /// Intersects segment (a, b) with the plane through <paramref name="origin"/>,
        /// <paramref name="xPoint"/> and <paramref name="yPoint"/>. A crossing point, or both end
        /// points of a segment lying in the plane, are added to <paramref name="result"/>.
        /// </summary>
        public static LineSegmentPlaneIntersectionType lineSegmentPlaneIntersection(Point3D a, Point3D b,
            Point3D origin, Point3D xPoint, Point3D yPoint, List<Point3D> result)
        {
            var normal = new Vector3D(origin, xPoint, yPoint);
            normal.Normalize();
            double da = Vector3D.Dot(new Vector3D(origin, a), normal);
            double db = Vector3D.Dot(new Vector3D(origin, b), normal);
            double tol = 1e-9 * Math.Max(1, a.DistanceTo(b));
            if (Math.Abs(da) <= tol && Math.Abs(db) <= tol)
            {
                result.Add(new Point3D(a.X, a.Y, a.Z));
                result.Add(new Point3D(b.X, b.Y, b.Z));
                return LineSegmentPlaneIntersectionType.Segment;
            }
            if ((da > tol && db > tol) || (da < -tol && db < -tol))
            {
                return LineSegmentPlaneIntersectionType.Empty;
            }
            double t = da / (da - db);
            result.Add(new Point3D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y), a.Z + t * (b.Z - a.Z)));
            return LineSegmentPlaneIntersectionType.Point;
        }

        /// <summary>
        /// Intersects line (x1, y1)-(x2, y2) with line (x3, y3)-(x4, y4). Gives the crossing point
        /// (ox, oy), its parameter u along the first line and v along the second. Parallel lines do
        /// not intersect; with LineType.Segment both parameters must lie in [0, 1] (within
        /// <paramref name="tolerance"/>).
        /// </summary>
        public static LineIntersectionType LineIntersection(double x1, double y1, double x2, double y2,
            double x3, double y3, double x4, double y4,
            SingleItemBuffer<double> ox, SingleItemBuffer<double> oy, SingleItemBuffer<double> u,
            double tolerance = 0, SingleItemBuffer<double> v = null, LineType lineType = LineType.Line)
        {
            double d1x = x2 - x1, d1y = y2 - y1, d2x = x4 - x3, d2y = y4 - y3;
            double cross = d1x * d2y - d1y * d2x;
            if (cross == 0)
            {
                return LineIntersectionType.NonIntersect;
            }
            double t = ((x3 - x1) * d2y - (y3 - y1) * d2x) / cross;
            double s = ((x3 - x1) * d1y - (y3 - y1) * d1x) / cross;
            if (lineType == LineType.Segment && (t < -tolerance || t > 1 + tolerance || s < -tolerance || s > 1 + tolerance))
            {
                return LineIntersectionType.NonIntersect;
            }
            if (ox != null) ox.Value = x1 + t * d1x;
            if (oy != null) oy.Value = y1 + t * d1y;
            if (u != null) u.Value = t;
            if (v != null) v.Value = s;
            return LineIntersectionType.Intersect;
        }
    }

    /// <summary>Point equality on a grid of the given tolerance: points in the same cell are equal.</summary>
    public partial class PointEqualityComparer : IEqualityComparer<Point3D>
    {
        private readonly double _tolerance;

        public PointEqualityComparer(double tolerance)
        {
            _tolerance = tolerance;
        }

        private (double, double, double) Key(Point3D p)
        {
            return (Math.Round(p.X / _tolerance), Math.Round(p.Y / _tolerance), Math.Round(p.Z / _tolerance));
        }

        public bool Equals(Point3D a, Point3D b)
        {
            if (a is null || b is null)
            {
                return ReferenceEquals(a, b);
            }
            return Key(a).Equals(Key(b));
        }

        public int GetHashCode(Point3D p)
        {
            return Key(p).GetHashCode();
        }
    }
}
