// Stand-in for the outside library namespace RFCInterpolation: scattered-data interpolation (thin plate spline and inverse distance) written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using RFC;

namespace RFCInterpolation
{
    /// <summary>The vertical plane a 2D data set lies in. XZ (x and elevation) is 0, YZ is 1.</summary>
    public enum Plane2DType
    {
        XZ = 0,
        YZ = 1,
        XZplane = XZ,
        ON_X_AXIS = XZ,
    }

    /// <summary>Interpolation methods for scattered data.</summary>
    public enum RFCInterpolationType
    {
        InverseDistance = 2,
        ThinPlateSpline = 3,
        OrdinaryKriging = 5,
    }

    /// <summary>A data point: location and value.</summary>
    public partial class InterpolationPoint3DData
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Value { get; set; }

        public InterpolationPoint3DData(double x, double y, double z, double value)
        {
            X = x;
            Y = y;
            Z = z;
            Value = value;
        }
    }

    /// <summary>
    /// Interpolates scattered values. 3D data uses (x, y, z); 2D data uses the two coordinates of
    /// its plane (x or y, and z). ThinPlateSpline fits a polyharmonic spline (r^2 log r in 2D, r in
    /// 3D) with a linear term; every other method uses inverse distance weighting (power 2).
    /// Coordinates are scaled by the model box so the fit is well conditioned.
    /// </summary>
    public partial class Interpolator
    {
        /// <summary>Thrown when no value can be interpolated (no data, or a singular fit).</summary>
        public class InterpolationFailedException : Exception
        {
            public InterpolationFailedException(string message) : base(message)
            {
            }
        }

        private readonly bool _is3D;
        private readonly Plane2DType _plane;
        private readonly RFCInterpolationType _method;
        private readonly double[] _min;
        private readonly double[] _scale;
        private double[][] _points = new double[0][];
        private double[] _values = new double[0];
        private double[] _weights;
        private bool _singular;

        public Interpolator(bool is3D, Plane2DType plane, RFCInterpolationType method, Point3D boxMin, Point3D boxMax)
        {
            _is3D = is3D;
            _plane = plane;
            _method = method;
            Point3D lo = boxMin ?? new Point3D(0, 0, 0), hi = boxMax ?? new Point3D(1, 1, 1);
            _min = Coordinates(lo.X, lo.Y, lo.Z, false);
            double[] max = Coordinates(hi.X, hi.Y, hi.Z, false);
            double size = _min.Select((m, i) => max[i] - m).Max();
            _scale = _min.Select(m => size > 0 ? 1 / size : 1.0).ToArray();
        }

        public void InitializeInterpolation(List<InterpolationPoint3DData> points)
        {
            Initialize(points.Select(p => Coordinates(p.X, p.Y, p.Z, true)).ToArray(), points.Select(p => p.Value).ToArray());
        }

        public void InitializeInterpolation(List<InterpolationPoint> points)
        {
            Initialize(points.Select(p => Coordinates(p.X, p.Y, p.Z, true)).ToArray(), points.Select(p => p.CommonValue).ToArray());
        }

        /// <summary>The interpolated value at <paramref name="point"/>.</summary>
        public double InterpolateAtPoint(Point3D point)
        {
            if (_points.Length == 0)
            {
                throw new InterpolationFailedException("No data points to interpolate from.");
            }
            if (_singular)
            {
                throw new InterpolationFailedException("The interpolation system is singular.");
            }
            double[] x = Coordinates(point.X, point.Y, point.Z, true);
            if (_weights != null)
            {
                int n = _points.Length, d = x.Length;
                double s = _weights[n];
                for (int k = 0; k < d; k++)
                {
                    s += _weights[n + 1 + k] * x[k];
                }
                for (int i = 0; i < n; i++)
                {
                    s += _weights[i] * Kernel(Distance(x, _points[i]));
                }
                return s;
            }
            double num = 0, den = 0;
            for (int i = 0; i < _points.Length; i++)
            {
                double r2 = Distance(x, _points[i]);
                r2 *= r2;
                if (r2 == 0)
                {
                    return _values[i];
                }
                num += _values[i] / r2;
                den += 1 / r2;
            }
            return num / den;
        }

        private void Initialize(double[][] points, double[] values)
        {
            _points = points;
            _values = values;
            _weights = null;
            _singular = false;
            if (_method != RFCInterpolationType.ThinPlateSpline || points.Length == 0)
            {
                return;
            }
            // Solve [K P; P^T 0] [w; a] = [values; 0].
            int n = points.Length, d = points[0].Length, size = n + 1 + d;
            var a = new double[size, size];
            var b = new double[size];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    a[i, j] = Kernel(Distance(points[i], points[j]));
                }
                a[i, n] = a[n, i] = 1;
                for (int k = 0; k < d; k++)
                {
                    a[i, n + 1 + k] = a[n + 1 + k, i] = points[i][k];
                }
                b[i] = values[i];
            }
            _weights = Solve(a, b);
            _singular = _weights == null;
        }

        private double Kernel(double r)
        {
            if (_is3D)
            {
                return r;
            }
            return r == 0 ? 0 : r * r * Math.Log(r);
        }

        /// <summary>The scaled coordinates used for interpolation (two for 2D data, three for 3D).</summary>
        private double[] Coordinates(double x, double y, double z, bool scaled)
        {
            double[] c = _is3D ? new[] { x, y, z } : new[] { _plane == Plane2DType.YZ ? y : x, z };
            if (scaled)
            {
                for (int i = 0; i < c.Length; i++)
                {
                    c[i] = (c[i] - _min[i]) * _scale[i];
                }
            }
            return c;
        }

        private static double Distance(double[] a, double[] b)
        {
            double s = 0;
            for (int i = 0; i < a.Length; i++)
            {
                s += (a[i] - b[i]) * (a[i] - b[i]);
            }
            return Math.Sqrt(s);
        }

        /// <summary>Gaussian elimination with partial pivoting; null when singular.</summary>
        private static double[] Solve(double[,] a, double[] b)
        {
            int n = b.Length;
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < n; r++)
                {
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = r;
                    }
                }
                if (Math.Abs(a[pivot, col]) < 1e-12)
                {
                    return null;
                }
                for (int k = 0; k < n; k++)
                {
                    (a[col, k], a[pivot, k]) = (a[pivot, k], a[col, k]);
                }
                (b[col], b[pivot]) = (b[pivot], b[col]);
                for (int r = col + 1; r < n; r++)
                {
                    double f = a[r, col] / a[col, col];
                    for (int k = col; k < n; k++)
                    {
                        a[r, k] -= f * a[col, k];
                    }
                    b[r] -= f * b[col];
                }
            }
            var x = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double s = b[r];
                for (int k = r + 1; k < n; k++)
                {
                    s -= a[r, k] * x[k];
                }
                x[r] = s / a[r, r];
            }
            return x;
        }
    }
}
