/*
 * Writes the anchor and geotextile part of a compute file from the project's model graph, and
 * provides a point-value interpolator over a triangulated mesh. write_anchor_geometry splits the
 * bolt leaves into anchors and geotextiles. It writes one line per anchor start location, then a
 * UID table that maps those lines back to their nodes, then one line per geotextile.
 * BCInterpolator clones its point values, rotates them when their fitted plane is vertical, and
 * triangulates them. Interpolate_TINTriangulation then finds a triangle containing the query point
 * and uses barycentric weights, or falls back to linear interpolation along an edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using devDept.Eyeshot.Entities;
using devDept.Geometry;

using RFC;




namespace Slide3
{
    // ===================================================================== //

    public partial class Slide3DComputeFileWriter 
    {
        /*******************************************/

        #region Write helper functions
        
        /*******************************************/

        void write_anchor_geometry()
        {
            // Add writing 3D anchor and geotextile information
            List<SlideBoltGeometryNode> AnchorNodes = project.SlideModelGraph.getLeaves(false).OfType<SlideBoltGeometryNode>().ToList();
            // With no bolt leaves nothing is written, not even the section header or blank line.
            if (AnchorNodes.Count == 0)
                return;

            fw.WriteLine("anchors:");

            // Running 1-based line number shared by every start location of every non-geotextile
            // anchor, so it does not restart per node.
            int index = 1;

            // Geotextiles are collected here and written later in their own section, because their
            // geometry comes from two paths rather than start locations.
            List<SlideBoltGeometryNode> gtNodes = new List<SlideBoltGeometryNode>();

            foreach (var anchor in AnchorNodes)
            {
                // Bolt data is read only from the first stage's applied properties; a node without
                // an entry for that stage makes the indexer throw.
                var bolt_data = anchor.AppliedProperties[project.Stages[0]] as SlideBoltData;

                if (bolt_data.BoltType == BoltType.GEOTEXTILE_TYPE)
                {
                    gtNodes.Add(anchor);
                    continue;
                }

                // The material number is the 1-based position in usedAnchors of the entry whose ID
                // matches; if none matches, FindIndex gives -1 and the text becomes "anchor0".
                string material_str = " material: anchor"
                    + (usedAnchors.FindIndex(b => ((PropertyData)b).ID == ((PropertyData)bolt_data).ID) + 1).ToString();

                // Add additional information for RSPiles
                bool isRSPile = bolt_data.BoltType == BoltType.RSPILE_TYPE;
                // The rotation is read for every anchor but appended only for RSPile types.
                double rot = anchor.SlideBoltAppProps.RSPileRotation;

                // A node with several start locations produces several lines. All of them get the
                // same material, each with its own end from GetEndLocation.
                for (int iloc = 0; iloc < anchor.StartLocations.Count; iloc++)
                {
                    // Write Start and end
                    Point3D start_pt = anchor.StartLocations[iloc] + project.GeomGraph.GlobalOffset;
                    // Both ends are shifted by the geometry graph's GlobalOffset, so written
                    // coordinates are global rather than graph-local.
                    Point3D end_pt = anchor.GetEndLocation(iloc) + project.GeomGraph.GlobalOffset;

                    string line_str = index.ToString() + " x1: " + start_pt.X.ToString() + " y1: " + start_pt.Y.ToString() + " z1: " + start_pt.Z.ToString();
                    line_str += " x2: " + end_pt.X.ToString() + " y2: " + end_pt.Y.ToString() + " z2: " + end_pt.Z.ToString();

                    if (isRSPile)
                        line_str += " rspile_rotation: " + rot.ToString();

                    line_str += material_str;

                    fw.WriteLine(line_str);

                    index += 1;

                }
            }

            // Geotextile nodes are dropped from the list here, after the anchor lines are written,
            // so the UID table below counts and lists only true anchors.
            foreach (var gtNode in gtNodes)
            {
                AnchorNodes.Remove(gtNode);
            }

            fw.WriteLine("");

            fw.WriteLine("anchor UIDs:");
            int num_anchors = AnchorNodes.Count;
            // num is the count of anchor nodes, not of written anchor lines; a node with several
            // start locations adds one here but several lines above.
            fw.WriteLine(" num: " + num_anchors.ToString());

            int node_index = 1;
            foreach (var anchor in AnchorNodes)
            {
                fw.WriteLine(" " + node_index.ToString() + ": " + anchor.StartLocations.Count.ToString() + ", " + anchor.UID);
                node_index += 1;
            }

            fw.WriteLine("");

            // Write 3D geotextile information
            if (gtNodes.Count > 0)
            {
                // Geotextile lines use their own index that restarts at 1, independent of the
                // anchor numbering.
                fw.WriteLine("geotextiles:");

                index = 1;
                foreach (var gtNode in gtNodes)
                {   
                    // Unlike the anchor case, the material below is found with IndexOf on the bolt
                    // data object itself rather than by matching IDs.
                    var bolt_data = gtNode.AppliedProperties[project.Stages[0]] as SlideBoltData;
                    
                    // Points 1 and 2 are the primary path's ends and points 3 and 4 the secondary
                    // path's, all shifted by the same GlobalOffset as the anchors.
                    Point3D start1_pt = gtNode.BoltAppProps.PrimaryPath.StartPoint + project.GeomGraph.GlobalOffset;
                    Point3D end1_pt = gtNode.BoltAppProps.PrimaryPath.EndPoint + project.GeomGraph.GlobalOffset;
                    Point3D start2_pt = gtNode.BoltAppProps.SecondaryPath.StartPoint + project.GeomGraph.GlobalOffset;
                    Point3D end2_pt = gtNode.BoltAppProps.SecondaryPath.EndPoint + project.GeomGraph.GlobalOffset;
                    
                    // Material
                    var material_str = " material: anchor"
                        + (usedAnchors.IndexOf(bolt_data) + 1).ToString();

                    // Start and End Points
                    string line_str = index.ToString() + " x1: " + start1_pt.X.ToString() + " y1: " + start1_pt.Y.ToString() + " z1: " + start1_pt.Z.ToString();
                    line_str += " x2: " + end1_pt.X.ToString() + " y2: " + end1_pt.Y.ToString() + " z2: " + end1_pt.Z.ToString();
                    line_str += " x3: " + start2_pt.X.ToString() + " y3: " + start2_pt.Y.ToString() + " z3: " + start2_pt.Z.ToString();
                    line_str += " x4: " + end2_pt.X.ToString() + " y4: " + end2_pt.Y.ToString() + " z4: " + end2_pt.Z.ToString();

                    // Anchored segments of GT
                    line_str += " is_anchored: [" + (gtNode.SlideBoltAppProps.GeoTextAnchoredSeg1?1:0).ToString();
                    // Four segment flags are written as 0/1 in a bracketed list, in segment order
                    // 1 to 4.
                    line_str += "," + (gtNode.SlideBoltAppProps.GeoTextAnchoredSeg2?1:0).ToString();
                    line_str += "," + (gtNode.SlideBoltAppProps.GeoTextAnchoredSeg3?1:0).ToString();
                    line_str += "," + (gtNode.SlideBoltAppProps.GeoTextAnchoredSeg4?1:0).ToString() + "]";

                    line_str += material_str;

                    fw.WriteLine(line_str);

                    index += 1;
                }
            }

            fw.WriteLine("");
        }

        #endregion

        /*******************************************/

        #region Interpolation types

        private enum InterpolationType2D : int
        {
            /// <summary>
            /// Explicit integer values; the 2D set has a -1 entry for no method, which the 3D set
            /// lacks.
            /// </summary>
            SL2D_NOMETHOD = -1,
            SL2D_THINPLATESPLINE = 0,
            SL2D_CHUGH = 1,
            SL2D_ORIGINALCHUGH = 2,
            SL2D_TINTRIANGULATION = 3,
            SL2D_INVERSEDISTANCE = 4,
            SL2D_LINEARBYELEVATION = 5,
            SL2D_KRIGING = 6,
            SL2D_HYBRID = 7,
        }

        /// <summary>
        /// The 3D codes are a separate numbering, so equal integers in the two enums name different
        /// methods.
        /// </summary>
        private enum InterpolationType3D : int
        {
            SL3D_THIN_PLATE_SPLINE = 0,
            SL3D_HARDYS_MULTIQUADRIC = 1,
            SL3D_INVERSE_DISTANCE = 2,
            SL3D_KRIGING = 3,
            SL3D_HYBRID = 4,
        }

        #endregion
    }

    /*******************************************/

    #region 2D Interpolation Object

    // This class is a built-in implementation of the TIN. Involves custom code.
    // This class also accepts 3D points if they lie in a plane, and rotates itself into the XY plane
    public class BCInterpolator
    {
        // Fields/Properties
        public Mesh triMesh;
        /// <summary>
        /// Holds cloned input points, rotated when isRotated is set, each paired with its value.
        /// Lookups by mesh vertex rely on the triangulation's vertices comparing equal to these
        /// keys.
        /// </summary>
        Dictionary<Point3D, double> point_to_value;
        /// <summary>
        /// Set only when Initialize found the fitted plane to be vertical; rotation is meaningful
        /// only while this is true.
        /// </summary>
        bool isRotated;
        /// <summary>
        /// Applied both to the stored points and to every query point, so queries are evaluated in
        /// the same frame as the mesh.
        /// </summary>
        Rotation rotation;

        // ---------------------------- //

        // Methods 

        // --- Constructors --- //

        public BCInterpolator() { }

        public BCInterpolator(Dictionary<Point3D, double> input_point_to_value)
        {
            // Builds the mesh at once. The parameterless constructor leaves the object unusable
            // until Initialize is called.
            Initialize(input_point_to_value);
        }

        // -------------------- //

        public void Initialize(Dictionary<Point3D, double> input_point_to_value)
        {
            // Points are cloned before storing so the later in-place TransformBy never moves the
            // caller's points.
            point_to_value = new Dictionary<Point3D, double>();

            // Clone the input points
            foreach (var entry in input_point_to_value)
                point_to_value.Add(entry.Key.Clone() as Point3D, entry.Value);

            // With fewer than three points no triangle exists; the method returns before rotating
            // or meshing, and Interpolate then always reports failure.
            if (point_to_value.Count() < 3)
                return;

            var input_pts = point_to_value.Keys.ToList();

            // Rotate points into XY plane if they are co-planar
            isRotated = false;

            // The plane is fitted through all points, so its normal is used as the data's normal
            // even if the points are not exactly coplanar.
            Plane fit_plane = Utility.FitPlane(input_pts);

            Vector3D current_normal = fit_plane.AxisZ;
            current_normal.Normalize();

            Vector3D target_normal = new Vector3D(0, 0, 1);

            // 1.490116119385e-08 is the square root of double machine epsilon. The dot product
            // with +Z is near zero only when the fitted normal is horizontal, meaning a vertical
            // plane. Only that case is rotated, since such points would collapse onto a line in
            // XY.
            if (Math.Abs(Vector3D.Dot(target_normal, current_normal)) < 1.490116119385e-08)
            {
                isRotated = true;

                // The cross product of +Z and the normal is perpendicular to both, so rotating by
                // the angle between them about it carries the normal onto +Z.
                Vector3D rotation_axis = Vector3D.Cross(target_normal, current_normal);

                // Rotating about a stored point keeps the data near its original location instead
                // of swinging it about the origin.
                Point3D rotationCenter = point_to_value.First().Key.Clone() as Point3D;

                double angle = Vector3D.AngleBetween(target_normal, current_normal);

                rotation = new Rotation(angle, rotation_axis, rotationCenter);

                // Keys are copied to a list because the loop removes and re-adds entries, and
                // changing a dictionary while enumerating it throws.
                var keys = point_to_value.Keys.ToList();

                foreach (var entry in keys)
                {
                    // Each point is re-keyed because its coordinates change, so the old key could
                    // no longer find the value.
                    double temp_val = point_to_value[entry];

                    Point3D temp_pt = entry.Clone() as Point3D;

                    // Delete the point
                    point_to_value.Remove(entry);

                    // Transform
                    temp_pt.TransformBy(rotation);

                    // Add it back
                    point_to_value.Add(temp_pt, temp_val);
                }

                // The list is rebuilt so triangulation uses the rotated points, not the
                // pre-rotation ones captured earlier.
                input_pts = point_to_value.Keys.ToList();
            }

            // ---------- End Rotation ---------- //

            // Create the TIN
            triMesh = input_pts.Triangulate(Mesh.natureType.Smooth);

            // Triangulate can yield null; triMesh then stays null and every interpolation call
            // returns false.
            if (triMesh != null)
                triMesh.Regen(0);
        }


        /// <summary>
        /// User the current triangulation (no rebuild) to interpolated the stored points
        /// TIN Triangulations must have already been built with <see cref="Initialize"/>
        /// </summary>
        /// <param name="testPoint">Point to Interpolate. Point is transformed automatically.</param>
        /// <param name="epsilon">Optional parameter. If positive, is used as the interpolation tolerance.</param>
        /// <param name="interpolatedValue">Properly initialized C# double.</param>
        /// <returns>True if test point is influenced by set of found points.</returns>
        public bool Interpolate_TINTriangulation(Point3D testPoint, out double interpolatedValue, double epsilon = -1)
        {
            // On any failure the method returns false with interpolatedValue left at
            // double.MaxValue.
            bool status = false;

            interpolatedValue = double.MaxValue;

            // Also guards against calling before Initialize built a mesh.
            if (point_to_value.Count() < 3 || triMesh == null)
                return status;

            // The query is cloned so the caller's point is not moved by the rotation.
            Point3D test_point = testPoint.Clone() as Point3D;

            if (isRotated)
                test_point.TransformBy(rotation);

            // Determine Tolerance for interpolation
            double tol = 0 < epsilon ? epsilon : Math.Sqrt(2.220446049250313e-16);

            // Diagonal of the mesh bounding box
            double diagonal_length = triMesh.BoxMin.DistanceTo(triMesh.BoxMax);

            // Bounding box test
            if (triMesh.BoxMin.X - tol <= test_point.X && test_point.X <= triMesh.BoxMax.X + tol
              && triMesh.BoxMin.Y - tol <= test_point.Y && test_point.Y <= triMesh.BoxMax.Y + tol
              && triMesh.BoxMin.Z - tol <= test_point.Z && test_point.Z <= triMesh.BoxMax.Z + tol)
            {
                // Check if point lies within a triangle (Entity or it's edges)
                for (int ind = 0; ind < triMesh.Triangles.Length; ind++)
                {
                    // Need all nodes of triangle
                    Point3D[] tri_pts = new Point3D[3];
                    // Triangle vertex indices are looked up in the mesh's own vertex array.
                    tri_pts[0] = triMesh.Vertices[triMesh.Triangles[ind].V1];
                    tri_pts[1] = triMesh.Vertices[triMesh.Triangles[ind].V2];
                    tri_pts[2] = triMesh.Vertices[triMesh.Triangles[ind].V3];

                    // Bounding box for the triangle
                    Point3D localMin = new Point3D(Math.Min(tri_pts[0].X, Math.Min(tri_pts[1].X, tri_pts[2].X)), Math.Min(tri_pts[0].Y, Math.Min(tri_pts[1].Y, tri_pts[2].Y)), Math.Min(tri_pts[0].Z, Math.Min(tri_pts[1].Z, tri_pts[2].Z)));
                    // A per-triangle box test, widened by tol, cheaply skips triangles before any
                    // plane projection is done.
                    Point3D localMax = new Point3D(Math.Max(tri_pts[0].X, Math.Max(tri_pts[1].X, tri_pts[2].X)), Math.Max(tri_pts[0].Y, Math.Max(tri_pts[1].Y, tri_pts[2].Y)), Math.Max(tri_pts[0].Z, Math.Max(tri_pts[1].Z, tri_pts[2].Z)));

                    if (localMin.X - tol <= test_point.X && test_point.X <= localMax.X + tol
                     && localMin.Y - tol <= test_point.Y && test_point.Y <= localMax.Y + tol
                     && localMin.Z - tol <= test_point.Z && test_point.Z <= localMax.Z + tol)
                    {

                        // A plane through the triangle's three vertices, used to test and project
                        // the query point.
                        Plane tri_plane = new Plane(tri_pts[0], tri_pts[1], tri_pts[2]);

                        // The point is projected to 2D plane coordinates; mapping it back and
                        // measuring the distance to the original tests whether it lies on the
                        // plane.
                        Point2D point_in_plane = tri_plane.Project(test_point);

                        // Check if in plane
                        if (tri_plane.PointAt(point_in_plane).DistanceTo(test_point) < tol)
                        {
                            // Interpolate in the triangle
                            Point2D[] tri_pts_in_plane = new Point2D[3];

                            // Vertices are projected into the same plane coordinates so the
                            // point-in-triangle test runs in 2D.
                            for (int i = 0; i < 3; ++i)
                                tri_pts_in_plane[i] = tri_plane.Project(tri_pts[i]);


                            // The first triangle found to contain the point decides the value;
                            // later triangles sharing an edge or vertex are never checked.
                            if (Utility.PointInTriangle(point_in_plane.X, point_in_plane.Y, tri_pts_in_plane[0].X, tri_pts_in_plane[0].Y, tri_pts_in_plane[1].X, tri_pts_in_plane[1].Y, tri_pts_in_plane[2].X, tri_pts_in_plane[2].Y))
                            {
                                // Exists within a triangle. Interpolate in triangle

                                // Get values
                                double[] tri_vals = new double[3];

                                // Values are fetched with the mesh vertices as keys. If a vertex
                                // does not match a stored key exactly, the indexer throws
                                // KeyNotFoundException.
                                for (int i = 0; i < 3; ++i)
                                    tri_vals[i] = point_to_value[tri_pts[i]];

                                interpolatedValue = interpolateInTri(tri_vals, tri_pts, test_point);

                                status = true;

                                break;// exit loop
                            }
                            else
                            {
                                // Not within a triangle, but within the plane. Check edges
                                for (int i = 0; i < 3; ++i)
                                {
                                    // Linear interpolation if it's on a triangle's edge
                                    if (Utility.IsPointOnSegment(point_in_plane, tri_pts_in_plane[i], tri_pts_in_plane[(i + 1) % 3], diagonal_length))
                                    {
                                        // Reached only for a point in the plane but outside the
                                        // triangle. Each edge i runs from vertex i to vertex
                                        // (i+1)%3, so the third edge wraps back to vertex 0.
                                        double[] tri_vals = new double[2];
                                        tri_vals[0] = point_to_value[tri_pts[i]];
                                        tri_vals[1] = point_to_value[tri_pts[(i + 1) % 3]];

                                        // Linear interpolation in the tri
                                        Point3D[] tri_edge_points = new Point3D[2];
                                        tri_edge_points[0] = tri_pts[i];
                                        tri_edge_points[1] = tri_pts[(i + 1) % 3];

                                        // The diagonal length passed to IsPointOnSegment above is
                                        // the whole mesh box's diagonal, not the edge's length.
                                        interpolatedValue = interpolateOnEdge(tri_vals, tri_edge_points, test_point);

                                        status = true;

                                        break; // exit loop
                                    }
                                }

                                // An edge match also leaves the triangle loop.
                                if (status)
                                    break;
                            }
                        }
                    }
                }
            }

            return status;
        }

        public static double interpolateInTri(double[] nodeVals, Point3D[] nodePts, Point3D location)
        {
            // Project points into the triangle's plane
            Point2D[] nodePtsProj = new Point2D[3];
            // Projection into the triangle's own plane lets a triangle in any 3D orientation use
            // 2D barycentric formulas.
            Plane trianglePlane = new Plane(nodePts[0], nodePts[1], nodePts[2]);
            for (int i = 0; i < 3; ++i)
                nodePtsProj[i] = trianglePlane.Project(nodePts[i]);

            Point2D locationProj = trianglePlane.Project(location);

            // Calculate the baricentric coordinates
            double[] lambda = new double[3];

            // Twice the signed area of the projected triangle; it is zero for a degenerate
            // triangle, which makes the weights infinite or NaN.
            double denom = (nodePtsProj[1].Y - nodePtsProj[2].Y) * (nodePtsProj[0].X - nodePtsProj[2].X) + (nodePtsProj[2].X - nodePtsProj[1].X) * (nodePtsProj[0].Y - nodePtsProj[2].Y);

            lambda[0] = ((nodePtsProj[1].Y - nodePtsProj[2].Y) * (locationProj.X - nodePtsProj[2].X) + (nodePtsProj[2].X - nodePtsProj[1].X) * (locationProj.Y - nodePtsProj[2].Y)) / denom;
            lambda[1] = ((nodePtsProj[2].Y - nodePtsProj[0].Y) * (locationProj.X - nodePtsProj[2].X) + (nodePtsProj[0].X - nodePtsProj[2].X) * (locationProj.Y - nodePtsProj[2].Y)) / denom;
            // Example with projected nodes (0,0), (1,0), (0,1) and location (0.25,0.25): denom is
            // 1, lambda is 0.5, 0.25 and 0.25. With node values 10, 20 and 30 the result is 5 + 5
            // + 7.5 = 17.5.
            lambda[2] = 1 - lambda[0] - lambda[1];

            double value = 0.0;

            // Interpolate
            for (int i = 0; i < 3; i++)
            {
                // Weights sum to 1, so a location on a node returns that node's value exactly.
                value += lambda[i] * nodeVals[i];
            }

            // Sometimes bounding box still allows for double.max to be passed
            if (!(double.MinValue < value && value < double.MaxValue))
                value = double.MaxValue;

            // NaN fails both comparisons and infinities fail one, so any non-finite result comes
            // back as double.MaxValue, matching the failure value.
            return value;
        }

        /// <summary>
        /// Linear interpolation along a segment, by the distance from the first node.
        /// </summary>
        public static double interpolateOnEdge(double[] nodeVals, Point3D[] nodePts, Point3D location)
        {
            // Calculate an interpolation based on length
            Point3D p1 = nodePts[0];
            double val1 = nodeVals[0];
            Point3D p2 = nodePts[1];
            double val2 = nodeVals[1];

            // e12's length is the segment length used as the divisor below.
            Vector3D e12 = new Vector3D(p1, p2);

            double value = double.MaxValue;

            // For an edge shorter than about 1.49e-8, dividing by its length would blow up, so the
            // two end values are averaged instead.
            if (e12.Length > -1.490116119385e-08 && e12.Length < 1.490116119385e-08)
                value = (val1 + val2) / 2.0;
            else
                value = (val2 - val1) / e12.Length * p1.DistanceTo(location) + val1;


            // Example: p1 at x=0 with value 2, p2 at x=4 with value 10, and the location at x=1
            // give (10-2)/4*1+2 = 4. The distance is unsigned, so a location beyond p1 on the far
            // side is treated as if it were toward p2.
            return value;
        }
    }

    #endregion
}
