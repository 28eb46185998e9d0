// Stand-in for the outside library namespace EntityOperators: point comparison, point-on-mesh queries and entity planes, written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;

namespace EntityOperators
{
    /// <summary>
    /// Compares points after rounding every coordinate to a number of significant figures, so
    /// equal points also have equal hash codes.
    /// </summary>
    public partial class Point3DComparer : IEqualityComparer<Point3D>
    {
        /// <summary>How coordinates are compared.</summary>
        public enum ComparisonMethod
        {
            UseSignificantFigures,
        }

        private readonly int _figures;

        /// <summary>Compares with 8 significant figures.</summary>
        public Point3DComparer() : this(8, ComparisonMethod.UseSignificantFigures)
        {
        }

        public Point3DComparer(int figures, ComparisonMethod method)
        {
            _figures = figures;
        }

        private double Round(double v)
        {
            if (v == 0 || double.IsNaN(v) || double.IsInfinity(v))
            {
                return v;
            }
            double scale = Math.Pow(10, _figures - 1 - Math.Floor(Math.Log10(Math.Abs(v))));
            return Math.Round(v * scale) / scale;
        }

        public bool Equals(Point3D a, Point3D b)
        {
            if (a is null || b is null)
            {
                return ReferenceEquals(a, b);
            }
            return Round(a.X) == Round(b.X) && Round(a.Y) == Round(b.Y) && Round(a.Z) == Round(b.Z);
        }

        public int GetHashCode(Point3D p)
        {
            return (Round(p.X), Round(p.Y), Round(p.Z)).GetHashCode();
        }
    }

    /// <summary>
    /// Where a point lies on a triangle mesh. The tolerance is 1e-6 of the mesh's bounding box
    /// diagonal.
    /// </summary>
    public static partial class MeshUtility
    {
        private static double Tolerance(Point3D[] vertices)
        {
            var min = new Point3D(vertices.Min(p => p.X), vertices.Min(p => p.Y), vertices.Min(p => p.Z));
            var max = new Point3D(vertices.Max(p => p.X), vertices.Max(p => p.Y), vertices.Max(p => p.Z));
            return Math.Max(1e-12, 1e-6 * min.DistanceTo(max));
        }

        /// <summary>True when <paramref name="p"/> is a vertex of the mesh; triIndex is then a triangle using it.</summary>
        public static bool IsFaceVertex(Point3D p, Point3D[] vertices, IndexTriangle[] triangles, ref int triIndex)
        {
            double tol = Tolerance(vertices);
            for (int i = 0; i < triangles.Length; i++)
            {
                IndexTriangle t = triangles[i];
                if (vertices[t.V1].DistanceTo(p) <= tol || vertices[t.V2].DistanceTo(p) <= tol || vertices[t.V3].DistanceTo(p) <= tol)
                {
                    triIndex = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when <paramref name="p"/> lies on a triangle edge; pointIndex is then the edge's
        /// first vertex and closestPoint the nearest point on the edge.
        /// </summary>
        public static bool IsOnFaceEdge(Point3D p, Point3D[] vertices, IndexTriangle[] triangles, ref int pointIndex, ref Point3D closestPoint)
        {
            double tol = Tolerance(vertices);
            foreach (IndexTriangle t in triangles)
            {
                foreach (var (a, b) in new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                {
                    Point3D c = ClosestOnSegment(p, vertices[a], vertices[b]);
                    if (c.DistanceTo(p) <= tol)
                    {
                        pointIndex = a;
                        closestPoint = c;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when <paramref name="p"/> lies on a triangle (within the tolerance of its plane and
        /// inside it); triIndex is then that triangle and closestPoint the projection on it.
        /// </summary>
        public static bool IsOnFace(Point3D p, Point3D[] vertices, IndexTriangle[] triangles, ref int triIndex, ref Point3D closestPoint)
        {
            double tol = Tolerance(vertices);
            for (int i = 0; i < triangles.Length; i++)
            {
                IndexTriangle t = triangles[i];
                Point3D a = vertices[t.V1], b = vertices[t.V2], c = vertices[t.V3];
                if (new Vector3D(a, b, c).IsZero)
                {
                    continue;
                }
                var plane = new Plane(a, b, c);
                if (Math.Abs(plane.DistanceTo(p)) > tol)
                {
                    continue;
                }
                Point2D q = plane.Project(p), qa = plane.Project(a), qb = plane.Project(b), qc = plane.Project(c);
                if (Utility.PointInTriangle(q.X, q.Y, qa.X, qa.Y, qb.X, qb.Y, qc.X, qc.Y))
                {
                    triIndex = i;
                    closestPoint = plane.PointAt(q);
                    return true;
                }
            }
            return false;
        }

        private static Point3D ClosestOnSegment(Point3D p, Point3D a, Point3D b)
        {
            var ab = new Vector3D(a, b);
            double l2 = Vector3D.Dot(ab, ab);
            double t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, Vector3D.Dot(new Vector3D(a, p), ab) / l2));
            return new Point3D(a.X + t * ab.X, a.Y + t * ab.Y, a.Z + t * ab.Z);
        }
    }

    /// <summary>Entity queries.</summary>
    public static partial class Custom
    {
        /// <summary>
        /// The plane of a planar entity: the least-squares plane of its vertices when they all lie
        /// on it (within 1e-6 of the bounding box diagonal); otherwise null.
        /// </summary>
        public static Plane GetPlane(Entity entity)
        {
            Point3D[] v = entity?.Vertices;
            if (v == null || v.Length < 3)
            {
                return null;
            }
            Plane plane = Utility.FitPlane(v);
            double tol = Math.Max(1e-12, 1e-6 * entity.BoxMin.DistanceTo(entity.BoxMax));
            return v.All(p => Math.Abs(plane.DistanceTo(p)) <= tol) && !double.IsNaN(plane.AxisZ.X) ? plane : null;
        }
    }
}
