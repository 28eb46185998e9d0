// Stand-in for the framework's support-results library (namespace RFC): bolt force diagrams read from results files.

using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace RFC
{
    /// <summary>
    /// The axial force along one support: its UID, end points and (distance from start, force) pairs.
    /// </summary>
    public class BoltForceDiagram
    {
        public string UID = "";
        public Point3D bolt_start = new Point3D();
        public Point3D bolt_end = new Point3D();
        public List<Tuple<double, double>> forces = new List<Tuple<double, double>>();

        /// <summary>
        /// Reads one record: UID, start and end point (three doubles each, less offset), a count n
        /// and n pairs (distance from start, force). False when the reader fails.
        /// </summary>
        public bool read(BinIdxReader reader, Vector3D offset)
        {
            try
            {
                reader.Read(out UID);
                bolt_start = ReadPoint(reader, offset);
                bolt_end = ReadPoint(reader, offset);
                int n;
                reader.Read(out n);
                forces = new List<Tuple<double, double>>(Math.Max(n, 0));
                for (int i = 0; i < n; i++)
                {
                    double distance, force;
                    reader.Read(out distance);
                    reader.Read(out force);
                    forces.Add(Tuple.Create(distance, force));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static Point3D ReadPoint(BinIdxReader reader, Vector3D offset)
        {
            double x, y, z;
            reader.Read(out x);
            reader.Read(out y);
            reader.Read(out z);
            return new Point3D(x - offset.X, y - offset.Y, z - offset.Z);
        }
    }

    /// <summary>
    /// The bolt force diagrams of a model and their assignment to the support nodes of the graph.
    /// </summary>
    public class BoltResults
    {
        /// <summary>Squared distance under which a diagram end matches a support end.</summary>
        private const double MatchToleranceSquared = 1.490116119385e-08;

        public List<BoltForceDiagram> bolt_force_diagrams = new List<BoltForceDiagram>();

        public BoltResults()
        {
        }

        /// <summary>
        /// Replaces the diagrams with those of the reader: a count, then that many diagram records.
        /// </summary>
        public void read_bolt_force_diagrams(BinIdxReader reader, Vector3D offset)
        {
            bolt_force_diagrams.Clear();
            int count;
            reader.Read(out count);
            for (int i = 0; i < count; i++)
            {
                var diagram = new BoltForceDiagram();
                if (!diagram.read(reader, offset))
                {
                    break;
                }
                bolt_force_diagrams.Add(diagram);
            }
        }

        /// <summary>
        /// For every support node that has diagrams here (same UID): clears its diagrams, attaches at
        /// each start location the first diagram whose both ends match, and updates its view.
        /// </summary>
        public void assign_bolt_force_diagram(CAD3DGraph graph)
        {
            foreach (var node in graph.Nodes.OfType<BoltForceDiagramGeometryNode>().ToList())
            {
                var mine = bolt_force_diagrams.Where(d => d.UID == node.UID).ToList();
                if (mine.Count == 0)
                {
                    continue;
                }
                node.ClearBoltForceDiagrams();
                for (int i = 0; i < node.StartLocations.Count; i++)
                {
                    Point3D start = node.StartLocations[i];
                    Point3D end = node.GetEndLocation(i);
                    var match = mine.FirstOrDefault(d => Point3D.DistanceSquared(start, d.bolt_start) < MatchToleranceSquared
                        && Point3D.DistanceSquared(end, d.bolt_end) < MatchToleranceSquared);
                    if (match != null)
                    {
                        node.AddNewBoltForceDiagram(start, match);
                    }
                }
                node.UpdateBoltForceDiagramView();
            }
        }
    }
}
