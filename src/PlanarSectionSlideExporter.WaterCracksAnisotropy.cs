/*
 * Writes the groundwater, tension crack, anisotropic surface, weak layer, slope and exterior
 * blocks of a section's text export, each block a header line, its entries and a blank line. Most
 * writers turn 2D section points into 1-based IDs through a shared UniqueVertexDictionary, so
 * every point they write must already be in that dictionary; tension cracks, weak layers, slope
 * and exterior arrive as ready-made ID lists. CalculateSlopeAndExterior uses CalculateSlopeLimits
 * to find the slope ends, then walks the boundary between them to build the slope and exterior ID
 * lists that WriteSlope and WriteExterior print. The optional pore-pressure grid comes from
 * Get2DGridForPlaneFromExportedGrid, which samples the exported water grid at world-space points
 * of the section plane. Anisotropic surface IDs stay stable across calls through
 * _lstAnisoSurfaceIDs, and WriteAnisotropicSurfaces returns false when it cannot find a mesh plane
 * for a segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using RFC;


using devDept.Geometry;

using Point = System.Windows.Point;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows;
using PointF = RFC.PointF;
using Vector2D = devDept.Geometry.Vector2D;
using System.Text;


namespace Slide3
{
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        #region Generation Process

        private bool WriteGroundwater(SimpleFileWriter fileWriter, List<Tuple<GeometryNode, List<Point>>> waterSurfaces, UniqueVertexDictionary vertexDict, List<Point> externalBoundary, SlideSectionPlaneNodeData section)
        {
            // A null list writes nothing at all, not even the section headers, and still reports
            // success.
            if (waterSurfaces == null)
                return true;

            // Surfaces are sorted into three buckets by role_sub_type so each block is written
            // once with all its entries; any other subtype is dropped.
            var waterTables = new List<Tuple<WaterSurfaceData, List<Point>>>();
            var drawdownLines = new List<Tuple<WaterSurfaceData, List<Point>>>();
            var piezos = new List<Tuple<WaterSurfaceData, List<Point>>>();
            foreach (var wSurfaceTup in waterSurfaces)
            {
                GeometryNode gNode = wSurfaceTup.Item1;

                WaterSurfaceData wSurface = null;
                // The water property is read from whichever of the two node types holds it.
                if (gNode is WaterSurfaceGeometryNode)
                    wSurface = (gNode as WaterSurfaceGeometryNode).current_property;
                else if (gNode is WaterSurfaceByLocationNode)
                    wSurface = (gNode as WaterSurfaceByLocationNode).current_property;

                switch (wSurface.role_sub_type)
                {
                    case "Water Table":
                        waterTables.Add(Tuple.Create(wSurface, wSurfaceTup.Item2));
                        break;
                    case "Drawdown Surface":
                        drawdownLines.Add(Tuple.Create(wSurface, wSurfaceTup.Item2));
                        break;
                    case "Piezometric Surface":
                        piezos.Add(Tuple.Create(wSurface, wSurfaceTup.Item2));
                        break;
                    default:
                        break;
                }
            }

            // Each header is written even when its bucket is empty, which gives the header
            // followed directly by a blank line.
            fileWriter.WriteLine("water table:");
            foreach (var tup in waterTables)
            {
                var wTable = tup.Item1;

                // Flag is 1 when the table is set from boreholes and 0 otherwise.
                fileWriter.Write("  from_boreholes: " + (wTable.is_borehole_setting ? "1" : "0"));

                fileWriter.Write("  vertices: [");
                var pts = tup.Item2;
                for (int i = 0; i < pts.Count; i++)
                {
                    Point p = pts[i];

                    // IndexOf is 0-based and the file is 1-based, so the dictionary's third point
                    // is written as 3.
                    int vertID = vertexDict.IndexOf(p) + 1;
                    fileWriter.Write(vertID.ToString());

                    // A comma goes only between entries, so points with IDs 4, 5 and 6 give
                    // "[4,5,6]".
                    if (i != pts.Count - 1)
                        fileWriter.Write(",");
                }

                fileWriter.Write("]\n");
            }
            fileWriter.WriteLine("");

            fileWriter.WriteLine("drawdown line:");
            foreach (var tup in drawdownLines)
            {
                fileWriter.Write("  vertices: [");

                var pts = tup.Item2;
                for (int i = 0; i < pts.Count; i++)
                {
                    Point p = pts[i];

                    int vertID = vertexDict.IndexOf(p) + 1;
                    fileWriter.Write(vertID.ToString());

                    if (i != pts.Count - 1)
                        fileWriter.Write(",");
                }

                fileWriter.Write("]\n");
            }
            fileWriter.WriteLine("");

            fileWriter.WriteLine("piezos:");
            // pIndex numbers piezos from 1 and is written both as the leading index and as the
            // trailing id.
            int pIndex = 1;
            foreach (var tup in piezos)
            {
                var piezo = tup.Item1;
                fileWriter.Write("  " + pIndex.ToString() + " unique_id: {" + piezo.ID + "} vertices: [");

                var pts = tup.Item2;
                for (int i = 0; i < pts.Count; i++)
                {
                    Point p = pts[i];

                    int vertID = vertexDict.IndexOf(p) + 1;
                    fileWriter.Write(vertID.ToString());

                    if (i != pts.Count - 1)
                        fileWriter.Write(",");
                }

                fileWriter.Write("]");
                fileWriter.Write("  id: " + pIndex.ToString() + "\n");

                ++pIndex;
            }
            fileWriter.WriteLine("");

            // The pore-pressure block exists only when a water grid was exported; each row holds a
            // 1-based index, the 2D section x and y, and the interpolated value.
            if (_exportedWaterGrid != null)
            {
                var grid2D = Get2DGridForPlaneFromExportedGrid(externalBoundary, section);
                fileWriter.WriteLine("pore pressures:");
                for (int i = 0; i < grid2D.Count; i++)
                {
                    fileWriter.Write("  " + (i + 1).ToString());
                    fileWriter.Write(" x: " + grid2D[i].Item1.ToString());
                    fileWriter.Write(" y: " + grid2D[i].Item2.ToString());
                    fileWriter.Write(" v: " + grid2D[i].Item3.ToString() + "\n");
                }
                fileWriter.WriteLine("");
            }

            return true;
        }
        /// <summary>
        /// Lays a regular grid over the boundary's bounding box in section coordinates, maps each
        /// node into world space and interpolates the exported water grid there, returning (x, y,
        /// value) triples.
        /// </summary>
        private List<Tuple<double, double, double>> Get2DGridForPlaneFromExportedGrid(List<Point> externalBoundary,
            SlideSectionPlaneNodeData section)
        {
            // Starting from the opposite extremes lets the first boundary point set all four
            // bounds.
            double minX = double.MaxValue, minY = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue;

            foreach (var pt in externalBoundary)
            {
                minX = Math.Min(minX, pt.X);
                minY = Math.Min(minY, pt.Y);

                maxX = Math.Max(maxX, pt.X);
                maxY = Math.Max(maxY, pt.Y);
            }

            // The cloud is built with the model's global offset and only its bounding box is used
            // below.
            List<Point3D> cloudPts = _exportedWaterGrid.points.Select(p => new Point3D(p.X, p.Y, p.Z)).ToList();
            RFCFastPointCloud pointCloudsInSeparateGroundwater = new RFCFastPointCloud(cloudPts, _project.SlideModelGraph.GlobalOffset);

            // Axes with zero extent are dropped, so samples lying in one plane are measured by
            // area rather than volume.
            var extents = new[] {
                pointCloudsInSeparateGroundwater.BoxMax.X - pointCloudsInSeparateGroundwater.BoxMin.X,
                pointCloudsInSeparateGroundwater.BoxMax.Y - pointCloudsInSeparateGroundwater.BoxMin.Y,
                pointCloudsInSeparateGroundwater.BoxMax.Z - pointCloudsInSeparateGroundwater.BoxMin.Z }.Where(d => d > 0).ToArray();
            var vol = extents.Aggregate(1.0, (a, d) => a * d);

            // Cell edge = n-th root of (bounding-box measure over the n non-flat axes / sample count),
            // so the 2D grid spacing matches the average sample density. Example: a 100 x 100 x 10 box with
            // 1000 samples gives a spacing of cube root of 100, about 4.64.
            var newSize = extents.Length > 0 ? Math.Pow(vol / _exportedWaterGrid.points.Count, 1.0 / extents.Length) : 0.0;
            // The same spacing is used along both section axes.
            double lenX = newSize, lenY = newSize;
            // Counts are truncated and kept at least 1; a width of 50 at spacing 4.64 gives 10
            // columns at x = minX + 0 to minX + 41.8.
            int numX = (int)((maxX - minX) / newSize);
            numX = Math.Max(numX, 1);
            int numY = (int)((maxY - minY) / newSize);
            numY = Math.Max(numY, 1);

            var size = numX * numY;

            // Entries are added with i over X outer and j over Y inner, so the node (i, j) sits at
            // index i * numY + j.
            List<Tuple<double, double, double>> interpolatedPoints = new List<Tuple<double, double, double>>(size);

            // This transform maps 2D section coordinates onto the section plane in 3D world space.
            var trans = section.Get2DWorldSpaceTo3DTransform();
            // The grid is filled inside this long-action callback, whose body is run through
            // ExecOnGUI; interpolatedPoints is captured by the lambda.
            _project.LongActionHandler.SetupLongAction("Interpolating Water Grid", false, false);
            _project.LongActionHandler.DoLongAction((sender, e) =>
            {
                (sender as RFCBackgroundWorker).LongActionHandler.ExecOnGUI(new Action(() => {
                    // The interpolator takes the grid's dimensionality, plane type and method
                    // together with the model's bounding box.
                    var interpolator = new RFCInterpolation.Interpolator(
                            _exportedWaterGrid.Is3D,
                            _exportedWaterGrid.Plane2D_type,
                            _exportedWaterGrid.InterpolationMethod,
                            _project.SlideModelGraph.BoxMin,
                            _project.SlideModelGraph.BoxMax
                        );

                    // Samples are shifted by the global offset to match the RFCFastPointCloud
                    // built with the same offset above.
                    interpolator.InitializeInterpolation(_exportedWaterGrid.points
                        .Select(ip => new InterpolationPoint(ip.point - _project.SlideModelGraph.GlobalOffset, ip.CommonValue)).ToList());

                    for (int i = 0; i < numX; i++)
                    {
                        for (int j = 0; j < numY; j++)
                        {
                            // z is 0 because the 2D point lies in the section plane before the
                            // transform.
                            Point3D pt = new Point3D(minX + i * lenX, minY + j * lenY, 0);

                            // The clone keeps pt in section coordinates for the output while ptWS
                            // is moved into world space for interpolation.
                            Point3D ptWS = pt.Clone() as Point3D;
                            ptWS.TransformBy(trans);

                            var interp = interpolator.InterpolateAtPoint(ptWS);

                            interpolatedPoints.Add(new Tuple<double, double, double>(pt.X, pt.Y, interp));
                        }
                    }
                }));
            });

			return interpolatedPoints;
        }

        /// <summary>
        /// Writes one property line and then at most one crack, the one whose ID matches
        /// _selectedTensionCrackID.
        /// </summary>
        private bool WriteTensionCracks(SimpleFileWriter fileWriter, List<Tuple<List<int>, TensionCrackData>> tensionCracks)
        {
            if (tensionCracks == null)
                return true;

            int tcIndex = 1;
            fileWriter.WriteLine("tension crack properties:");
            var tcLine = new System.Text.StringBuilder("  type: ");
            // Properties come from the automatic settings when automatic creation is on or no
            // cracks are given, otherwise from the selected crack; with no match tcProps is null
            // and the line stays "  type: ".
            var tcProps = _project.AutomaticTensionCrackSettings.CreateAutomatically || !tensionCracks.Any() ? 
                _project.AutomaticTensionCrackSettings : 
                tensionCracks.Where(tp => tp.Item2.ID == _selectedTensionCrackID)?.FirstOrDefault()?.Item2;
            if(tcProps != null)
            {
                // Each water level type appends its keyword, plus its value for the percent,
                // elevation and depth types; PERCENT_FILLED at 50 gives "  type: percent  perc:
                // 50".
                switch (tcProps.WaterLevelType)
                {
                    case TensionCrackData.TensionCrackWaterLevel.DRY:
                        tcLine.Append("dry");
                        break;
                    case TensionCrackData.TensionCrackWaterLevel.FILLED:
                        tcLine.Append("filled");
                        break;
                    case TensionCrackData.TensionCrackWaterLevel.PERCENT_FILLED:
                        tcLine.AppendFormat("percent  perc: {0}", tcProps.PercentFilled);
                        break;
                    case TensionCrackData.TensionCrackWaterLevel.FILLED_BELOW_ELEVATION:
                        tcLine.AppendFormat("elevation  elev: {0}", tcProps.Elevation);
                        break;
                    case TensionCrackData.TensionCrackWaterLevel.FILLED_TO_DEPTH:
                        tcLine.AppendFormat("depth  waterdepth: {0}", tcProps.Depth);
                        break;
                    case TensionCrackData.TensionCrackWaterLevel.USE_WATER_TABLE:
                        tcLine.Append("intersect");
                        break;
                    default:
                        break;
                }
                // The angle flag is 1 when these properties create cracks automatically, followed
                // by the tolerance angle.
                tcLine.AppendFormat("  angle_flag: {0}  angle_value: {1}"
                    , tcProps.CreateAutomatically ? 1 : 0
                    , tcProps.ToleranceAngle);
            }
            fileWriter.WriteLine(tcLine.ToString());
            fileWriter.WriteLine("");


			fileWriter.WriteLine("tension crack:");
            // Without a crack matching the selected ID the block is only the header and a blank
            // line.
            if (tensionCracks.Any() && tensionCracks.Where(tp => tp.Item2.ID == _selectedTensionCrackID).Any())
            {
				// The first match is used; its Item1 already holds vertex IDs, so they are written
				// as they are and not looked up in vertexDict.
				var tensionCrackVertOrder = tensionCracks.Where(tp => tp.Item2.ID == _selectedTensionCrackID).First().Item1;
				// A new Guid is made on every call, so this unique_id differs between exports.
				fileWriter.Write("  " + tcIndex.ToString() +
					" unique_id: {" + Guid.NewGuid().ToString() + "}" +
					" vertices: [");
				for (int i = 0; i < tensionCrackVertOrder.Count; i++)
				{
					fileWriter.Write(tensionCrackVertOrder[i].ToString());

					if (i != tensionCrackVertOrder.Count - 1)
						fileWriter.Write(",");
				}
				fileWriter.Write("]\n");
			}

			fileWriter.WriteLine("");
            return true;
        }

        /// <summary>
        /// For each surface, writes its vertex IDs and then one dip and direction row per segment,
        /// each taken from the mesh triangle at the segment's midpoint in 3D.
        /// </summary>
        private bool WriteAnisotropicSurfaces(SimpleFileWriter fileWriter, List<Tuple<GeometryNode, List<Point>>> anisotropicSurfaces, UniqueVertexDictionary vertexDict, SlideSectionPlaneNodeData singleSectionData)
        {
            if (anisotropicSurfaces == null)
                return true;

            fileWriter.WriteLine("3d anisotropic surfaces:");
            foreach (var pair in anisotropicSurfaces)
            {
                PropertyData p;
                // Nodes of any other type are skipped with no output.
                if (pair.Item1 is AnisotropicSurfaceGeometryNode)
                    p = (pair.Item1 as AnisotropicSurfaceGeometryNode).current_property;
                else if (pair.Item1 is AnisotropicSurfaceByLocationNode)
                    p = (pair.Item1 as AnisotropicSurfaceByLocationNode).current_property;
                else
                    continue;

                string uid = pair.Item1.UID;
                // The ID comes from the node UID, so a surface keeps the same ID every time it is
                // exported.
                int id = GenerateAnisotropicSurfaceID(uid);

                // The node's entity is turned into a mesh whose triangles give the local plane for
                // each segment.
                var mesh = Geometer.ConvertToMesh(pair.Item1.CleanEntity);

                List<double> dips = new List<double>();
                List<double> dirs = new List<double>();
                fileWriter.Write("  unique_id: " + uid + "  vertices: [");
                for (int i = 0; i < pair.Item2.Count; i++)
                {
                    var pt = pair.Item2[i];

                    // The last vertex starts no segment, so a polyline of n points yields n - 1
                    // dip and direction pairs.
                    if (i < pair.Item2.Count - 1)
                    {
                        // Both segment ends are mapped into world space and their midpoint is the
                        // point looked up on the mesh.
                        var trans = singleSectionData.Get2DWorldSpaceTo3DTransform();
                        var pt1 = new Point3D(pt.X, pt.Y, 0);
                        pt1.TransformBy(trans);

                        var nextPt = pair.Item2[i + 1];
                        var pt2 = new Point3D(nextPt.X, nextPt.Y, 0);
                        pt2.TransformBy(trans);

                        var givenPt = 0.5 * (pt1 + pt2);

                        //plane getter
                        Plane plane = null;
                        int triIndex = 0;
                        // Three mesh tests are tried in order, and the first that succeeds sets
                        // the plane from a triangle's three vertices.
                        if (EntityOperators.MeshUtility.IsFaceVertex(givenPt, mesh.Vertices, mesh.Triangles, ref triIndex))
                        {
                            plane = new Plane(mesh.Vertices[mesh.Triangles[triIndex].V1], mesh.Vertices[mesh.Triangles[triIndex].V2], mesh.Vertices[mesh.Triangles[triIndex].V3]);
                        }
                        else
                        {
                            int pointIndex = 0;
                            Point3D closestPt = null;
                            if (EntityOperators.MeshUtility.IsOnFaceEdge(givenPt, mesh.Vertices, mesh.Triangles, ref pointIndex, ref closestPt))
                            {
                                // Edge case: the point lies on a mesh edge. This picks, from the
                                // triangles using pointIndex, the one with the smallest vertex
                                // index sum.
                                var pts = mesh.Triangles.Where(tri => (tri.V1 == pointIndex || tri.V2 == pointIndex || tri.V3 == pointIndex)).ToList();
                                // From the triangles that use pointIndex, each is compared with
                                // the current pick and the one with the smaller vertex-index sum
                                // is kept.
                                var ind = pts.FirstOrDefault();
                                foreach (var tri in pts)
                                {
                                    var val = ind.V1 + ind.V2 + ind.V3;
                                    if (tri.V1 + tri.V2 + tri.V3 < val)
                                    {
                                        ind = tri;
                                    }
                                }
                                plane = new Plane(mesh.Vertices[ind.V1], mesh.Vertices[ind.V2], mesh.Vertices[ind.V3]);
                            }
                            else if (EntityOperators.MeshUtility.IsOnFace(givenPt, mesh.Vertices, mesh.Triangles, ref triIndex, ref closestPt))
                            {
                                plane = new Plane(mesh.Vertices[mesh.Triangles[triIndex].V1], mesh.Vertices[mesh.Triangles[triIndex].V2], mesh.Vertices[mesh.Triangles[triIndex].V3]);
                            }
                        }

                        // Trend and plunge come from the plane equation's X, Y and Z coefficients
                        // in radians; direction is trend in degrees and dip is plunge in degrees
                        // plus 90, so a plunge of -π/4 gives a dip of 45.
                        if (plane != null)
                        {
                            var res_vector = LinearDirection.toTrendPlunge(plane.Equation.X, plane.Equation.Y, plane.Equation.Z);
                            var dir = res_vector.X * (180.0 / Math.PI);
                            var dip = (res_vector.Y) * (180.0 / Math.PI) + 90.0;
                            dirs.Add(dir);
                            dips.Add(dip);
                        }
                        else
                        {
                            // A segment with no plane ends the whole method with false, with the
                            // surface's vertex list not yet closed.
                            return false;
                        }
                    }

                    int vertID = vertexDict.IndexOf(pt) + 1;
                    fileWriter.Write(vertID.ToString());

                    if (i != pair.Item2.Count - 1)
                        fileWriter.Write(",");
                }

                fileWriter.Write("] id: " + id.ToString() + "\n");

                // Each segment must have exactly one dip and one direction before the rows are
                // written.
                if (pair.Item2.Count - 1 != dips.Count || dips.Count != dirs.Count)
                {
                    return false;
                }

                // Rows are numbered from 0, one per segment in polyline order.
                for (int i = 0; i < pair.Item2.Count - 1; i++)
                {
                    fileWriter.Write("" +
                        "    " + i.ToString() +
                        "  dip: " + dips[i].ToString() +
                        "  dir: " + dirs[i].ToString() +
                        "\n");
                }

                // The written ID is recorded against the property's ID in _dictAnisoUIDtoID.
                _dictAnisoUIDtoID[p.ID] = id;

                id++;
            }

            fileWriter.WriteLine("");

            return true;
        }
        /// <summary>
        /// Returns the ID already given to this UID, or assigns the next one as count + 1, so the
        /// first new UID gets 1 and the second 2; repeated UIDs always get the same ID.
        /// </summary>
        private int GenerateAnisotropicSurfaceID(string uid)
        {
            int returnID;
            if (_lstAnisoSurfaceIDs.ContainsKey(uid))
                returnID = _lstAnisoSurfaceIDs[uid];
            else
            {
                returnID = _lstAnisoSurfaceIDs.Count + 1;
                _lstAnisoSurfaceIDs[uid] = returnID;
            }

            return returnID;
        }

        /// <summary>
        /// Each layer carries ready-made vertex IDs and a material number; the material is written
        /// as "soil" plus that number, so 3 gives "mat: soil3".
        /// </summary>
        bool WriteWeakLayers(SimpleFileWriter fileWriter,
            List<Tuple<List<int>, int>> weakLayers)
        {
            if (weakLayers == null) return true;

            int wlIndex = 1;
            fileWriter.WriteLine("weak layers:");
            foreach (var wk in weakLayers)
            {
                fileWriter.Write("  " + wlIndex.ToString() +
                    " unique_id: {" + Guid.NewGuid().ToString() + "}" +
                    " vertices: [");
                var wlVertOrder = wk.Item1;
                int id = wk.Item2;
                for (int i = 0; i < wlVertOrder.Count; i++)
                {
                    fileWriter.Write(wlVertOrder[i].ToString());

                    if (i != wlVertOrder.Count - 1)
                        fileWriter.Write(",");
                }
                fileWriter.Write("]");
                fileWriter.Write("  id: " + wlIndex.ToString());
                fileWriter.Write(" mat: soil" + id.ToString() + "\n");

                wlIndex++;
            }

            fileWriter.WriteLine("");
            return true;
        }

        /// <summary>
        /// Builds the slope as the vertex IDs from the left limit to the right limit along the
        /// boundary, and the exterior as every boundary vertex ID; returns false when a limit index
        /// is out of range.
        /// </summary>
        bool CalculateSlopeAndExterior(List<Point> externalBoundary, UniqueVertexDictionary vertexDict,
            out List<int> slope, out List<Tuple<Point, Point>> slopeLimits, out List<int> exterior)
        {
            slope = new List<int>();
            slopeLimits = new List<Tuple<Point, Point>>();
            exterior = new List<int>();

            List<Point> state = new List<Point>(externalBoundary);
            // A closing point equal to the first is removed so each vertex appears once and the
            // index wrap below works.
            if (state.First().Equals(state.Last()))
                state.RemoveAt(state.Count - 1);

            Point leftLimit, rightLimit;
            int leftIndex, rightIndex;
            CalculateSlopeLimits(state, out leftLimit, out rightLimit, out leftIndex, out rightIndex);

            slopeLimits.Add(Tuple.Create(leftLimit, rightLimit));
            
            bool isClockwise = Geometry2DHelper.is_clock_wise(state);

            // The walk steps +1 for a clockwise boundary and -1 otherwise; with 6 vertices, left
            // index 4 and right index 1 clockwise, it visits 4, 5, 0 and then 1.
            var leftInc = isClockwise ? 1 : -1;
            int i = leftIndex;
            var size = state.Count;
            // CalculateSlopeLimits leaves both indices at -1 for an empty boundary, which this
            // check turns into false.
            if (!(i >= 0 && i < size &&
                rightIndex >= 0 && rightIndex < size))
            {
                return false;
            }
            while (i != rightIndex)
            {
                slope.Add(vertexDict.IndexOf(state[i]) + 1);
                i += leftInc;

                if (i >= size)
                    i = 0;
                else if (i < 0)
                    i = size - 1;
            }
            // The loop stops before the right limit, so its ID is appended here.
            slope.Add(vertexDict.IndexOf(state[rightIndex]) + 1);

            foreach (var pt in state)
            {
                int vertID = vertexDict.IndexOf(pt) + 1;
                exterior.Add(vertID);
            }

            // Reversing a clockwise list writes the exterior in the opposite, counter-clockwise
            // order.
            if (isClockwise)
                exterior.Reverse();

            return true;
        }
        /// <summary>
        /// For the selected slope limit whose type is COMPLETELY_INSIDE_FACING_LEFT, intersects
        /// each slope segment with each segment of the limit's polyline and returns true only when
        /// exactly two distinct crossings are found, the first one found becoming the left limit.
        /// </summary>
        bool GetSlopeLimitsFromCompletelyInside3DLimit(List<Tuple<GeometryNode, List<Point>>> nodes,
            List<int> slope, UniqueVertexDictionary vertexDict,
            out Point leftLimit, out Point rightLimit)
        {
            leftLimit = new Point();
            rightLimit = new Point();

            var comparer = new EntityOperators.Point3DComparer();

            foreach (var item in nodes)
            {
                if (item.Item1 is SlopeLimitGeometryNode && (item.Item1 as SlopeLimitGeometryNode).current_property.LimitType == SlopeLimitData.SlopeLimitType.COMPLETELY_INSIDE_FACING_LEFT && _selectedSlopeLimitID == (item.Item1 as SlopeLimitGeometryNode).current_property.ID)
                {
                    List<Point3D> intersectPts = new List<Point3D>();
                    for (int i = 1; i < slope.Count; i++)
                    {
                        // Slope entries are 1-based IDs, so 1 is subtracted to index the
                        // dictionary.
                        var p1 = vertexDict[slope[i - 1] - 1];
                        var p2 = vertexDict[slope[i] - 1];

                        for (int j = 1; j < item.Item2.Count; j++)
                        {
                            var pixelX = new SingleItemBuffer<double>();
                            var pixelY = new SingleItemBuffer<double>();
                            var point = new SingleItemBuffer<double>();

                            var kind = Geometer.LineIntersection(
                                p1.X, p1.Y,
                                p2.X, p2.Y,
                                item.Item2[j - 1].X, item.Item2[j - 1].Y,
                                item.Item2[j].X, item.Item2[j].Y,
                                pixelX, pixelY, point);

                            // A crossing counts only when the intersection exists and its returned
                            // parameter lies between 0 and 1.
                            if (kind != Geometer.LineIntersectionType.NonIntersect && point.Value <= 1.0 && point.Value >= 0.0)
                            {
                                var intersect_pt = new Point3D(pixelX.Value, pixelY.Value);
                                // Crossings that the Point3DComparer treats as equal are kept
                                // once, so a crossing at a vertex shared by two slope segments is
                                // counted a single time.
                                if (!intersectPts.Where(p => comparer.Equals(intersect_pt, p)).Any())
                                {
                                    intersectPts.Add(intersect_pt);
                                }
                            }
                        }
                    }
                    // With more or fewer than two crossings the search goes on to other nodes, and
                    // if none qualifies both limits stay at the default points.
                    if (intersectPts.Count == 2)
                    {
                        leftLimit = new Point(intersectPts[0].X, intersectPts[0].Y);
                        rightLimit = new Point(intersectPts[1].X, intersectPts[1].Y);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// First finds the points with the smallest and largest X, then moves each limit to a
        /// higher boundary point lying within 5 degrees of straight above that extreme point.
        /// </summary>
        void CalculateSlopeLimits(List<Point> boundary, out Point leftLimit, out Point rightLimit, out int leftIndex, out int rightIndex)
        {
            leftLimit = new Point();
            rightLimit = new Point();
            leftIndex = rightIndex = -1;

            if (boundary == null || boundary.Count == 0)
            { return; }
            // Both limits start at the first point, so a boundary whose X values are all equal
            // keeps index 0 for both.
            leftLimit = boundary.First();
            rightLimit = boundary.First();
            leftIndex = 0;
            rightIndex = 0;
            for (int i = 0; i < boundary.Count; i++)
            {
                var pt = boundary[i];
                // Strict comparisons keep the first point on ties in X.
                if (pt.X < leftLimit.X)
                {
                    leftLimit = pt;
                    leftIndex = i;
                }
                else if (pt.X > rightLimit.X)
                {
                    rightLimit = pt;
                    rightIndex = i;
                }
            }

            var leftmostPt = leftLimit;
            var rightmostPt = rightLimit;
            // The leftmost and rightmost points stay fixed as the reference while the limits move
            // upward; leftmost (0,0) and a point (0.5,10) differ from vertical by about 2.9
            // degrees, so that point becomes the left limit.
            for (int i = 0; i < boundary.Count; i++)
            {
                //a higher point lying nearly straight above the leftmost (or rightmost) point becomes the new limit
                var pt = boundary[i];
                if (pt.Y > leftLimit.Y)
                {
                    Vector v = pt - leftmostPt;
                    var angle = Vector.AngleBetween(new Vector(0, 1), v);
                    if (angle > -5 && angle < 5)
                    {
                        leftLimit = pt;
                        leftIndex = i;
                        // A point that becomes the left limit is not also tested against the right
                        // limit.
                        continue;
                    }
                }
                if (pt.Y > rightLimit.Y)
                {
                    Vector v = pt - rightmostPt;
                    var angle = Vector.AngleBetween(new Vector(0, 1), v);
                    if (angle > -5 && angle < 5)
                    {
                        rightLimit = pt;
                        rightIndex = i;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// A null slope writes nothing; otherwise the slope is written as the single polyline
        /// numbered 1.
        /// </summary>
        bool WriteSlope(SimpleFileWriter fileWriter, List<int> slope)
        {
            if (slope != null)
            {
                fileWriter.WriteLine("slope:");
                fileWriter.Write("  1 vertices: [");
                for (int i = 0; i < slope.Count; i++)
                {
                    fileWriter.Write(string.Format("{0}", slope[i]));
                    if (i != slope.Count - 1)
                        fileWriter.Write(",");
                }
                fileWriter.Write("]\n");

                fileWriter.WriteLine("");
            }
            return true;
        }
        /// <summary>
        /// Always writes the block, as the single polyline numbered 1, so the list must not be
        /// null.
        /// </summary>
        bool WriteExterior(SimpleFileWriter fileWriter, List<int> exterior)
        {
            fileWriter.WriteLine("exterior:");
            fileWriter.Write("  1 vertices: [");
            for (int i = 0; i < exterior.Count; i++)
            {
                fileWriter.Write(string.Format("{0}", exterior[i]));
                if (i != exterior.Count - 1)
                    fileWriter.Write(",");
            }
            fileWriter.Write("]\n");

            fileWriter.WriteLine("");
            return true;
        }

        #endregion Generation Process
    }
}
