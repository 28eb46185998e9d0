/*
 * Builds the 2D section description for one scenario and writes it out section by section. It
 * takes the scenario's world-space contours for each geometry node and groups them by property and
 * by role. Large polygons are simplified, and weak layers, tension cracks and slip surfaces are
 * clipped against the external boundary. Every point is turned into a 1-based index into one
 * shared UniqueVertexDictionary, which the clipping helpers receive by ref. That table must be
 * complete before WriteVertices runs, so all clipping happens first and the writers come last, in
 * the order of the file's sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RFC;
using Slide3;
using System.Windows.Media.Media3D;
using System.Collections.ObjectModel;

namespace Slide3 {
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter {
        /// <summary>
        /// Returns false with FailureReason set when the slope/exterior or the cells can't be
        /// built; otherwise returns the combined result of every section writer. The method also
        /// resets the _minX/_minY/_maxX/_maxY bounding box as a side effect.
        /// </summary>
        private bool WriteScenarioFile(SimpleFileWriter fileWriter, SlideSectionPlaneNodeData scenario) {
            // The contour map is wrapped read-only because several role filters below enumerate
            // the same map and must see identical contents.
            IReadOnlyDictionary<GeometryNode, List<PolygonWithHoles>> gnToContoursDict =
                                new ReadOnlyDictionary<GeometryNode, List<PolygonWithHoles>>(scenario.GeometryTo2DContoursInWorldSpace());

            // The collector is built once and used for two things: property contours for the
            // current stage, and the initial vertex table built with _epsilon.
            var propertyBoundariesCollector = new PropertyBoundariesCollector(gnToContoursDict, scenario);
            IDictionary<PropertyData, List<PolygonWithHoles>> propertyContourDict =
                propertyBoundariesCollector.GetContours(_currentStage);

            // collect indices to don't have to compare point values to check if they're the same
            UniqueVertexDictionary verticesDictionary =
                    propertyBoundariesCollector.CollectBounariesVertices(_currentStage, _epsilon);
            // The property polygons and holes, minus excavation materials, serve as the reference
            // entities when large contours are simplified below.
            var propertyBoundaries =
                CollectBoundaries(new ReadOnlyDictionary<PropertyData, List<PolygonWithHoles>>(propertyContourDict));

            // Collects the point lists of every role-based entity added below, without their
            // nodes, as input for the boundary clean-up step.
            var otherBoundaries = new List<List<Point>>();

            // export water surface
            var waterSurfaces =
                CollectGeometriesByRole(gnToContoursDict, CAD3DGraph.WATERSURFACE_ROLE);
            // The tuples keep their geometry node because the materials and groundwater writers
            // need the node as well as the points.
            var waterSurfaceTuples = ConvertContoursToLstPts(waterSurfaces, propertyBoundaries);
            AddToOtherBoundaries(ref otherBoundaries, waterSurfaceTuples);

            // export of external boundaries
            var externalRoles = new List<string> { CAD3DGraph.RESULT_ROLE };
            var externalBoundaryGeometries = CollectGeometriesByRoles(gnToContoursDict, externalRoles);
            var externalBoundaries = ConvertContoursToLstPts(externalBoundaryGeometries, propertyBoundaries);
            AddToOtherBoundaries(ref otherBoundaries, externalBoundaries);

            // export of surfaces
            var surfaceRoles = new List<string> { CAD3DGraph.SURFACE_ROLE };
            var surfaceGeometries = CollectGeometriesByRoles(gnToContoursDict, surfaceRoles);
            var surfaces = ConvertContoursToLstPts(surfaceGeometries, propertyBoundaries);
            AddToOtherBoundaries(ref otherBoundaries, surfaces);

            // export weak layer surfaces
            var weakLayerSurfaceGeometries = CollectGeometriesByRole(gnToContoursDict, CAD3DGraph.WEAKLAYERSURFACE_ROLE);
            var weakLayerSurfaces = ConvertContoursToLstPts(weakLayerSurfaceGeometries, propertyBoundaries);
            AddToOtherBoundaries(ref otherBoundaries, weakLayerSurfaces);

            // anisotropic surfaces
            var anisoSurfacesGeometries = CollectGeometriesByRole(gnToContoursDict, CAD3DGraph.ANISOTROPICSURFACE_ROLE);
            // The true argument turns off simplification for anisotropic surfaces, whatever their
            // point count.
            var anisoSurfaces = ConvertContoursToLstPts(anisoSurfacesGeometries, propertyBoundaries, true);
            AddToOtherBoundaries(ref otherBoundaries, anisoSurfaces);

            // export tension cracks
            var tensionCrackGeometries = CollectGeometriesByRole(gnToContoursDict, CAD3DGraph.TENSIONCRACK_ROLE);
            var tensionCracks = ConvertContoursToLstPts(tensionCrackGeometries, propertyBoundaries);
            AddToOtherBoundaries(ref otherBoundaries, tensionCracks);

            // export loads
            var loadingGeometries = CollectGeometryNodes(gnToContoursDict, CAD3DGraph.LOAD_ROLE);

            // export bolts as anchors
            var slopeLimitGeometries = CollectGeometriesByRole(gnToContoursDict, CAD3DGraph.BOLT_ROLE);
            // These are bolt-role contours. They join the boundaries used for clean-up and are
            // written later by WriteAnchors.
            var slopeLimits = ConvertContoursToLstPts(slopeLimitGeometries, propertyBoundaries);
            AddToOtherBoundaries(ref otherBoundaries, slopeLimits);

            // The clean-up step produces the external boundary. Everything clipped below uses it
            // as the clipping region, and WriteGeometryInfo writes it together with the reduced
            // boundaries.
            List<Point> externalBoundary = null;
            List<List<Point>> reducedOtherBoundaries = null;
            GeometryCleanUpAndProduceCorrectBoundaries(verticesDictionary, propertyBoundaries,
                out externalBoundary, out reducedOtherBoundaries, otherBoundaries);

            // The box starts at opposite extremes so the first point sets all four values.
            // Example: points (0,0), (10,5), (3,-2) give min (0,-2) and max (10,5). An empty
            // boundary leaves the extremes in place.
            _minX = double.MaxValue;
            _minY = double.MaxValue;
            _maxX = double.MinValue;
            _maxY = double.MinValue;
            foreach (Point p in externalBoundary) {
                _minX = Math.Min(_minX, p.X);
                _minY = Math.Min(_minY, p.Y);
                _maxX = Math.Max(_maxX, p.X);
                _maxY = Math.Max(_maxY, p.Y);
            }

            // clip weak layers against external boundary
            var clippedWeakLayers = GetClippedWeakLayers(weakLayerSurfaces, externalBoundary, ref verticesDictionary);

            // clip potential user defined surface
            Tuple<GeometryNode, List<Point>> manualSearchingTuple = null;
            // Stays empty unless manual searching is on; it carries the vertex indices of the
            // single user-defined slip surface.
            var clippedSurfacePoints = new List<int>();
            var surfaceForOptions = new List<Tuple<GeometryNode, List<Point>>>();

            // Two attempts are made to pick the surface. First, the surface-role tuple whose first
            // applied property has _selectedUserDefinedSurfaceID. Failing that, any surface-role
            // tuple. Either may be null, in which case nothing is clipped or added.
            if (_project.SurfOptions.IsManualSearching) {
                // Find the first selected surface in the list of surfaces. We can presume there's only one.
                manualSearchingTuple = surfaces.FirstOrDefault(n => ((CAD3DNode) n.Item1).Role == CAD3DGraph.SURFACE_ROLE && ((RFC.StageFactors.BaseStageDictionary<PropertyData>) n.Item1.AppliedProperties).GetFirstOfType<PropertyData>().ID == _selectedUserDefinedSurfaceID);
                // Presumably the load condition is not filtering properly, so explicitly check for the surface role
                if (manualSearchingTuple == null)
                    manualSearchingTuple = surfaces.FirstOrDefault(n => ((CAD3DNode)n.Item1).Role == CAD3DGraph.SURFACE_ROLE);
                // Only the first clipped piece is used. If the surface does not cross the
                // boundary, the result is an empty list and an issue is recorded.
                clippedSurfacePoints = GetClippedUserDefinedSurface(manualSearchingTuple, externalBoundary, ref verticesDictionary);

                if (manualSearchingTuple != null)
                    surfaceForOptions.Add(manualSearchingTuple);
            }

            // When the failure surface is exported, the result-role contours are also clipped and
            // written as slip surfaces.
            if (_exportFailureSurface) {
                // The failure surface should be the pertinent surface to analyze, so just add it to list of boundaries
                surfaceForOptions.AddRange(externalBoundaries);
            }

            // Needed for Lowest/Critical surface output
            var clippedSurfaces = GetClippedUserDefinedSurfaces(surfaceForOptions, externalBoundary, ref verticesDictionary);

            // clip tension cracks against external boundary
            var clippedTensionCracks = GetClippedTensionCracks(tensionCracks, externalBoundary, ref verticesDictionary);

            // calculate slope order, around and clip against external boundary
            List<int> slopeMaterials;
            // CalculateSlopeAndExterior fills three outputs: slopeMaterials with 1-based vertex
            // ids, the slope limit pairs, and the exterior ids.
            List<Tuple<Point, Point>> slopeLimitsList;
            List<int> exterior;
            if (!CalculateSlopeAndExterior(externalBoundary, verticesDictionary, out slopeMaterials, out slopeLimitsList, out exterior)) {
                FailureReason = "Error: Unable to export due to inability to create slope.";
                return false;
            }

            //Check 3D slope limit and use that for slope calc
            var sliceLimits =
                CollectGeometriesByRoles(gnToContoursDict, new List<string>() { CAD3DGraph.SLOPELIMIT_ROLE, CAD3DGraph.SLOPELIMITAREA_ROLE,
                    CAD3DGraph.SLOPELIMITENTITY_ROLE, CAD3DGraph.SLOPELIMITNPSURFACE_ROLE, CAD3DGraph.SLOPELIMITZSURFACE_ROLE});
            var sliceLimitGeometry = ConvertContoursToLstPts(sliceLimits, propertyBoundaries);
            // This override applies only when at least one slope-limit node has LimitType NoLimit.
            // In that case, if the slice limits lie inside the 3D limit, the single pair found
            // replaces whatever slope limits were calculated.
            if (sliceLimitGeometry.Select(g => g.Item1).OfType<SlopeLimitGeometryNode>().Where(n => CAD3DGraph.IsSlopeLimitRole(n.Role)
                     && n.current_property.LimitType == SlopeLimitData.SlopeLimitType.NoLimit).Any()) {
                //Check if we've got any points outside 3D Slice in which case do nothing
                //if any points are outside they user has defined wrong - the purpose of this code is to restrict slice to a smaller range.
                Point leftPt, rightPt;
                if (GetSlopeLimitsFromCompletelyInside3DLimit(sliceLimitGeometry, slopeMaterials, verticesDictionary,
                                                                  out leftPt, out rightPt)) {
                    slopeLimitsList.Clear();
                    slopeLimitsList.Add(new Tuple<Point, Point>(leftPt, rightPt));

                }
            }

            // default to true (left to right)
            bool lrSlopeSelected = true;

            // Check if we have a saved slope failure direction. If it is defined from the scenario,
            // prioritize using that over the geometry determined direction for consistency sake
            if (scenario == null || scenario.SlopeFailureDirection == SlideSectionPlaneNodeData.SlopeDirection.Auto) {
                // Slope ids are 1-based, so id 1 reads verticesDictionary[0].
                IEnumerable<Point> slopePoints = 
                    from id in slopeMaterials
                    select verticesDictionary[id - 1]; // because of DB's 1-based IDs

                // Auto derives the direction from the slope points. An explicit RightToLeft sets
                // the flag to false, and any other explicit choice keeps the default true.
                if (scenario.SlopeFailureDirection == SlideSectionPlaneNodeData.SlopeDirection.Auto) {
                    DetermineSlopeDirectionFromGeometry(slopePoints, out lrSlopeSelected);
                }
            } else if (scenario.SlopeFailureDirection == SlideSectionPlaneNodeData.SlopeDirection.RightToLeft)
                lrSlopeSelected = false;

            // cells
            List<Tuple<int, int, int, int, string>> cellList;
            // GetCells fails with the same message as the slope step.
            if (!GetCells(propertyContourDict, verticesDictionary, scenario, out cellList)) {
                FailureReason = "Error: Unable to export due to inability to create slope.";
                return false;
            }

            // Each writer is combined with &= rather than a short-circuit, so every section is
            // still written after an earlier one fails, and the result is false if any one failed.
            bool writeSucceeded = WriteScenarioModelDescription(fileWriter, lrSlopeSelected, scenario.sectionExportID);

            writeSucceeded &= WriteSideForceFunction(fileWriter);

            writeSucceeded &= WriteMaterialsScenario(fileWriter, waterSurfaceTuples, anisoSurfaces);
            writeSucceeded &= Write3DSectionalInfo(fileWriter, scenario);
            writeSucceeded &= WriteDesignStandards(fileWriter);
            writeSucceeded &= WriteProbabilityAnalysis(fileWriter);
            // Vertices are written only after all clipping, so indices that GetVertexIndices added
            // for clipped pieces are present in the table.
            writeSucceeded &= WriteVertices(fileWriter, verticesDictionary);
            writeSucceeded &= WriteCells(fileWriter, cellList);
            writeSucceeded &= WriteGroundwater(fileWriter, waterSurfaceTuples, verticesDictionary, externalBoundary, scenario);
            writeSucceeded &= WriteTensionCracks(fileWriter, clippedTensionCracks);
            writeSucceeded &= WriteGenAnisoAdvancedOptions(fileWriter);
            writeSucceeded &= WriteAnisotropicSurfaces(fileWriter, anisoSurfaces, verticesDictionary, scenario);
            writeSucceeded &= WriteWeakLayers(fileWriter, clippedWeakLayers);
            writeSucceeded &= WriteSlope(fileWriter, slopeMaterials);
            writeSucceeded &= WriteCircularNonCircularAnalysisSlices(fileWriter);
            writeSucceeded &= WriteExterior(fileWriter, exterior);
            writeSucceeded &= WriteLoads(fileWriter, scenario, loadingGeometries);
            writeSucceeded &= WriteAnchors(fileWriter, slopeLimits);
            writeSucceeded &= WriteSlopeLimits(fileWriter, slopeLimitsList);
            // WriteGrids receives the inverted direction flag, which is true when the slope is
            // right to left.
            writeSucceeded &= WriteGrids(fileWriter, slopeMaterials, verticesDictionary, !lrSlopeSelected);
            writeSucceeded &= WriteSurfaces(fileWriter, clippedSurfaces, verticesDictionary);
            writeSucceeded &= WriteSlipSurfaceOptions(fileWriter, manualSearchingTuple, clippedSurfacePoints,
                                                      verticesDictionary);
            writeSucceeded &= WriteStatsMaterials(fileWriter);
            writeSucceeded &= WriteInterface(fileWriter);
            writeSucceeded &= WriteGSIParameters(fileWriter);
            writeSucceeded &= WritePropertyColors(fileWriter);
            writeSucceeded &= WriteGeometryInfo(fileWriter, externalBoundary, reducedOtherBoundaries);

            return writeSucceeded;
        }

        /// <summary>
        /// Only the point lists are kept; the geometry node of each tuple is dropped.
        /// </summary>
        private void AddToOtherBoundaries(ref List<List<Point>> otherBoundaries,
                                          List<Tuple<GeometryNode, List<Point>>> tuples) {
            foreach (var tuple in tuples) {
                otherBoundaries.Add(tuple.Item2);
            }
        }

        /// <summary>
        /// Writes one block for circular analysis and one for noncircular analysis. Each has an
        /// indented slice count taken from the project's NumColumns, followed by a blank line.
        /// </summary>
        private bool WriteCircularNonCircularAnalysisSlices(SimpleFileWriter fileWriter) {
            List<string> analysisTypeNames = new List<string>() { "circular analysis", "noncircular analysis" };
            foreach (string analysisTypeName in analysisTypeNames) {
                fileWriter.WriteLine(analysisTypeName + ":");
                fileWriter.AddOneIndent();
                fileWriter.WriteLine("slices: " + _project.AnalysisSetting.NumColumns);
                fileWriter.RemoveOneIndent();
                fileWriter.WriteLine("");
            }
            return true;
        }

        /// <summary>
        /// Returns an empty list if any input is null. Nodes other than the two weak-layer node
        /// types are skipped. A layer that leaves and re-enters the boundary yields one entry per
        /// clipped piece, each entry pairing vertex indices with the same 1-based material index.
        /// </summary>
        private List<Tuple<List<int>, int>> GetClippedWeakLayers(List<Tuple<GeometryNode, List<Point>>> weakLayers, List<Point> externalBoundary, ref UniqueVertexDictionary verticesDictionary) {
            List<Tuple<List<int>, int>> theList = new List<Tuple<List<int>, int>>();

            if (weakLayers != null && externalBoundary != null && verticesDictionary != null) {
                foreach (Tuple<GeometryNode, List<Point>> weakLayer in weakLayers) {
                    PropertyData PPD;
                    if (weakLayer.Item1 is WeakLayerSurfaceGeometryNode) {
                        PPD = (weakLayer.Item1 as WeakLayerSurfaceGeometryNode).current_property;

                    }
                    else if (weakLayer.Item1 is WeakLayerSurfaceByLocationNode) {
                        PPD = (weakLayer.Item1 as WeakLayerSurfaceByLocationNode).current_property;
                    }
                    else {
                        continue;
                    }

                    // The material index is looked up in _lstMaterialsToExport, so it matches the
                    // material numbering written for this export.
                    int oneBasedMaterialIndex = GetOneBasedPropertyIndexFromLst((PPD as WeakLayerSurfaceData).MaterialID, _lstMaterialsToExport);

                    foreach (IList<Point> surface in Geometry2DHelper.ClipPolylineInRegion(weakLayer.Item2, externalBoundary, _epsilon)) {
                        // The local only aliases the clipped piece, because a foreach variable
                        // can't be passed by ref. OrderPointsLeftToRight reverses that piece in
                        // place.
                        IList<Point> surfaceCopy = surface;
                        OrderPointsLeftToRight(ref surfaceCopy);
                        theList.Add(Tuple.Create(GetVertexIndices(surfaceCopy, ref verticesDictionary), oneBasedMaterialIndex));
                    }
                }
            }
            return theList;
        }

        /// <summary>
        /// Works like the weak-layer clipping, but keeps every clipped piece of every surface with
        /// no material. WriteSurfaces uses the result for lowest/critical surface output.
        /// </summary>
        private List<List<int>> GetClippedUserDefinedSurfaces(List<Tuple<GeometryNode, List<Point>>> resultSurfaces, List<Point> externalBoundary, ref UniqueVertexDictionary verticesDictionary) {
            List<List<int>> theList = new List<List<int>>();

            if (resultSurfaces != null && externalBoundary != null && verticesDictionary != null) {
                foreach (Tuple<GeometryNode, List<Point>> resultSurface in resultSurfaces) {
                    foreach (IList<Point> surface in Geometry2DHelper.ClipPolylineInRegion(resultSurface.Item2, externalBoundary, _epsilon)) {
                        IList<Point> surfaceCopy = surface;
                        OrderPointsLeftToRight(ref surfaceCopy);
                        theList.Add(GetVertexIndices(surfaceCopy, ref verticesDictionary));
                    }
                }
            }
            return theList;
        }

        /// <summary>
        /// Returns an empty list when the tuple, the boundary or the table is null. Returns the
        /// same when clipping yields nothing, and in that case also records the "User Defined Does
        /// Not Intersect" issue.
        /// </summary>
        private List<int> GetClippedUserDefinedSurface(Tuple<GeometryNode, List<Point>> userSurface, List<Point> externalBoundary, ref UniqueVertexDictionary verticesDictionary) {
            List<int> theList = new List<int>();

            if (userSurface != null && externalBoundary != null && verticesDictionary != null) {
                var resultSurface = Geometry2DHelper.ClipPolylineInRegion(userSurface.Item2, externalBoundary, _epsilon).FirstOrDefault();
                if (resultSurface == null) {
                    Issues["User Defined Does Not Intersect"] =
                               "User Defined Surface does not intersect properly with the 2D section. Surface will not be exported.";
                    return theList;
                }
                // Only the first clipped piece is kept, even if the surface crosses the boundary
                // more than once.
                IList<Point> surfaceClone = resultSurface;

                OrderPointsLeftToRight(ref surfaceClone);
                theList = GetVertexIndices(surfaceClone, ref verticesDictionary);
            }
            return theList;
        }

        /// <summary>
        /// Each clipped crack piece is paired with its node's property, cast to TensionCrackData.
        /// Nodes that are neither crack node type are skipped.
        /// </summary>
        private List<Tuple<List<int>, TensionCrackData>> GetClippedTensionCracks(List<Tuple<GeometryNode, List<Point>>> tensionCracks, List<Point> externalBoundary, ref UniqueVertexDictionary verticesDictionary) {
            List<Tuple<List<int>, TensionCrackData>> theList = new List<Tuple<List<int>, TensionCrackData>>();

            if (tensionCracks != null && externalBoundary != null && verticesDictionary != null) {
                foreach (Tuple<GeometryNode, List<Point>> tuple in tensionCracks) {
                    PropertyData propertyData;
                    if (tuple.Item1 is TensionCrackGeometryNode)
                        propertyData = (tuple.Item1 as TensionCrackGeometryNode).current_property;
                    else if (tuple.Item1 is TensionCrackByLocationNode)
                        propertyData = (tuple.Item1 as TensionCrackByLocationNode).current_property;
                    else
                        continue;

                    foreach (IList<Point> tensionCrack in Geometry2DHelper.ClipPolylineInRegion(tuple.Item2, externalBoundary, _epsilon)) {
                        IList<Point> tensionCrackCopy = tensionCrack;
                        OrderPointsLeftToRight(ref tensionCrackCopy);
                        theList.Add(Tuple.Create(GetVertexIndices(tensionCrackCopy, ref verticesDictionary), propertyData as TensionCrackData));
                    }
                }
            }
            return theList;
        }

        /// <summary>
        /// Compares only the two endpoints, so a polyline that doubles back is still only reversed
        /// as a whole. Example: (5,0),(3,1),(1,2) becomes (1,2),(3,1),(5,0). Lists with fewer than
        /// two points, or with equal end X values, are left unchanged.
        /// </summary>
        private void OrderPointsLeftToRight(ref IList<Point> surface) {
            int numPts = surface.Count;
            if (numPts >= 2) {
                if (surface.First().X > surface.Last().X) {
                    // Swapping the first half with the mirrored second half reverses the list.
                    // With an odd count, the middle point stays where it is.
                    for (int i = 0; i < numPts / 2; i++) {
                        Point p0 = surface[i];
                        Point p = surface[numPts - 1 - i];
                        surface[i] = p;
                        surface[numPts - 1 - i] = p0;
                    }
                }
            }
        }

        /// <summary>
        /// Each point is added to the shared table if the table does not already contain it, so
        /// repeated or matching points map to one index. Example: in a table of 4 points, a new
        /// point is stored at position 4 and returned as 5.
        /// </summary>
        private List<int> GetVertexIndices(IList<Point> surface, ref UniqueVertexDictionary verticesDictionary) {
            List<int> theList = new List<int>();

            foreach(Point p in surface) {
                if(!verticesDictionary.Contains(p)) {
                    verticesDictionary.Add(p);
                }
                // IndexOf is 0-based, while the written vertex ids start at 1.
                int index = verticesDictionary.IndexOf(p) + 1; // +1 for 1-based vertex indices
                theList.Add(index);
            }

            return theList;
        }

        /// <summary>
        /// Unlike the role filters below, this returns only the nodes, without their contours, for
        /// WriteLoads.
        /// </summary>
        private List<GeometryNode> CollectGeometryNodes(IReadOnlyDictionary<GeometryNode, List<PolygonWithHoles>> gnToContoursDict, string role) {
            var geometryNodes = new List<GeometryNode>();
            foreach (KeyValuePair<GeometryNode, List<PolygonWithHoles>> kv in gnToContoursDict) {
                if (kv.Key.Role == role) {
                    geometryNodes.Add(kv.Key);
                }
            }
            return geometryNodes;
        }

        /// <summary>
        /// Each polygon's outer boundary and each hole becomes its own tuple tagged with the same
        /// node, unless the polygon is simplified. In that case only the simplified outer boundary
        /// is returned and its holes are dropped.
        /// </summary>
        private List<Tuple<GeometryNode, List<Point>>> ConvertContoursToLstPts(IDictionary<GeometryNode, List<PolygonWithHoles>> geometryDict, List<List<Point>> other_entities, bool forceNoCleanup = false) {
            // normally, we want to simplify weak layers and other polygons that are part of hte clipping region
            // but when we are dealing with these polygons that are outside of it, they don't need clipping so we want
            // to force no cleanup on them

            List<Tuple<GeometryNode, List<Point>>> theList = new List<Tuple<GeometryNode, List<Point>>>();
            foreach (var pair in geometryDict) {
                GeometryNode gn = pair.Key;
                foreach (PolygonWithHoles pwh in pair.Value) {
                    // Simplification applies above 30 points when _geomCleanup is set, or above
                    // 100 points in any case. Example: 50 points with clean-up off stays as is,
                    // while 150 points is simplified.
                    if ((pwh.Boundary.Count > 30 && _geomCleanup) || pwh.Boundary.Count > 100) {
                        if (!forceNoCleanup) {
                            List<List<Point>> boundary = new List<List<Point>>() { pwh.Boundary };
                            // On failure an issue is recorded, and the boundary that
                            // SimplifyBoundaries left in the list is still used.
                            if (!Slide3.Functions.GeometryHelper.SimplifyBoundaries(ref boundary, other_entities, -1)) {
                                // For some reason, simplify boundaries has failed in releases of the software.
                                // Let's add an issue so we can record this and help diagnose why the
                                // boundary simplification failed
                                _issues[BOUNDARY_SIMPLIFICATION_ISSUE_KEY] = BOUNDARY_SIMPLIFICATION_ISSUE_VALUE;
                            }

                            theList.Add(Tuple.Create(gn, boundary[0]));
                            continue;
                        }
                    }

                    theList.Add(Tuple.Create(gn, pwh.Boundary));
                    if (pwh.Holes != null) {
                        foreach (List<Point> hole in pwh.Holes) {
                            theList.Add(Tuple.Create(gn, hole));
                        }
                    }
                }
            }
            return theList;
        }

        /// <summary>
        /// Matches the node's Role by exact string equality and keeps the node's full contour list.
        /// </summary>
        private IDictionary<GeometryNode, List<PolygonWithHoles>>
            CollectGeometriesByRole(IReadOnlyDictionary<GeometryNode, List<PolygonWithHoles>> gnToContoursDict, string geometryRole)
        {
            IDictionary<GeometryNode, List<PolygonWithHoles>> geometryDict =
                new Dictionary<GeometryNode, List<PolygonWithHoles>>();
            foreach (KeyValuePair<GeometryNode, List<PolygonWithHoles>> kv in gnToContoursDict) {
                GeometryNode gn = kv.Key;
                if (gn.Role == geometryRole) {
                    geometryDict.Add(kv);
                }
            }
            return geometryDict;
        }

        /// <summary>
        /// The break adds a node at most once, even if the role list repeats a role; a second Add
        /// of the same key would throw.
        /// </summary>
        private static IDictionary<GeometryNode, List<PolygonWithHoles>>
            CollectGeometriesByRoles(IReadOnlyDictionary<GeometryNode, List<PolygonWithHoles>> gnToContoursDict, List<string> geometryRoles)
        {
            IDictionary<GeometryNode, List<PolygonWithHoles>> geometryDict =
                new Dictionary<GeometryNode, List<PolygonWithHoles>>();
            foreach (KeyValuePair<GeometryNode, List<PolygonWithHoles>> kv in gnToContoursDict) {
                GeometryNode gn = kv.Key;
                foreach (var geometryRole in geometryRoles) {
                    if (gn.Role == geometryRole) {
                        geometryDict.Add(kv);
                        break;
                    }
                }
            }
            return geometryDict;
        }

        /// <summary>
        /// Adds every point of every boundary to a new table that uses the given tolerance, 1e-5 by
        /// default.
        /// </summary>
        private UniqueVertexDictionary CollectVertices(List<List<Point>> allBoundaries, double epsilon = 1e-5) {
            UniqueVertexDictionary verticesDictionary = new UniqueVertexDictionary(epsilon);
            foreach (List<Point> boundary in allBoundaries) {
                foreach (Point pt in boundary) {
                    verticesDictionary.Add(pt);
                }
            }
            return verticesDictionary;
        }

        /// <summary>
        /// Excavation materials are skipped. For each other polygon, the outer boundary comes
        /// first, followed by its holes.
        /// </summary>
        private static List<List<Point>> CollectBoundaries(IReadOnlyDictionary<PropertyData, List<PolygonWithHoles>> gnToContoursDict) {
            List<List<Point>> boundaries = new List<List<Point>>();
            foreach (var pair in gnToContoursDict) {
                if (pair.Key is ExcavationMaterial) {
                    continue;
                }
                foreach (PolygonWithHoles pwh in pair.Value) {
                    boundaries.Add(pwh.Boundary);
                    boundaries.AddRange(pwh.Holes);
                }
            }
            return boundaries;
        }
    }
}
