/*
 * Writes the material list, decides slope direction, and writes the block model section for a
 * planar section export. WriteMaterialsScenario walks _lstMaterialsToExport and hands each
 * material, with a running soil number, to WriteMaterialScenario. Each material line holds a water
 * value picked by _exportedWaterMethod, a water table or piezometric line reference found by
 * matching the material's water surface ID against waterSurfaces, a hutype flag, and an optional
 * anisotropic surface index. Two helpers derive slope direction from vertices: one from extreme
 * elevations, one from a vertical ray cast from the scenario pivot. WriteBlockModelSectionFile
 * writes section header values, then for each 2D cell in the section range the material index and
 * statistic values of the matching 3D block.
 */
using devDept.Geometry;
using RFC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RFCCore;
using devDept.Eyeshot;
using BlockModelSectionCreatorInterop;
using Slide3BlockModel;
using EntityOperators;

namespace Slide3
{
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        #region Methods

        /// <summary>
        /// Writes the "material types:" header, one line per material and a trailing blank line;
        /// only a missing writer sets FailureReason and returns false.
        /// </summary>
        private bool WriteMaterialsScenario(SimpleFileWriter fileWriter, List<Tuple<GeometryNode, List<Point>>> waterSurfaces, List<Tuple<GeometryNode, List<Point>>> anisotropicSurfaces)
        {
            if (fileWriter != null)
            {
                // Soil numbers start at 1 and advance only when a line was written, so a null
                // material leaves no gap: materials A, null, B give soil1 and soil2.
                int matCount = 1;
                fileWriter.WriteLine("material types:");
                foreach (var mat in _lstMaterialsToExport)
                {
                    if (this.WriteMaterialScenario(fileWriter, mat, matCount, waterSurfaces, anisotropicSurfaces))
                    {
                        matCount++;
                    }
                }
                fileWriter.WriteLine("");
                return true;
            }
            else
            {
                FailureReason = "Error: Unable to export due to inability to write materials.";
                return false;
            }
        }

