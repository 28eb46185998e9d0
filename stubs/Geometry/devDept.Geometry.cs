// Stand-in for the CAD library's geometry namespace devDept.Geometry: points, vectors, planes, transformations and matrix helpers, written from the callers in src/.

using System;

namespace devDept.Geometry
{
    /// <summary>
    /// A 3D point. Equality (Equals, GetHashCode, == and !=) compares the coordinates exactly, so
    /// points work as dictionary keys and in Distinct.
    /// </summary>
    public partial class Point3D : ICloneable
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3D()
        {
        }

        public Point3D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>A new point at (0, 0, 0).</summary>
        public static Point3D Origin => new Point3D(0, 0, 0);

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public double DistanceTo(Point3D other)
        {
            return Math.Sqrt(DistanceSquared(this, other));
        }

        public static double DistanceSquared(Point3D a, Point3D b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>Applies the transformation to this point in place.</summary>
        public void TransformBy(Transformation t)
        {
            t.Apply(X, Y, Z, out double x, out double y, out double z);
            X = x;
            Y = y;
            Z = z;
        }

        public override bool Equals(object obj)
        {
            return obj is Point3D p && p.X == X && p.Y == Y && p.Z == Z;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
            }
        }

        /// <summary>"X, Y, Z" in the current culture.</summary>
        public override string ToString()
        {
            return X + ", " + Y + ", " + Z;
        }

