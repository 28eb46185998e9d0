using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Slide3.Functions
{
    public static class GeometryHelper
    {
        /// <summary>
        /// Share of the extent of the boundaries used as tolerance when maxDistance is not positive.
        /// </summary>
        private const double AUTOMATIC_TOLERANCE_FRACTION = 0.001;

        /// <summary>
        /// Simplifies each polyline of boundaries in place (Douglas-Peucker) so that no removed
        /// vertex lies farther than maxDistance from the simplified line. Vertices that belong to
        /// one of others, or to more than one boundary, and the end points are kept, so shared
        /// corners and junctions do not move. A maxDistance of 0 or less takes 0.1% of the
        /// diagonal of the boundaries' extent. A boundary whose simplification would collapse a
        /// closed ring or make a new segment cross a kept segment (its own, another boundary's or
        /// one of others) is left as it was, and false is returned; otherwise true.
        /// </summary>
        public static bool SimplifyBoundaries(ref List<List<Point>> boundaries, List<List<Point>> others, double maxDistance)
        {
            if (boundaries == null)
                return false;
            var fixedLines = (others ?? new List<List<Point>>()).Where(line => line != null).ToList();
            var lines = boundaries.Where(line => line != null).ToList();

            if (maxDistance <= 0)
            {
                var all = lines.SelectMany(line => line).ToList();
                if (all.Count == 0)
                    return true;
                double dx = all.Max(p => p.X) - all.Min(p => p.X);
                double dy = all.Max(p => p.Y) - all.Min(p => p.Y);
                maxDistance = AUTOMATIC_TOLERANCE_FRACTION * Math.Sqrt(dx * dx + dy * dy);
            }

            // Vertices that must stay: every vertex of others and every vertex used by two
            // boundaries.
            var kept = new HashSet<Point>(fixedLines.SelectMany(line => line));
            var owner = new Dictionary<Point, int>();
            for (int b = 0; b < lines.Count; b++)
            {
                foreach (var p in lines[b])
                {
                    if (owner.TryGetValue(p, out int first) && first != b)
                        kept.Add(p);
                    else
                        owner[p] = b;
                }
            }

            bool success = true;
            for (int b = 0; b < lines.Count; b++)
            {
                var line = lines[b];
                var keep = SimplifiedIndices(line, kept, maxDistance);
                var simplified = keep.Select(i => line[i]).ToList();
                bool closed = line.Count > 1 && line[0] == line[line.Count - 1];
                bool collapsed = closed ? simplified.Count < 4 : simplified.Count < 2;
                if (collapsed || AddsCrossing(line, keep, lines.Where((other, o) => o != b).Concat(fixedLines)))
                {
                    success = false;
                    continue;
                }
                lines[b] = simplified;
            }

            boundaries = lines;
            return success;
        }

        /// <summary>
        /// Indices of the vertices Douglas-Peucker keeps, in order. A closed line also keeps the
        /// vertex farthest from its start, so it is not measured against a zero-length chord.
        /// </summary>
        private static List<int> SimplifiedIndices(List<Point> line, HashSet<Point> kept, double tolerance)
        {
            int n = line.Count;
            var keep = new bool[n];
            for (int i = 0; i < n; i++)
                keep[i] = i == 0 || i == n - 1 || kept.Contains(line[i]);
            if (n > 2 && line[0] == line[n - 1])
            {
                int far = Enumerable.Range(1, n - 2).OrderByDescending(i => (line[i] - line[0]).LengthSquared).First();
                keep[far] = true;
            }

            int start = 0;
            for (int i = 1; i < n; i++)
            {
                if (keep[i])
                {
                    KeepFarthest(line, start, i, tolerance, keep);
                    start = i;
                }
            }
            return Enumerable.Range(0, n).Where(i => keep[i]).ToList();
        }

        private static void KeepFarthest(List<Point> line, int first, int last, double tolerance, bool[] keep)
        {
            if (last - first < 2)
                return;
            int far = -1;
            double farDistance = tolerance;
            for (int i = first + 1; i < last; i++)
            {
                double d = DistanceToSegment(line[i], line[first], line[last]);
                if (d > farDistance)
                {
                    far = i;
                    farDistance = d;
                }
            }
            if (far < 0)
                return;
            keep[far] = true;
            KeepFarthest(line, first, far, tolerance, keep);
            KeepFarthest(line, far, last, tolerance, keep);
        }

        private static double DistanceToSegment(Point p, Point a, Point b)
        {
            Vector ab = b - a;
            double lengthSquared = ab.LengthSquared;
            double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, Vector.Multiply(p - a, ab) / lengthSquared));
            return (p - (a + t * ab)).Length;
        }

        /// <summary>
        /// True when a segment that skips vertices properly crosses another segment of the
        /// simplified line or of the other lines. Touching and overlapping are not crossings.
        /// </summary>
        private static bool AddsCrossing(List<Point> line, List<int> keep, IEnumerable<List<Point>> otherLines)
        {
            var segments = new List<Tuple<Point, Point>>();
            for (int k = 1; k < keep.Count; k++)
                segments.Add(Tuple.Create(line[keep[k - 1]], line[keep[k]]));
            var obstacles = otherLines
                .SelectMany(other => other.Zip(other.Skip(1), (a, b) => Tuple.Create(a, b)))
                .ToList();

            for (int k = 1; k < keep.Count; k++)
            {
                if (keep[k] - keep[k - 1] < 2)
                    continue;
                var segment = segments[k - 1];
                if (obstacles.Any(o => Crosses(segment, o)) || segments.Any(s => Crosses(segment, s)))
                    return true;
            }
            return false;
        }

        private static bool Crosses(Tuple<Point, Point> s, Tuple<Point, Point> t)
        {
            double d1 = Cross(s.Item1, s.Item2, t.Item1);
            double d2 = Cross(s.Item1, s.Item2, t.Item2);
            double d3 = Cross(t.Item1, t.Item2, s.Item1);
            double d4 = Cross(t.Item1, t.Item2, s.Item2);
            return d1 * d2 < 0 && d3 * d4 < 0;
        }

        private static double Cross(Point a, Point b, Point c)
        {
            return Vector.CrossProduct(b - a, c - a);
        }
    }
}