        //water:         0 -> hu  1 -> ru  2 -> 1 grid   3 -> hu
        //wtable: 1 or 0
        //piezo:   int of piezo line
        private bool WriteMaterialScenario(SimpleFileWriter fileWriter, MaterialData mat, int count, List<Tuple<GeometryNode, List<Point>>> waterSurfaces,
            List<Tuple<GeometryNode, List<Point>>> anisotropicSurfaces)
        {
            // Returning false here writes nothing, which is what keeps the caller's soil count
            // from advancing.
            if (fileWriter == null || mat == null)
            {
                return false;
            }

            fileWriter.Write("  ");
            fileWriter.Write("soil" + count.ToString() + " = ");

            // Hu is written for water surfaces, Ru for the Ru coefficient, a 0/1 flag for grids,
            // and Hu again for any other method.
            if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.WATER_SURFACES)
            {
                fileWriter.Write("water: " + mat.HuValue);
            }
            else if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT)
            {
                fileWriter.Write("water: " + mat.RuValue);
            }
            else if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.GRIDS)
            {
                //ok, if it is grids, it must have an id in the export grids
                if (mat.groundwaterMethod == GroundwaterSettings.GroundwaterMethod.GRIDS &&
                    mat.WaterGridID == _exportedWaterGridID)
                {
                    // 1 only when the material itself uses grids and its grid ID equals the
                    // exported grid ID; every other material gets 0.
                    fileWriter.Write("water: 1");
                }
                else
                {
                    fileWriter.Write("water: 0");
                }
            }
            else
            {
                fileWriter.Write("water: " + mat.HuValue);
            }

            //do we output water table?
            fileWriter.Write(" ");
            string waterText = "";
            // Piezometric lines are numbered from 1 in waterSurfaces order, and the counter
            // advances only past piezometric surfaces that don't match. Example: [piezo P1, water
            // table T, piezo P2] with the material on P2 gives "piezo: 2".
            int piezoDataCount = 1;
            if (waterSurfaces != null)
            {
                foreach (var tuple in waterSurfaces) //could match
                {
                    var node = tuple.Item1;
                    if (node?.AppliedProperties != null)
                    {
                        // Properties are read for the current stage; a surface without
                        // WaterSurfaceData at that stage is skipped and doesn't count as a
                        // piezometric line.
                        var water = node.AppliedProperties[this._currentStage] as WaterSurfaceData;
                        if (water != null)
                        {
                            if (water.role_sub_type == RFCCore.ExportToSlideCommon.SubWaterRoles.WATER_TABLE)
                            {
                                if (mat.WaterSurfaceID != node.UID)
                                {
                                    // Another material's water table is passed over without
                                    // changing the piezo numbering.
                                    continue;
                                }
                                waterText = "wtable: 1 ";
                                break;
                            }
                            else if (water.role_sub_type == RFCCore.ExportToSlideCommon.SubWaterRoles.PIEZOMETRIC_SURFACE)
                            {
                                if (mat.WaterSurfaceID == node.UID)
                                {
                                    waterText = "piezo: " + piezoDataCount.ToString() + " ";
                                    break;
                                }
                                piezoDataCount++;
                            }
                        }
                    }
                }
            }
            // With no match, or a null waterSurfaces, the material is written with no water table.
            // After it comes hutype: 0 for a custom Hu type, 1 otherwise.
            if (waterText == "")
            {
                waterText = "wtable: 0 ";
            }
            fileWriter.Write(waterText);

            //specify the groundwater method type
            fileWriter.Write("hutype: " + (mat.huType == MaterialData.HuType.CUSTOM ? 0 : 1) + " ");

            //check anisotropic
            int anisotropicSurfaceIndex = -1;
            // The anisotropic index is reached only through strength slot 13 holding a
            // GeneralizedAnisotropicStrength with a selected function. That function is looked up
            // in _lstNewGeneralizedAnisotropicFunctions, but only when the project's function
            // library is also present.
            if (mat.Strengths != null && anisotropicSurfaces != null && mat.Strengths.IsValidIndex(13))
            {
                GeneralizedAnisotropicStrength gas = mat.Strengths[13] as GeneralizedAnisotropicStrength;
                if (!String.IsNullOrEmpty(gas?.SelectedFunctionID))
                {
                    if (_project?.functionLibrary?.GeneralizedAnisotropicFunctions != null && _lstNewGeneralizedAnisotropicFunctions.Any(fn => fn.UUID == gas.SelectedFunctionID))
                    {
                        var func = _lstNewGeneralizedAnisotropicFunctions.FirstOrDefault(fn => fn.UUID == gas.SelectedFunctionID);
                        if(func?.DataPoints.Count != 0)
                        {
                            // Only the first data point's surface decides the index.
                            var firstPt = func.DataPoints.First();
                            if(firstPt?.SurfaceID != null)
                            {
                                for (int anisotropicSurfaceCount = 0; anisotropicSurfaceCount < anisotropicSurfaces.Count;anisotropicSurfaceCount++)
                                {
                                    if(firstPt.SurfaceID == anisotropicSurfaces[anisotropicSurfaceCount]?.Item1?.UID)
                                    {
                                        // Stored one-based, so position 0 in anisotropicSurfaces
                                        // is written as 1. The -1 start value means no match and
                                        // leaves the field out.
                                        anisotropicSurfaceIndex = anisotropicSurfaceCount + 1; //not zero index
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if(anisotropicSurfaceIndex != -1)
            {
                fileWriter.Write("aniso_surface: " + anisotropicSurfaceIndex.ToString() + " ");
            }

            // Every material line that passed the null check ends here, with or without the
            // optional aniso_surface field.
            fileWriter.Write("\n");
            return true;
        }

        /// <summary>
        /// Finds the largest X among the lowest vertices and among the highest vertices, and
        /// reports left-to-right when the low point lies further right. Example: lowest at (10,0)
        /// and highest at (0,5) give 10 &gt; 0, so true.
        /// </summary>
        private void DetermineSlopeDirectionFromGeometry(IEnumerable<Point> slopeVertices, out bool isLeftToRight)
        {
            UniqueVertexDictionary slopeVertexDictionary = new UniqueVertexDictionary();
            foreach (Point pt in slopeVertices)
            {
                slopeVertexDictionary.Add(pt);
            }

            var minElevation = slopeVertexDictionary.Min(pt => pt.Y);
            var maxElevation = slopeVertexDictionary.Max(pt => pt.Y);
            var minElevationMaxX = slopeVertexDictionary.Where(pt => pt.Y == minElevation).Max(pt => pt.X);
            var maxElevationMaxX = slopeVertexDictionary.Where(pt => pt.Y == maxElevation).Max(pt => pt.X);

            // Equal X values for the low and high points give false.
            isLeftToRight = (minElevationMaxX > maxElevationMaxX);
        }

        /// <summary>
        /// Casts a ray upward from the scenario pivot, takes its first crossing with the slope
        /// polyline, and compares that crossing's X with the rightmost X of the lowest vertices.
        /// </summary>
        private void DetermineSlopeDirectionFromPivot(SlideSectionPlaneNodeData slideScenario, IEnumerable<Point> slopeVertices, out bool isLeftToRight)
        {
            //get slope min X
            UniqueVertexDictionary slopeVertexDictionary = new UniqueVertexDictionary();
            foreach (Point pt in slopeVertices)
            {
                slopeVertexDictionary.Add(pt);
            }

            //if exterior, the pivot will be outside slope, actually hard to determine direction
            //what we will do is shoot a ray from the pivot up, collide with contour, then use that as the pivot
            var slideScenarioPt = new Point3D(slideScenario.x, slideScenario.y, 1);
            // The pivot (x, y, 1) goes through the inverse of the 2D-to-3D transform to land in
            // the section's 2D frame. Invert works in place on the returned transform.
            Transformation trans = slideScenario.Get2DWorldSpaceTo3DTransform();
            trans.Invert();
            slideScenarioPt.TransformBy(trans);
            var slideScenarioPt2D = new Point(slideScenarioPt.X, slideScenarioPt.Y);

            SingleItemBuffer<double> ox = new SingleItemBuffer<double>();
            SingleItemBuffer<double> oy = new SingleItemBuffer<double>();
            SingleItemBuffer<double> u = new SingleItemBuffer<double>();
            Point rayPivotIntersect = new Point();
            // Consecutive vertex pairs form the segments, so n vertices give n-1 segments. They
            // are read from the original sequence, not from the de-duplicated dictionary.
            int linesToCheck = slopeVertices.Count() - 1;
            for (int ptCount = 0; ptCount < linesToCheck; ptCount++)
            {
                var pt1 = slopeVertices.ElementAt(ptCount);
                var pt2 = slopeVertices.ElementAt(ptCount + 1);

                // The ray's far end is the pivot's Y plus the larger Y of the current segment.
                if (Geometer.LineIntersection(pt1.X, pt1.Y, pt2.X, pt2.Y,
                    slideScenarioPt2D.X, slideScenarioPt2D.Y,
                    slideScenarioPt2D.X, slideScenarioPt2D.Y + Math.Max(pt1.Y, pt2.Y),
                    ox, oy, u, 0, null, Geometer.LineType.Segment) != 0)
                {
                    // A hit counts only when the returned parameter u lies in [0,1], and the first
                    // such segment ends the search.
                    if (u.Value >= 0 && u.Value <= 1)
                    {
                        rayPivotIntersect = new Point(ox.Value, oy.Value);
                        break;
                    }
                }
            }

            var minElevation = slopeVertexDictionary.Min(pt => pt.Y);
            var minElevationMaxX = slopeVertexDictionary.Where(pt => pt.Y == minElevation).Max(pt => pt.X);

            // If no segment is hit, rayPivotIntersect stays at (0,0) and the comparison is made
            // against X = 0.
            isLeftToRight = minElevationMaxX > rayPivotIntersect.X;
        }

        /// <summary>
        /// Writes the block model header and the per-cell assignments for one section; returns
        /// false only when no writer is given.
        /// </summary>
        private bool WriteBlockModelSectionFile(SimpleFileWriter fileWriter, SlideSectionPlaneNodeData scenario)
        {
            if (fileWriter != null)
            {
                var bmfunc = this._project.GetActiveBlockModelStrengthFunction();
                // Block sizes and rotation come from the active block model strength function. The
                // offset stays (0,0,0) unless the model's coordinates carry an origin offset.
                var blockSizes = new Tuple<double,double,double>(bmfunc.BlockSizeX, bmfunc.BlockSizeY, bmfunc.BlockSizeZ);

                Tuple<double, double, double> offset = new Tuple<double, double, double>(0,0,0);
                var offsetCoordinates = bmfunc.BlockModelNew.Coordinates as RFC.BlockModel.BlockModelCoordinateSystemWithOffset;
                if (offsetCoordinates != null)
                {
                    offset = new Tuple<double, double, double>(offsetCoordinates.OriginOffset.Item1, offsetCoordinates.OriginOffset.Item2, offsetCoordinates.OriginOffset.Item3);
                }

                // Only the first contour dictionary entry is used to turn the pivot (x, y, 0) into
                // the globally offset plane centre.
                var sectionPolysData = scenario.GeometryTo2DContoursDictionary.First();
                var planeCenterPt = sectionPolysData.Key.getGloballyOffsetPoint(new Point3D(scenario.x, scenario.y, 0));
                // The creator maps section cells to 3D blocks from block sizes, rotation and
                // strike in radians, the plane centre, and the section's min/max bounds.
                BlockModelSectionCreatorInterop.BlockModelSectionCreator bmsc = new BlockModelSectionCreatorInterop.BlockModelSectionCreator(
                    blockSizes, bmfunc.Rotation.ToRadians(),
                    new Tuple<double, double, double>(planeCenterPt.X, planeCenterPt.Y, planeCenterPt.Z),
                    scenario.strike_degrees.ToRadians(),
                    new Tuple<double, double>(_minX, _minY),
                    new Tuple<double, double>(_maxX, _maxY), offset
                    );
                // If the model has no material data type, no material lines are written for any
                // cell.
                var mdt = bmfunc.BlockModelNew.TryGetExactDataType<MaterialExample>(Slide3BlockModelDataTypeNamesSingleton.Instance.Material);
                fileWriter.WriteLine("2d block model info:");
                fileWriter.AddOneIndent();
                fileWriter.WriteLine(String.Format("version: {0}", bmsc.BLOCK_MODEL_SECTION_CREATOR_VERSION));
                fileWriter.WriteLine(String.Format("plane_center_x: {0}", planeCenterPt.X));
                fileWriter.WriteLine(String.Format("plane_center_y: {0}", planeCenterPt.Y));
                fileWriter.WriteLine(String.Format("plane_center_z: {0}", planeCenterPt.Z));
                fileWriter.WriteLine(String.Format("section_min_x: {0}", _minX));
                fileWriter.WriteLine(String.Format("section_min_y: {0}", _minY));
                fileWriter.WriteLine(String.Format("section_max_x: {0}", _maxX));
                fileWriter.WriteLine(String.Format("section_max_y: {0}", _maxY));
                fileWriter.WriteLine(String.Format("strike: {0}", scenario.strike_degrees));
                fileWriter.RemoveOneIndent();
                fileWriter.WriteLine("");

                int minIndexX, minIndexY, maxIndexX, maxIndexY;
                minIndexX = minIndexY = maxIndexX = maxIndexY = 0;
                // Fills inclusive cell ranges: i runs along the section's horizontal axis and j
                // along its vertical one.
                bmsc.GetSectionMinMaxIndices(ref minIndexX, ref maxIndexX, ref minIndexY, ref maxIndexY);

                fileWriter.WriteLine("block assignments start:");
                fileWriter.AddOneIndent();

                fileWriter.WriteLine(String.Format("min i: {0}", minIndexX));
                fileWriter.WriteLine(String.Format("max i: {0}", maxIndexX));
                fileWriter.WriteLine(String.Format("min j: {0}", minIndexY));
                fileWriter.WriteLine(String.Format("max j: {0}", maxIndexY));
                // The extra parameter count and the names below cover only
                // StatsHavingBlockModelDataTypeTest types, numbered from 1.
                fileWriter.WriteLine(String.Format("num extra params: {0}", bmfunc.BlockModelNew.GetAllDataTypes().Count(d => d is StatsHavingBlockModelDataTypeTest)));
                int extraParamsCt = 1;
                foreach (var dataType in bmfunc.BlockModelNew.GetAllDataTypes().Where(d => d is StatsHavingBlockModelDataTypeTest))
                {
                    fileWriter.WriteLine(String.Format("extra param {0}: {1}", extraParamsCt, dataType.DataName.Name));
                    extraParamsCt++;
                }

                // Each (i, j) pair in the inclusive ranges gets its own start/end block; i from 2
                // to 3 with j from 0 to 1 gives four blocks.
                for (int x = minIndexX; x <= maxIndexX; x++)
                {
                    for (int z = minIndexY; z <= maxIndexY; z++)
                    {
                        int xV, yV, zV;
                        xV = yV = zV = 0;
                        // The 2D cell becomes the 3D block index used as the key into every data
                        // type.
                        bmsc.Get3DIndex(x, z, ref xV, ref yV, ref zV);

                        fileWriter.WriteLine(String.Format("{0} {1} start:", x, z));

                        if(mdt != null)
                        {
                            string matID = "";
                            bool writeMatID = mdt.TryGetValue((xV, yV, zV), out matID);
                            if (writeMatID)
                            {
                                fileWriter.AddOneIndent();
                                int matIndex = 0;
                                // The material ID becomes its zero-based position in
                                // _lstMaterialsToExport. An ID not in the list also yields 0, the
                                // same as the first material.
                                for (int matInList = 0; matInList < this._lstMaterialsToExport.Count; matInList++)
                                {
                                    if (this._lstMaterialsToExport[matInList].ID == matID)
                                    {
                                        matIndex = matInList;
                                        break;
                                    }
                                }
                                fileWriter.WriteLine(String.Format("material: {0}", matIndex));
                                fileWriter.RemoveOneIndent();
                            }
                        }
                        foreach (var dataType in bmfunc.BlockModelNew.GetAllDataTypes())
                        {
                            // Each data type is looked up again as a statistics type; other types
                            // give null and write nothing.
                            var sh = bmfunc.BlockModelNew.TryGetExactDataType<StatsHavingBlockModelDataTypeTest>(dataType.DataName);
                            double val = 0.0;
                            if (sh != null && sh.TryGetValue((xV, yV, zV), out val))
                            {
                                fileWriter.AddOneIndent();
                                fileWriter.WriteLine(String.Format("{0}: {1}", dataType.DataName.Name, val));
                                fileWriter.RemoveOneIndent();
                            }
                            else
                            {
                                // A statistics type with no value at this block writes "include
                                // name: 0" instead of a value.
                                if(sh != null)
                                {
                                    fileWriter.AddOneIndent();
                                    fileWriter.WriteLine(String.Format("include {0}: 0", dataType.DataName.Name));
                                    fileWriter.RemoveOneIndent();
                                }
                            }
                        }

                        fileWriter.WriteLine(String.Format("{0} {1} end:", x, z));
                    }
                }
                // Closes the indent opened after "block assignments start:".
                fileWriter.RemoveOneIndent();
                fileWriter.WriteLine("block assignments end:");
                return true;
            }
            return false;
        }
        #endregion //Methods
    }
}