        public static bool operator ==(Point3D a, Point3D b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (a is null || b is null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(Point3D a, Point3D b)
        {
            return !(a == b);
        }

        public static Point3D operator +(Point3D a, Point3D b)
        {
            return new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        /// <summary>A point moved back by a vector is a point.</summary>
        public static Point3D operator -(Point3D a, Vector3D b)
        {
            return new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3D operator *(double s, Point3D a)
        {
            return new Point3D(s * a.X, s * a.Y, s * a.Z);
        }

        public static Point3D operator /(Point3D a, double s)
        {
            return new Point3D(a.X / s, a.Y / s, a.Z / s);
        }

        /// <summary>Drops Z.</summary>
        public static explicit operator Point2D(Point3D p)
        {
            return new Point2D(p.X, p.Y);
        }
    }

    /// <summary>A 3D vector.</summary>
    public partial class Vector3D : Point3D
    {
        public Vector3D()
        {
        }

        public Vector3D(double x, double y, double z) : base(x, y, z)
        {
        }

        /// <summary>The vector from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public Vector3D(Point3D from, Point3D to) : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z)
        {
        }

        /// <summary>The (not normalized) normal of the triangle p1, p2, p3: (p2 - p1) x (p3 - p1).</summary>
        public Vector3D(Point3D p1, Point3D p2, Point3D p3)
        {
            Vector3D n = Cross(new Vector3D(p1, p2), new Vector3D(p1, p3));
            X = n.X;
            Y = n.Y;
            Z = n.Z;
        }

        public static Vector3D AxisX => new Vector3D(1, 0, 0);
        public static Vector3D AxisY => new Vector3D(0, 1, 0);
        public static Vector3D AxisZ => new Vector3D(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool IsZero => X == 0 && Y == 0 && Z == 0;

        /// <summary>Scales to unit length; returns false (and leaves the vector) when its length is zero.</summary>
        public bool Normalize()
        {
            double len = Length;
            if (len == 0 || double.IsNaN(len))
            {
                return false;
            }
            X /= len;
            Y /= len;
            Z /= len;
            return true;
        }

        public void Negate()
        {
            X = -X;
            Y = -Y;
            Z = -Z;
        }

        public static double Dot(Point3D a, Point3D b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3D Cross(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        /// <summary>The angle between the two vectors in radians, in [0, pi].</summary>
        public static double AngleBetween(Vector3D a, Vector3D b)
        {
            return Math.Atan2(Cross(a, b).Length, Dot(a, b));
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        /// <summary>Drops Z.</summary>
        public static explicit operator Vector2D(Vector3D v)
        {
            return new Vector2D(v.X, v.Y);
        }

        public static Vector3D operator *(double s, Vector3D a)
        {
            return new Vector3D(s * a.X, s * a.Y, s * a.Z);
        }

    }

    /// <summary>A 2D point with exact coordinate equality.</summary>
    public partial class Point2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>A new point at (0, 0).</summary>
        public static Point2D Origin => new Point2D(0, 0);

        internal double DistanceTo(Point2D other)
        {
            double dx = X - other.X, dy = Y - other.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public override bool Equals(object obj)
        {
            return obj is Point2D p && p.X == X && p.Y == Y;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return X.GetHashCode() * 397 ^ Y.GetHashCode();
            }
        }

        /// <summary>"X, Y" in the current culture.</summary>
        public override string ToString()
        {
            return X + ", " + Y;
        }

        public static bool operator ==(Point2D a, Point2D b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (a is null || b is null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(Point2D a, Point2D b)
        {
            return !(a == b);
        }

        public static Point2D operator +(Point2D a, Vector2D b)
        {
            return new Point2D(a.X + b.X, a.Y + b.Y);
        }
    }

    /// <summary>A 2D vector.</summary>
    public partial class Vector2D : Point2D
    {
        public Vector2D(double x, double y) : base(x, y)
        {
        }

        internal double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>Scales to unit length; returns false when the length is zero.</summary>
        public bool Normalize()
        {
            double len = Length;
            if (len == 0 || double.IsNaN(len))
            {
                return false;
            }
            X /= len;
            Y /= len;
            return true;
        }

        /// <summary>The counter-clockwise angle from <paramref name="a"/> to <paramref name="b"/> in radians, in (-pi, pi].</summary>
        public static double SignedAngleBetween(Vector2D a, Vector2D b)
        {
            return Math.Atan2(a.X * b.Y - a.Y * b.X, a.X * b.X + a.Y * b.Y);
        }
    }

    /// <summary>A triangle given by three vertex indices. Equal when the three indices are equal.</summary>
    public partial class IndexTriangle : ICloneable
    {
        public int V1 { get; set; }
        public int V2 { get; set; }
        public int V3 { get; set; }

        public IndexTriangle()
        {
        }

        public IndexTriangle(int v1, int v2, int v3)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return obj is IndexTriangle t && t.V1 == V1 && t.V2 == V2 && t.V3 == V3;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (V1 * 397 ^ V2) * 397 ^ V3;
            }
        }
    }

    /// <summary>An edge given by two vertex indices.</summary>
    public partial class IndexLine
    {
        public int V1 { get; set; }
        public int V2 { get; set; }

        internal IndexLine(int v1, int v2)
        {
            V1 = v1;
            V2 = v2;
        }
    }

    /// <summary>Coefficients of the plane equation X*x + Y*y + Z*z + D = 0, with (X, Y, Z) the unit normal.</summary>
    public partial class PlaneEquation
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double D { get; set; }

        public PlaneEquation(double x, double y, double z, double d)
        {
            X = x;
            Y = y;
            Z = z;
            D = d;
        }

        public double[] ToArray()
        {
            return new[] { X, Y, Z, D };
        }
    }

    /// <summary>
    /// A plane with an origin and an orthonormal frame (AxisX, AxisY in the plane, AxisZ the normal).
    /// </summary>
    public partial class Plane
    {
        public Point3D Origin { get; private set; }
        public Vector3D AxisX { get; private set; }
        public Vector3D AxisY { get; private set; }
        public Vector3D AxisZ { get; private set; }

        /// <summary>The plane through <paramref name="origin"/> with the given normal; the in-plane axes follow the arbitrary-axis rule.</summary>
        public Plane(Point3D origin, Vector3D normal)
        {
            Vector3D z = new Vector3D(normal.X, normal.Y, normal.Z);
            z.Normalize();
            Vector3D x = Math.Abs(z.X) < 1.0 / 64 && Math.Abs(z.Y) < 1.0 / 64
                ? Vector3D.Cross(Vector3D.AxisY, z)
                : Vector3D.Cross(Vector3D.AxisZ, z);
            x.Normalize();
            Set(origin, x, Vector3D.Cross(z, x), z);
        }

        /// <summary>The plane through three points: origin p1, X axis towards p2, normal (p2 - p1) x (p3 - p1).</summary>
        public Plane(Point3D p1, Point3D p2, Point3D p3)
        {
            Vector3D x = new Vector3D(p1, p2);
            x.Normalize();
            Vector3D z = new Vector3D(p1, p2, p3);
            z.Normalize();
            Set(p1, x, Vector3D.Cross(z, x), z);
        }

        /// <summary>The plane a*x + b*y + c*z + d = 0 from the coefficients { a, b, c, d }.</summary>
        public Plane(double[] equation)
            : this(PointFromEquation(equation), new Vector3D(equation[0], equation[1], equation[2]))
        {
        }

        private static Point3D PointFromEquation(double[] e)
        {
            double n2 = e[0] * e[0] + e[1] * e[1] + e[2] * e[2];
            return new Point3D(-e[3] * e[0] / n2, -e[3] * e[1] / n2, -e[3] * e[2] / n2);
        }

        private void Set(Point3D origin, Vector3D x, Vector3D y, Vector3D z)
        {
            Origin = new Point3D(origin.X, origin.Y, origin.Z);
            AxisX = x;
            AxisY = y;
            AxisZ = z;
        }

        public PlaneEquation Equation =>
            new PlaneEquation(AxisZ.X, AxisZ.Y, AxisZ.Z, -(AxisZ.X * Origin.X + AxisZ.Y * Origin.Y + AxisZ.Z * Origin.Z));

        /// <summary>The in-plane coordinates of the orthogonal projection of <paramref name="p"/>.</summary>
        public Point2D Project(Point3D p)
        {
            Vector3D d = new Vector3D(Origin, p);
            return new Point2D(Vector3D.Dot(d, AxisX), Vector3D.Dot(d, AxisY));
        }

        /// <summary>The 3D point at in-plane coordinates <paramref name="p"/>.</summary>
        public Point3D PointAt(Point2D p)
        {
            return new Point3D(
                Origin.X + p.X * AxisX.X + p.Y * AxisY.X,
                Origin.Y + p.X * AxisX.Y + p.Y * AxisY.Y,
                Origin.Z + p.X * AxisX.Z + p.Y * AxisY.Z);
        }

        /// <summary>Signed distance from the plane along the normal.</summary>
        internal double DistanceTo(Point3D p)
        {
            return Vector3D.Dot(new Vector3D(Origin, p), AxisZ);
        }

        /// <summary>Moves the plane: the origin as a point, the axes as directions (no translation).</summary>
        public void TransformBy(Transformation t)
        {
            Point3D o = (Point3D)Origin.Clone();
            o.TransformBy(t);
            Vector3D x = Direction(t, AxisX);
            Vector3D y = Direction(t, AxisY);
            Vector3D z = Vector3D.Cross(x, y);
            z.Normalize();
            Set(o, x, y, z);
        }

        private static Vector3D Direction(Transformation t, Vector3D v)
        {
            t.ApplyToDirection(v.X, v.Y, v.Z, out double x, out double y, out double z);
            var d = new Vector3D(x, y, z);
            d.Normalize();
            return d;
        }
    }

    /// <summary>An affine transformation held as a 4x4 matrix acting on column vectors (x, y, z, 1).</summary>
    public partial class Transformation : ICloneable
    {
        protected double[,] _m;

        /// <summary>The identity.</summary>
        public Transformation()
        {
            _m = Matrix.Identity4();
        }

        /// <summary>A transformation from a 4x4 matrix, m[row, column].</summary>
        public Transformation(double[,] matrix)
        {
            _m = (double[,])matrix.Clone();
        }

        /// <summary>Inverts the matrix in place; throws when it is singular.</summary>
        public void Invert()
        {
            _m = Matrix.Inverse4(_m);
        }

        public virtual object Clone()
        {
            Transformation t = (Transformation)MemberwiseClone();
            t._m = (double[,])_m.Clone();
            return t;
        }

        /// <summary>Transforms a point.</summary>
        internal void Apply(double x, double y, double z, out double rx, out double ry, out double rz)
        {
            rx = _m[0, 0] * x + _m[0, 1] * y + _m[0, 2] * z + _m[0, 3];
            ry = _m[1, 0] * x + _m[1, 1] * y + _m[1, 2] * z + _m[1, 3];
            rz = _m[2, 0] * x + _m[2, 1] * y + _m[2, 2] * z + _m[2, 3];
            double w = _m[3, 0] * x + _m[3, 1] * y + _m[3, 2] * z + _m[3, 3];
            if (w != 1 && w != 0)
            {
                rx /= w;
                ry /= w;
                rz /= w;
            }
        }

        /// <summary>Transforms a direction (no translation).</summary>
        internal void ApplyToDirection(double x, double y, double z, out double rx, out double ry, out double rz)
        {
            rx = _m[0, 0] * x + _m[0, 1] * y + _m[0, 2] * z;
            ry = _m[1, 0] * x + _m[1, 1] * y + _m[1, 2] * z;
            rz = _m[2, 0] * x + _m[2, 1] * y + _m[2, 2] * z;
        }
    }

    /// <summary>A rotation by an angle (radians, right-handed) about an axis through a center.</summary>
    public partial class Rotation : Transformation
    {
        public Rotation(double angle, Vector3D axis, Point3D center)
        {
            Vector3D u = new Vector3D(axis.X, axis.Y, axis.Z);
            u.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            double[,] r =
            {
                { t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0 },
                { t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0 },
                { t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0 },
                { 0, 0, 0, 1 },
            };
            // Translation so the center stays fixed: p' = R (p - c) + c.
            for (int i = 0; i < 3; i++)
            {
                r[i, 3] = (i == 0 ? center.X : i == 1 ? center.Y : center.Z)
                    - (r[i, 0] * center.X + r[i, 1] * center.Y + r[i, 2] * center.Z);
            }
            _m = r;
        }
    }

    /// <summary>Plain 4x4 matrix helpers on double[4, 4] (row, column).</summary>
    public static partial class Matrix
    {
        internal static double[,] Identity4()
        {
            return new double[4, 4] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };
        }

        /// <summary>The 4x4 matrix times a 4-vector.</summary>
        public static double[] Multiply4x(double[,] m, double[] v)
        {
            double[] r = new double[4];
            for (int i = 0; i < 4; i++)
            {
                r[i] = m[i, 0] * v[0] + m[i, 1] * v[1] + m[i, 2] * v[2] + m[i, 3] * v[3];
            }
            return r;
        }

        /// <summary>The inverse by Gauss-Jordan elimination with partial pivoting; throws when singular.</summary>
        public static double[,] Inverse4(double[,] m)
        {
            double[,] a = (double[,])m.Clone();
            double[,] inv = Identity4();
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                {
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = r;
                    }
                }
                if (Math.Abs(a[pivot, col]) < 1e-300)
                {
                    throw new InvalidOperationException("The matrix is singular and cannot be inverted.");
                }
                if (pivot != col)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        double t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
                        t = inv[col, k]; inv[col, k] = inv[pivot, k]; inv[pivot, k] = t;
                    }
                }
                double d = a[col, col];
                for (int k = 0; k < 4; k++)
                {
                    a[col, k] /= d;
                    inv[col, k] /= d;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col)
                    {
                        continue;
                    }
                    double f = a[r, col];
                    if (f == 0)
                    {
                        continue;
                    }
                    for (int k = 0; k < 4; k++)
                    {
                        a[r, k] -= f * a[col, k];
                        inv[r, k] -= f * inv[col, k];
                    }
                }
            }
            return inv;
        }
    }
}
