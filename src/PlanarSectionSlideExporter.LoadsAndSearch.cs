/*
 * Writes the anchor, load, slope-limit, surface, grid, search-option, material random-variable and
 * interface sections of a plain-text export, each as a heading line followed by records. Every
 * Write method takes the shared SimpleFileWriter and appends its block. It returns true to go on,
 * or false after setting FailureReason so the caller can stop. Loads are cut from 3D model
 * geometry by the section plane, their directions are mapped into the plane's axes to give an
 * angle, and their end points are moved into 2D world space, with curve loads interpolated by
 * GetMagnitudeAtPoint. The grid block comes from the slope outline through FindToeAndCrest and
 * then AutoGrid, which read vertices by 1-based id from a UniqueVertexDictionary. Records are
 * numbered from 1 within a section and get a fresh GUID on every call, so two exports of the same
 * model differ in their GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RFC;
using System.Windows;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Point = System.Windows.Point;

namespace Slide3
{
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        /// <summary>
        /// Writes one "anchors:" record per tuple whose node is a bolt geometry node with a bolt
        /// operation parent and a bolt property. Other tuples are skipped without using up a
        /// number, so record numbers stay consecutive. A null list sets FailureReason and returns
        /// false, while an empty list still writes the heading and a blank line.
        /// </summary>
        private bool WriteAnchors(SimpleFileWriter fileWriter, List<Tuple<GeometryNode, List<Point>>> anchors)
        {
            if (anchors != null)
            {
                // The bolt library is copied as bolt data so each anchor's material name can be
                // built from its property's position in this list.
                List<SlideBoltData> lstPropBolts = new List<SlideBoltData>(_project.BoltPropsLibrary.Cast<SlideBoltData>());

                fileWriter.WriteLine("anchors:");
                int anchorNum = 1;
                foreach (Tuple<GeometryNode, List<Point>> anchor in anchors)
                {
                    // Each cast may give null, and the ?. chain carries that null forward, so the
                    // single test below rejects a tuple that fails at any step.
                    SlideBoltGeometryNode boltNode = anchor.Item1 as SlideBoltGeometryNode;
                    SlideBoltOperationNode boltOpNode = boltNode?.ParentOperation as SlideBoltOperationNode;
                    SlideBoltData boltProp = boltOpNode?.AppliedProperty as SlideBoltData;

                    if (boltNode != null && boltOpNode != null && boltProp != null)
                    {
                        fileWriter.Write("  " + anchorNum);
                        // Only the first and last points of the anchor's point list are written as
                        // its two ends; points between them are not exported.
                        fileWriter.Write(" x1: " + anchor.Item2.First().X);
                        fileWriter.Write(" y1: " + anchor.Item2.First().Y);
                        fileWriter.Write(" x2: " + anchor.Item2.Last().X);
                        fileWriter.Write(" y2: " + anchor.Item2.Last().Y);
                        // The material name is the 1-based library position, so the third bolt
                        // property gives "anchor3"; a property not in the list makes IndexOf
                        // return -1 and gives "anchor0".
                        fileWriter.Write(" material: anchor" + (lstPropBolts.IndexOf(boltProp) + 1));
                        fileWriter.Write(" group_id: -1");
                        fileWriter.Write(" index_in_group: -1");
                        fileWriter.Write(" guid: " + Guid.NewGuid());
                        fileWriter.WriteLine("");
                        anchorNum++;
                    }
                }
                fileWriter.WriteLine("");
                return true;
            }
            else
            {
                // Only a null anchors list reaches here; the caller sees false and can read this
                // message.
                FailureReason = "Error: Unable to export due to inability to write supports.";
                return false;
            }
        }

        /// <summary>
        /// Writes the "forces:" section. A face load becomes distributed records ("type: 0") with
        /// two ends and two magnitudes, one per curve where the cut plane crosses the face. A body
        /// load becomes point records ("type: 1") where its line meets the plane. Hydrostatic and
        /// truncated hydrostatic loads write nothing. It returns false only when loads or section
        /// is null. When a transform cannot be inverted, it stores a "Loads" issue and returns
        /// true, so the export goes on without loads.
        /// </summary>
        private bool WriteLoads(SimpleFileWriter fileWriter, SlideSectionPlaneNodeData section, List<GeometryNode> loads)
        {
            if (loads != null && section != null)
            {
                fileWriter.WriteLine("forces:");

                // The cut plane is built by taking the XY plane at the origin and applying the
                // section's 3D transform, which gives its origin and axes in model space.
                Transformation from2DWorldSpaceToCutPlaneSpace = section.get_transformation3(0, false); //3D transform for cut section plane (as we do not store the curve transformation)
                Plane cutPlane = new Plane(Point3D.Origin, Vector3D.AxisZ);
                cutPlane.TransformBy(from2DWorldSpaceToCutPlaneSpace);

                // Cloned so that the in-place Invert below acts on this local object and not on
                // the one the section returned; after inversion it maps 3D coordinates back to 2D
                // world space.
                Transformation fromCutPlaneSpaceTo2DWorldSpacee = section.Get2DWorldSpaceTo3DTransform().Clone() as Transformation;

                // The columns are the cut plane's X, Y and Z axes and there is no translation, so
                // this matrix turns plane-local vectors into model space and its inverse turns
                // model-space vectors into plane-local ones. That suits directions but not
                // positions.
                double[,] cutPlaneTransformMat = new double[4, 4] {
                    { cutPlane.AxisX.X, cutPlane.AxisY.X, cutPlane.AxisZ.X, 0 },
                    { cutPlane.AxisX.Y, cutPlane.AxisY.Y, cutPlane.AxisZ.Y, 0 },
                    { cutPlane.AxisX.Z, cutPlane.AxisY.Z, cutPlane.AxisZ.Z, 0 },
                    { 0, 0, 0, 1 },
                };
                double[,] cutPlaneTransformMatInverted;
                // A failed inversion here or in the next block stores a message under "Loads" and
                // returns true, so the rest of the export runs without load records.
                try
                {
                    cutPlaneTransformMatInverted = Matrix.Inverse4(cutPlaneTransformMat); //inserse of 2dToModel transform matrix
                }
                catch (Exception)
                {
                    _issues["Loads"] = "Loads are not imported because cutting plane's transformation matrix cannot be inverted.";
                    return true;
                }
                try
                {
                    fromCutPlaneSpaceTo2DWorldSpacee.Invert();
                }
                catch (Exception)
                {
                    _issues["Loads"] = "Loads are not imported because cutting plane's transformation matrix cannot be inverted.";
                    return true;
                }

                // loadNum counts across all loads, pieces and section curves, so every written
                // record takes the next number.
                int loadNum = 1;

                foreach (GeometryNode geomNode in loads)
                {
                    LoadGeometryNode loadNode = geomNode as LoadGeometryNode;
                    LoadOperationNode loadOpNode = loadNode?.ParentOperation as LoadOperationNode;
                    // A null loadOpNode gives a null loadProp here, and the null test below then
                    // skips the entry.
                    SlideLoadConditions loadProp = loadOpNode?.AppliedProperty as SlideLoadConditions;

                    List<LoadPoint> loadPoints = null;

                    // Only entries with a load node, an operation and a property pass. Hydrostatic
                    // and truncated hydrostatic types are excluded completely and produce no
                    // records.
                    if (loadNode != null && loadOpNode != null && loadProp != null && loadProp.LoadTypeIndex != LoadConditions.LoadType.TRUNCATED_HYDROSTATIC && loadProp.LoadTypeIndex != LoadConditions.LoadType.HYDROSTATIC)
                    {
                        // A uniform load uses its one magnitude at both ends. Magnitude stays 0
                        // for other non-curve types, and for a uniform type whose Load is not a
                        // UniformLoad.
                        double magnitude = 0;
                        if (loadProp.LoadTypeIndex == LoadConditions.LoadType.UNIFORM)
                        {
                            if (loadProp.Load is UniformLoad)
                            {
                                magnitude = (loadProp.Load as UniformLoad).Magnitude;
                            }
                        }
                        else if (loadProp.LoadTypeIndex == LoadConditions.LoadType.TRUNCATED_APPLIED_CURVE || loadProp.LoadTypeIndex == LoadConditions.LoadType.APPLIED_CURVE)
                        {
                            // Applied-curve loads keep their sample points; GetMagnitudeAtPoint
                            // later interpolates a magnitude from them at each written end point.
                            loadPoints = (loadProp.Load as NonUniformLoad).Points.ToList();
                        }

                        // SubEntityPieceIdx holds indices into the operation's SubEntityPieces,
                        // and each indexed piece is exported on its own.
                        List<int> subEntity = loadNode.SubEntityPieceIdx;
                        EntityLevel parentBoundaryNode = loadNode.AppliedOn;

                        List<EntityPiece> subEntityPiece = loadOpNode.SubEntityPieces;
                        for (int i = 0; i < subEntity.Count; i++)
                        {
                            EntityPiece piece = subEntityPiece[subEntity[i]];
                            Entity entity = piece.Entity; //get subentity piece.

                            Vector3D direction = LoadGeometryNode.getLoadDirection(loadProp, piece, true);

                            //Convert the load direction into the cutting plane's local space.
                            double[] dirV3d = new double[4] { direction.X, direction.Y, direction.Z, 1 };
                            // The matrix has no translation part, so the fourth component does not
                            // change the first three. The plane-local Z component is dropped, and
                            // X and Y form the in-plane direction.
                            double[] dirToV2d = Matrix.Multiply4x(cutPlaneTransformMatInverted, dirV3d);
                            Vector2D dir2d = new Vector2D(dirToV2d[0], dirToV2d[1]);

                            dir2d.Normalize();

                            // The signed angle from the +X axis is turned into degrees and moved
                            // into [0, 360). For example, a direction straight down, (0, -1),
                            // gives -90 and is written as 270.
                            double angle = Vector2D.SignedAngleBetween(new Vector2D(1, 0), dir2d) * 180 / Math.PI;
                            if (angle < 0)
                            {
                                angle += 360;
                            }

                            // Face pieces are intersected with the cut plane, and each resulting
                            // curve becomes one distributed record with the same angle.
                            if (parentBoundaryNode == EntityLevel.FACE) //face (for bess)
                            {
                                List<ICurve> sectionCurves = Geometer.getSectionCurves(entity, cutPlane, -1);

                                foreach (ICurve curve in sectionCurves)
                                {
                                    // Each section curve is cast to LinearPath and only its first
                                    // and last vertices are used, so a cut of several segments is
                                    // written as one record between its ends.
                                    LinearPath sectionCurve = curve as LinearPath;
                                    Point3D cp1 = sectionCurve.Vertices.First(); //Get the (3D) line's end pts (in the cutPlane's local space).
                                    Point3D cp2 = sectionCurve.Vertices.Last();

                                    double magnitude1 = magnitude, magnitude2 = magnitude;

                                    if (loadProp.LoadTypeIndex == LoadConditions.LoadType.TRUNCATED_APPLIED_CURVE || loadProp.LoadTypeIndex == LoadConditions.LoadType.APPLIED_CURVE)
                                    {
                                        // Magnitudes are looked up before TransformBy, while cp1
                                        // and cp2 are still in the coordinates of the piece's
                                        // vertices that GetMagnitudeAtPoint compares them against.
                                        magnitude1 = GetMagnitudeAtPoint(cp1, piece, loadPoints);
                                        magnitude2 = GetMagnitudeAtPoint(cp2, piece, loadPoints);
                                    }

                                    // TransformBy changes sectionCurve in place, which is why the
                                    // end points are read again below.
                                    sectionCurve.TransformBy(fromCutPlaneSpaceTo2DWorldSpacee); //transform the end pts into the world space

                                    cp1 = sectionCurve.Vertices.First();
                                    cp2 = sectionCurve.Vertices.Last();

                                    fileWriter.Write("  " + loadNum);
                                    fileWriter.Write(" type: 0");
                                    fileWriter.Write(" x1: " + cp1.X);
                                    fileWriter.Write(" y1: " + cp1.Y);
                                    fileWriter.Write(" x2: " + cp2.X);
                                    fileWriter.Write(" y2: " + cp2.Y);
                                    fileWriter.Write(" angle: " + angle);
                                    fileWriter.Write(" load: " + magnitude1);
                                    fileWriter.Write(" load2: " + magnitude2);
                                    // stage2 is 1 when the load's IsLoadExcessPP flag is set and 0
                                    // otherwise.
                                    fileWriter.Write(" stage2: " + (loadProp.IsLoadExcessPP ? 1 : 0));
                                    fileWriter.Write(" design_standard_option: 0");
                                    // Unlike the anchor records, this GUID is wrapped in braces,
                                    // and the line is ended by the "\n" in this Write instead of
                                    // by WriteLine.
                                    fileWriter.Write(" guid: {" + Guid.NewGuid() + "}\n");
                                    loadNum++;
                                }

                            }
                            else if (parentBoundaryNode == EntityLevel.BODY) //body (for infinite slope)
                            {
                                // A body piece that is not a LinearPath fails this cast, and the
                                // null test below then skips it without writing anything.
                                LinearPath bodyCurve = entity as LinearPath; //should be a line for the section cut plane (cross-sectional face)

                                // The plane is passed as three points: its origin and the points
                                // one axis vector away along X and along Y.
                                Point3D planeOrigin = cutPlane.Origin;
                                Point3D planeXAx = cutPlane.Origin + cutPlane.AxisX;
                                Point3D planeYAx = cutPlane.Origin + cutPlane.AxisY;

                                if (bodyCurve != null)
                                {
                                    Point3D bodyPt0 = bodyCurve.Vertices.First();
                                    Point3D bodyPt1 = bodyCurve.Vertices.Last();

                                    List<Point3D> intPts = new List<Point3D>();
                                    // Each intersection point becomes one point record, and an
                                    // Empty result writes nothing; as with faces, the magnitude is
                                    // read before the point is transformed.
                                    if (Geometer.lineSegmentPlaneIntersection(bodyPt0, bodyPt1, planeOrigin, planeXAx, planeYAx, intPts) != LineSegmentPlaneIntersectionType.Empty)
                                    {
                                        foreach (Point3D intPt in intPts)
                                        {
                                            // A new Point3D is built so that the TransformBy below
                                            // moves this copy and leaves the entry in intPts
                                            // unchanged.
                                            Point3D loc = new Point3D(intPt.X, intPt.Y, intPt.Z);

                                            double magnitude1 = magnitude;
                                            if (loadProp.LoadTypeIndex == LoadConditions.LoadType.TRUNCATED_APPLIED_CURVE || loadProp.LoadTypeIndex == LoadConditions.LoadType.APPLIED_CURVE)
                                            {
                                                magnitude1 = GetMagnitudeAtPoint(loc, piece, loadPoints);
                                            }

                                            loc.TransformBy(fromCutPlaneSpaceTo2DWorldSpacee);

                                            fileWriter.Write("  " + loadNum);
                                            fileWriter.Write(" type: 1");
                                            fileWriter.Write(" x1: " + loc.X);
                                            fileWriter.Write(" y1: " + loc.Y);
                                            fileWriter.Write(" angle: " + angle);
                                            fileWriter.Write(" load: " + magnitude1);
                                            fileWriter.Write(" stage2: " + (loadProp.IsLoadExcessPP ? 1 : 0));
                                            fileWriter.Write(" design_standard_option: 0");
                                            fileWriter.Write(" guid: {" + Guid.NewGuid() + "}\n");
                                            loadNum++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                fileWriter.WriteLine("");
                return true;
            }
            else
            {
                FailureReason = "Error: Unable to export due to inability to write loads.";
                return false;
            }
        }

        /// <summary>
        /// Finds an edge of the piece that contains pt and interpolates linearly between the
        /// magnitudes stored at that edge's two end vertices. It returns 0 when any argument is
        /// null, when a face entity is neither a Solid nor a Mesh, or when no edge contains the
        /// point. Load points are keyed by their Point3D, so edge vertices must match load points
        /// as dictionary keys.
        /// </summary>
        private double GetMagnitudeAtPoint(Point3D pt, EntityPiece entityPiece, List<LoadPoint> loadPoints)
        {
            if (pt == null || loadPoints == null || entityPiece == null)
            {
                return 0;
            }
            double magnitude = 0;
            // Add throws if two load points give equal keys, and the lpPts lookups below throw if
            // an edge end has no matching load point.
            Dictionary<Point3D, double> lpPts = new Dictionary<Point3D, double>();
            foreach (LoadPoint lp in loadPoints)
            {
                lpPts.Add(lp.Point, lp.Magnitude);
            }

            // A Solid is converted to a mesh and a Mesh is used as it is; Regen(0) is called on
            // both before their Edges are read.
            if (entityPiece.EntityLevel == EntityLevel.FACE)
            {
                Mesh mesh;
                if (entityPiece?.Entity == null)
                    return magnitude;
                if (entityPiece?.Entity is Solid sol)
                {
                    mesh = sol.ConvertToMesh(true);
                    mesh.Regen(0);
                }
                else if (entityPiece?.Entity is Mesh msh)
                {
                    mesh = msh;
                    mesh.Regen(0);
                }
                else
                    return magnitude;
                if (mesh == null || mesh.Edges == null)
                    return magnitude;
                // The first containing edge wins because of the break. A point on a shared vertex
                // gets that vertex's own magnitude from whichever edge comes first, since t is
                // then 0 or 1.
                foreach (IndexLine edge in mesh.Edges)
                {
                    Point3D A = mesh.Vertices[edge.V1];
                    Point3D B = mesh.Vertices[edge.V2];
                    Vector3D AB = new Vector3D(B.X - A.X, B.Y - A.Y, B.Z - A.Z);
                    Vector3D AP = new Vector3D(pt.X - A.X, pt.Y - A.Y, pt.Z - A.Z);
                    Vector3D AP_AB = Vector3D.Cross(AB, AP);
                    double AP_AB_dot = Vector3D.Dot(AB, AP);
                    double AB_AB_dot = Vector3D.Dot(AB, AB);
                    // A zero cross product means P lies on the line through A and B, and a dot
                    // product from 0 to |AB|² means it lies between them. For example, with A at
                    // 0, B at 10 and P at 4, t = 40/100 = 0.4, and magnitudes of 5 and 15 give 5 +
                    // 0.4 × 10 = 9.
                    if (AP_AB.IsZero)
                    { // if the cross product is zero, the point is on the line or on the extended projection
                      //Check that the normalized location is bounded between 0 and 1.
                        if (!(AP_AB_dot > AB_AB_dot || AP_AB_dot < 0))
                        {
                            double t = AP_AB_dot / AB_AB_dot;
                            double v0mag = lpPts[A];
                            double v1mag = lpPts[B];
                            magnitude = v0mag + t * (v1mag - v0mag);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Other pieces are treated as a LinearPath, and the same containment test is
                // applied once to the single segment from its first to its last vertex.
                LinearPath linearPath = entityPiece.Entity as LinearPath;
                Point3D A = linearPath.Vertices.First();
                Point3D B = linearPath.Vertices.Last();
                Vector3D AB = new Vector3D(B.X - A.X, B.Y - A.Y, B.Z - A.Z);
                Vector3D AP = new Vector3D(pt.X - A.X, pt.Y - A.Y, pt.Z - A.Z);
                Vector3D AP_AB = Vector3D.Cross(AB, AP);
                double AP_AB_dot = Vector3D.Dot(AB, AP);
                double AB_AB_dot = Vector3D.Dot(AB, AB);
                if (AP_AB.IsZero)
                { // if the cross product is zero, the point is on the line or on the extended projection
                    //Check that the normalized location is bounded between 0 and 1.
                    if (!(AP_AB_dot > AB_AB_dot || AP_AB_dot < 0))
                    {
                        double t = AP_AB_dot / AB_AB_dot;
                        double v0mag = lpPts[A];
                        double v1mag = lpPts[B];
                        magnitude = v0mag + t * (v1mag - v0mag);
                    }
                }
            }
            return magnitude;
        }

        /// <summary>
        /// A null or empty list writes nothing and still returns true. One pair writes x1 to y2,
        /// and two pairs add x3 to y4. More than two pairs write only the heading and the trailing
        /// newlines.
        /// </summary>
        private bool WriteSlopeLimits(SimpleFileWriter fileWriter, List<Tuple<Point, Point>> slopeLimits)
        {
            if (slopeLimits != null && slopeLimits.Count > 0)
            {
                fileWriter.WriteLine("slope limits:");
                if (slopeLimits.Count() == 1)
                {
                    Point pt1 = slopeLimits[0].Item1;
                    Point pt2 = slopeLimits[0].Item2;
                    fileWriter.Write("  x1: " + pt1.X + " y1: " + pt1.Y + " x2: " + pt2.X + " y2: " + pt2.Y);
                }
                else if (slopeLimits.Count == 2)
                {
                    Point pt1 = slopeLimits[0].Item1;
                    Point pt2 = slopeLimits[0].Item2;
                    Point pt3 = slopeLimits[1].Item1;
                    Point pt4 = slopeLimits[1].Item2;

                    fileWriter.Write("  x1: " + pt1.X + " y1: " + pt1.Y + " x2: " + pt2.X + " y2: " + pt2.Y);
                    fileWriter.Write(" x3: " + pt3.X + " y3: " + pt3.Y + " x4: " + pt4.X + " y4: " + pt4.Y);
                }
                // The first "\n" ends the record line and the second leaves a blank separator
                // line.
                fileWriter.Write("\n\n");
            }
            return true;
        }

        /// <summary>
        /// Each surface is a list of vertex ids written as given, followed by three lists of the
        /// same length holding the fixed values -1, 0 and 35. A null list writes nothing, and both
        /// paths return true.
        /// </summary>
        private bool WriteSurfaces(SimpleFileWriter fileWriter, List<List<int>> resultSurfaces, UniqueVertexDictionary vertexDict)
        {
            if (resultSurfaces != null)
            {
                int surfaceNum = 1;
                fileWriter.WriteLine("surfaces:");
                foreach (List<int> surface in resultSurfaces)
                {
                    fileWriter.Write("  " + surfaceNum + " unique_id: {" + Guid.NewGuid() + "} use_computed_val: 0 vertices: [");
                    // The comma is written only between items, so ids 4, 7, 9 give "vertices:
                    // [4,7,9]" and "slice_angles: [-1,-1,-1]", while an empty surface gives "[]".
                    for (int i = 0; i < surface.Count; i++)
                    {
                        fileWriter.Write(surface[i].ToString());
                        if (i != surface.Count - 1)
                        {
                            fileWriter.Write(",");
                        }
                    }
                    fileWriter.Write("]\n");
                    fileWriter.Write(" slice_angles: [");
                    for (int i = 0; i < surface.Count; i++)
                    {
                        fileWriter.Write("-1");
                        if (i != surface.Count - 1)
                        {
                            fileWriter.Write(",");
                        }
                    }
                    fileWriter.Write("]\n");
                    fileWriter.Write(" slice_cohs: [");
                    for (int i = 0; i < surface.Count; i++)
                    {
                        fileWriter.Write("0");
                        if (i != surface.Count - 1)
                        {
                            fileWriter.Write(",");
                        }
                    }
                    fileWriter.Write("]\n");
                    fileWriter.Write(" slice_phis: [");
                    for (int i = 0; i < surface.Count; i++)
                    {
                        fileWriter.Write("35");
                        if (i != surface.Count - 1)
                        {
                            fileWriter.Write(",");
                        }
                    }
                    fileWriter.Write("]\n");

                    surfaceNum++;
                }

                fileWriter.WriteLine("");
                return true;
            }
            return true;
        }

        /// <summary>
        /// Writes a grid only when the search method is GRID; other methods write nothing and
        /// return true. AutoGrid's two corners are reordered into lower-left and upper-right, so
        /// corners (10,5) and (2,8) are written as x1 2, y1 5, x2 10, y2 8. The grid size and
        /// unique_id are fixed. A failed AutoGrid returns false with FailureReason set.
        /// </summary>
        private bool WriteGrids(SimpleFileWriter fileWriter, List<int> slope, UniqueVertexDictionary verticesDictionary, bool is_right_to_left)
        {
            if (_project.SurfOptions.method == SurfaceOptions.SearchMethod.GRID)
            {
                if (AutoGrid(slope, verticesDictionary, is_right_to_left, out double xa, out double ya, out double xb, out double yb))
                {
                    if (xa > xb)
                    {
                        double xtmp = xa;
                        xa = xb;
                        xb = xtmp;
                    }
                    if (ya > yb)
                    {
                        double ytmp = ya;
                        ya = yb;
                        yb = ytmp;
                    }

                    fileWriter.WriteLine("grids:");
                    // The indent is added just for the record line so it sits under the heading,
                    // and it is removed before the blank line.
                    fileWriter.AddOneIndent();
                    fileWriter.WriteLine(string.Format("1: x1: {0} y1: {1}  x2: {2} y2: {3}  nx: 20 ny: 20 unique_id: abc", xa, ya, xb, yb));
                    fileWriter.RemoveOneIndent();
                    fileWriter.WriteLine("");

                }
                else
                {
                    FailureReason = "Error: Unable to export due to inability to create auto grid.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sizes the grid from the toe and crest that FindToeAndCrest finds. It fails only when
        /// that call fails. When the inclination θ comes out as exactly 0, it returns true with all
        /// four outputs still 0.
        /// </summary>
        private bool AutoGrid(List<int> slope, UniqueVertexDictionary verticesDictionary, bool is_right_to_left, out double xa, out double ya, out double xb, out double yb)
        {
            xa = ya = xb = yb = 0;
            if (FindToeAndCrest(slope, verticesDictionary, is_right_to_left, out double xt, out double yt, out double xc, out double yc))
            {
                // For a left-to-right slope the crest lies left of the toe, so the angle is above
                // 90 and is mirrored to 180 - θ. In both directions θ is then the slope's
                // inclination; for example, 135 becomes 45.
                double theta = Math.Atan2(yc - yt, xc - xt);
                theta = BCGeometry.ConvertToDegrees(theta);
                if (!is_right_to_left && theta > 90) { theta = 180 - theta; }
                if (theta == 0) { return true; }

                double xe, ye, xar, ybr, xdr, yd, xg, yf, dx;

                if (is_right_to_left)
                {
                    // xe comes from the height and 90/(3θ), with the sign of the bracket flipped
                    // by direction so that it is offset to the matching side of the toe.
                    xe = (90d / (3 * theta) - 1) * (yc - yt) + xt;
                }
                else
                {
                    xe = (1 - 90d / (3 * theta)) * (yc - yt) + xt;
                }
                ye = (90d / (2 * theta) + 1) * ((yc - yt) * 3 / 4) + yt;

                // ybr and xdr lie at the toe position plus the height and run divided by 1.25.
                ybr = (yc - yt) / 1.25 + yt;
                xdr = (xc - xt) / 1.25 + xt;

                dx = ye - ybr;
                yd = dx / 3 + ybr;
                dx = xe - xdr;
                yf = dx / 3 + xdr;

                // xg is the larger of the two spans |ye - yd| and |xe - yf|, and it sets how far
                // the second corner is pushed out.
                if (Math.Abs(ye - yd) > Math.Abs(xe - yf))
                {
                    xg = Math.Abs(ye - yd);
                }
                else
                {
                    xg = Math.Abs(xe - yf);
                }
                xar = (yd + 2 * xg);

                if (is_right_to_left)
                {
                    // The second corner is moved by 2·xg toward the side matching the slope
                    // direction; WriteGrids reorders the corners afterwards.
                    xa = yf - 2 * xg;
                }
                else
                {
                    xa = yf + 2 * xg;
                }
                ya = xar;

                // Worked case, left-to-right, toe (10,0), crest (0,10), θ = 45: xe = 13.333, ye =
                // 15, ybr = 8, xdr = 2, yd = 10.333, yf = 5.778, xg = 7.556. That gives corners
                // (20.889, 25.444) and (5.778, 10.333), which WriteGrids writes as x 5.778 to
                // 20.889 and y 10.333 to 25.444.
                xb = yf;
                yb = yd;

                return true;
            }
            return false;
        }

        /// <summary>
        /// First finds the extreme-x point (min x if right-to-left, max x otherwise) and the
        /// highest point, with earlier points winning ties. The toe is then the point within ±5% of
        /// the height of the extreme point's level that is closest in x to the crest. The crest is
        /// the point within ±5% of the top that is closest in x to that toe, each on its proper
        /// side. Outputs stay 0 on failure.
        /// </summary>
        private bool FindToeAndCrest(List<int> slope, UniqueVertexDictionary verticesDictionary, bool is_right_to_left, out double xt, out double yt, out double xc, out double yc)
        {
            xt = yt = xc = yc = 0;
            // nPts counts segments, so fewer than two ids returns false. Each loop checks both
            // ends of segment i, which means every point, the last included, is visited.
            long nPts = slope.Count - 1;
            if (nPts > 0)
            {
                // Ids are 1-based, so id 1 reads dictionary entry 0.
                List<Point> slopePath = slope.Select(id => verticesDictionary[id - 1]).ToList();

                double x0 = slopePath[0].X, y0 = slopePath[0].Y, x = x0, y = y0;

                // set worst case values
                double ymax = y0, xmax = x0;

                // Find the boundaries of the slope
                for (int i = 0; i < nPts; i++)
                {
                    x = slopePath[i].X;
                    y = slopePath[i].Y;

                    if (is_right_to_left)
                    {
                        if (x < x0) // find min x
                        {
                            y0 = y;
                            x0 = x;
                        }
                    }
                    else
                    {
                        if (x > x0) // find max x
                        {
                            y0 = y;
                            x0 = x;
                        }
                    }

                    if (y > ymax) // find max y
                    {
                        ymax = y;
                        xmax = x;
                    }

                    x = slopePath[i + 1].X;
                    y = slopePath[i + 1].Y;
                    if (is_right_to_left)
                    {
                        if (x < x0) // find min x
                        {
                            y0 = y;
                            x0 = x;
                        }
                    }
                    else
                    {
                        if (x > x0) // find max x
                        {
                            y0 = y;
                            x0 = x;
                        }
                    }

                    if (y > ymax) // find max y
                    {
                        ymax = y;
                        xmax = x;
                    }
                }

                // ysep is the vertical band for the toe and crest searches; for example, a rise of
                // 10 from the extreme point to the top gives 0.5.
                double ysep = 0.05 * (ymax - y0);

                xt = x0; yt = y0;
                xc = xmax; yc = ymax;
                // Now find the toe: highest point on LHS of slope that bounds a +-5% width
                for (int i = 0; i < nPts; i++)
                {
                    x = slopePath[i].X;
                    y = slopePath[i].Y;
                    if (Math.Abs(xmax - x) < Math.Abs(xmax - xt) && Math.Abs(y - y0) < ysep)
                    {
                        // point must be on correct side
                        if (is_right_to_left && x < xmax)
                        {
                            xt = x; yt = y;
                        }
                        else if (!is_right_to_left && x > xmax)
                        {
                            xt = x; yt = y;
                        }
                    }

                    x = slopePath[i + 1].X;
                    y = slopePath[i + 1].Y;
                    if (Math.Abs(xmax - x) < Math.Abs(xmax - xt) && Math.Abs(y - y0) < ysep)
                    {
                        // point must be on correct side
                        if (is_right_to_left && x < xmax)
                        {
                            xt = x; yt = y;
                        }
                        else if (!is_right_to_left && x > xmax)
                        {
                            xt = x; yt = y;
                        }
                    }
                }

                // Now find the crest: highest point on RHS of slope that bounds a +-5% width
                for (int i = 0; i < nPts; i++)
                {
                    x = slopePath[i].X;
                    y = slopePath[i].Y;

                    if (Math.Abs(x - xt) < Math.Abs(xc - xt) && Math.Abs(y - ymax) < ysep)
                    {
                        // point must be on correct side
                        if (is_right_to_left && x > xt)
                        {
                            xc = x; yc = y;
                        }
                        else if (!is_right_to_left && x < xt)
                        {
                            xc = x; yc = y;
                        }
                    }

                    x = slopePath[i + 1].X;
                    y = slopePath[i + 1].Y;

                    if (Math.Abs(x - xt) < Math.Abs(xc - xt) && Math.Abs(y - ymax) < ysep)
                    {
                        // point must be on correct side
                        if (is_right_to_left && x > xt)
                        {
                            xc = x; yc = y;
                        }
                        else if (!is_right_to_left && x < xt)
                        {
                            xc = x; yc = y;
                        }
                    }
                }

                Point2D tp0 = new Point2D(xt, yt), tp1 = new Point2D(xc, yc);
                // When the toe equals the crest, or they share a height, there is no slope to size
                // a grid from, so false is returned and WriteGrids reports failure.
                if (tp0 == tp1)
                {
                    return false;
                }

                // compute height of slope

                ysep = Math.Abs(yc - yt);
                if (ysep == 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// With manual searching it writes a "user defined search:" block; otherwise it writes the
        /// chosen method's heading plus one method-specific line. The elevation, depth and weight
        /// limits follow only when their flags are set, then the optimize line and a fixed convex
        /// line. It always returns true.
        /// </summary>
        private bool WriteSlipSurfaceOptions(SimpleFileWriter fileWriter, Tuple<GeometryNode, List<Point>> user_def_surface, List<int> user_def_surface_points, UniqueVertexDictionary vertexDictionary)
        {
            SurfaceOptions options = _project.SurfOptions;

            if (options.IsManualSearching)
            {
                fileWriter.WriteLine("user defined search:");
                fileWriter.AddOneIndent();
            }
            else //Check automatically enabled Slip Surfaces tools
            {
                switch (options.method)
                {
                    case SurfaceOptions.SearchMethod.CUCKOO_SEARCH:
                        fileWriter.WriteLine("cuckoo search:");
                        fileWriter.AddOneIndent();
                        break;

                    case SurfaceOptions.SearchMethod.PARTICLE_SWARM_SEARCH:
                        fileWriter.WriteLine("pso search:");
                        fileWriter.AddOneIndent();
                        // b_unimodal inverts the multi-modal flag, writing 0 when multi-modal and
                        // 1 otherwise.
                        fileWriter.WriteLine("b_unimodal: " + (options.pswrm_is_multi_modal ? "0" : "1"));
                        break;

                    case SurfaceOptions.SearchMethod.GRID:
                        fileWriter.WriteLine("grid search:");
                        fileWriter.AddOneIndent();
                        fileWriter.WriteLine("rinc: " + options.grid_radius_increment);
                        break;

                    case SurfaceOptions.SearchMethod.AUTO_REFINE:
                        fileWriter.WriteLine("maxcoverage search:");
                        fileWriter.AddOneIndent();
                        fileWriter.WriteLine("composite: " + (options.composite_surfaces ? "1" : "0"));
                        break;

                    default:
                        break;
                }
            }
            if (options.is_min_elevation == true)
            {
                fileWriter.WriteLine("elevation: " + options.min_elevation);
            }
            if (options.is_min_depth == true)
            {
                fileWriter.WriteLine("depth: " + options.min_depth);
            }
            if (options.is_min_weight == true)
            {
                fileWriter.WriteLine("weight: " + options.min_weight);
            }
            // optimize reflects get_use_surface_altering_for_compute_file, written as 1 or 0.
            fileWriter.WriteLine("optimize: " + (options.get_use_surface_altering_for_compute_file() ? "1" : "0"));
            fileWriter.WriteLine("convex: 1");
            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");
            return true;
        }

        /// <summary>
        /// Makes two passes over the same materials: the first counts non-constant distributions
        /// for "num:", the second writes them. Both must select properties the same way, so rows
        /// whose property type converts to -1 are neither counted nor written.
        /// </summary>
        private bool WriteStatsMaterials(SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("material random vars:");
            fileWriter.AddOneIndent();
            int statsCount = 0;
            foreach (MaterialData mat in _lstMaterialsToExport)
            {
                // ShearStrengthFactor is appended in both passes under the same DefineByCOV test,
                // so the count matches the rows written below.
                List<StatsDistribution> allStatsProperties = RFCStatsPropertyGetter.GetAllStatsProperties(mat, _project);

                if (mat.DefineByCOV)
                {
                    allStatsProperties.Add(mat.ShearStrengthFactor);
                }

                foreach (StatsDistribution stat in allStatsProperties)
                {
                    if (stat.dist != StatsDistribution.StatsDistributionType.CONSTANT && Slide3ToSlide2EnumStringConverter(mat.StrengthType, stat.prop_name) != -1)
                    {
                        statsCount++;
                    }
                }
            }
            fileWriter.WriteLine("num: " + statsCount.ToString());
            fileWriter.AddOneIndent();
            // matID is the zero-based position of the material in _lstMaterialsToExport. It goes
            // up for every material, even one that writes no rows, so it stays aligned with the
            // export order.
            int matID = 0;
            foreach (MaterialData mat in _lstMaterialsToExport)
            {

                List<StatsDistribution> allStatsProperties = RFCStatsPropertyGetter.GetAllStatsProperties(mat, _project);

                if (mat.DefineByCOV)
                {
                    allStatsProperties.Add(mat.ShearStrengthFactor);
                }

                foreach (StatsDistribution stat in allStatsProperties)
                {
                    if (stat.dist != StatsDistribution.StatsDistributionType.CONSTANT)
                    {
                        int propType = Slide3ToSlide2EnumStringConverter(mat.StrengthType, stat.prop_name);
                        if (propType != -1)
                        {
                            // A row holds the material index, the property code, the distribution
                            // enum plus one (the first enum value is written as 1), the standard
                            // deviation, the relative min, the relative max and the mean.
                            fileWriter.WriteLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}", matID, propType, (int)stat.dist + 1, stat.stdv, stat.relative_min, stat.relative_max, stat.mean));
                        }
                    }
                }
                matID++;
            }
            // These two calls undo the indents added after the heading and after the "num:" line.
            fileWriter.RemoveOneIndent();
            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");
            return true;
        }

        /// <summary>
        /// Writes only the "interface: " heading and a blank line, with no records.
        /// </summary>
        private bool WriteInterface(SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("interface: ");
            fileWriter.WriteLine("");
            return true;
        }
    }
}
