using Slide3BlockModel;
using Slide3.PropertyDefinitions;
using devDept.Geometry;
using RFC;
using RFC.BlockModel;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using static DesignStandards.DesignStandardSettingsController;
using DesignStandards;

using System.Windows;
using static RFC.Functions.SystemFunctions;

using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

// Container for all functions and methods related to converting a Slide3 model in a Slide2 model format.
namespace Slide3
{
    /// <summary>
    /// Class responsible for rewriting the Slide3 save file into a proper Slide2 file.
    /// </summary>
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        /// <summary>
        /// Write GSI parameters to the file.
        /// </summary>
        /// <param name="fileWriter">file stream writer</param>
        /// <returns></returns>
        private bool WriteGSIParameters(SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("material gen. hoek-brown:");
            fileWriter.AddOneIndent();
            int materialCounter = 1;

            // Write GSI Material properties 
            foreach (var material in _lstMaterialsToExport)
            {
                // get strength in the gen. hoek-brown field.
                var strength = (material.Strengths[6] as GeneralizedHoekBrownStrength);

                // write the gsi parameters
                fileWriter.WriteLine(
                    "num: " + materialCounter.ToString() +
                    "  gsi: " + strength.GsiParameters.GetStandardGSI().ToString() +
                    "  mi: " + strength.GsiParameters.GetStandardMi().ToString() +
                    "  disturbance: " + strength.GsiParameters.GetStandardD().ToString() +
                    "  use_gsi_mi_d: " + (strength.defineType == GeneralizedHoekBrownStrength.eGHBDefineType.DEFINE_USING_GSI ? "1" : "0") +
                    "  use_block_gsi: " + (BlockModelHelperFunctions.UseBlockData(strength.GsiParameters.GSI.metaData) ? 1 : 0).ToString() +
                    "  use_block_mi: " + (BlockModelHelperFunctions.UseBlockData(strength.GsiParameters.IntactRockConstantMI.metaData) ? 1 : 0).ToString() +
                    "  use_block_d: " + (BlockModelHelperFunctions.UseBlockData(strength.GsiParameters.DisturbanceFactorD.metaData) ? 1 : 0).ToString());

                // Materials are numbered from 1, in the same order as _lstMaterialsToExport, so
                // these numbers match the order used in the other material sections.
                materialCounter += 1;
            }

            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");
            return true;
        }

        /// <summary>
        /// Write 3D Block Model Information
        /// </summary>
        /// <param name="fileWriter">file stream writer</param>
        /// <returns></returns>
        private bool Write3DBlockModelInfo(SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("block model 3d:");
            fileWriter.AddOneIndent();

            // The header and the trailing blank line are written even when there is no active
            // block model or it has no blocks. The section is then empty.
            var bmsf = _project.GetActiveBlockModelStrengthFunction();
            if (bmsf != null && bmsf.ContainsBlocks)
            {
                fileWriter.WriteLine(String.Format("name: {0}", ReplaceSpacesWithUnderscores(bmsf.Name)));
                fileWriter.WriteLine(String.Format("id: {0}", bmsf.UUID));
                fileWriter.WriteLine(String.Format("filepath: {0}",
                    (_project.MaterialsLibrary.OfType<MaterialData>()
                    .Where(m => m.StrengthType == MaterialStrengthType.BLOCK_MODEL).FirstOrDefault()?.Strength as BlockModelStrength)?.block_model_file_string));

                fileWriter.WriteLine(String.Format("total_num_blocks: {0}", bmsf.NumBlocks));
                fileWriter.WriteLine(String.Format("rotation: {0}", bmsf.Rotation));
                fileWriter.WriteLine(String.Format("definition_type: {0}", (int)bmsf.DefineType));
                fileWriter.WriteLine(String.Format("block_size_x: {0}  block_size_y: {1}  block_size_z: {2}", bmsf.BlockSizeX, bmsf.BlockSizeY, bmsf.BlockSizeZ));
                fileWriter.WriteLine(String.Format("num_blocks_i: {0}  num_blocks_j: {1}  num_blocks_k: {2}", bmsf.NumBlocksX, bmsf.NumBlocksY, bmsf.NumBlocksZ));
                fileWriter.WriteLine(String.Format("min_centroid_x: {0}  min_centroid_y: {1}  min_centroid_z: {2}", bmsf.MinCentroid.X, bmsf.MinCentroid.Y, bmsf.MinCentroid.Z));
                fileWriter.WriteLine(String.Format("max_centroid_x: {0}  max_centroid_y: {1}  max_centroid_z: {2}", bmsf.MaxCentroid.X, bmsf.MaxCentroid.Y, bmsf.MaxCentroid.Z));
                fileWriter.WriteLine(String.Format("min_corner_x: {0}  min_corner_y: {1}  min_corner_z: {2}", bmsf.MinCorner.X, bmsf.MinCorner.Y, bmsf.MinCorner.Z));
                fileWriter.WriteLine(String.Format("max_corner_x: {0}  max_corner_y: {1}  max_corner_z: {2}", bmsf.MaxCorner.X, bmsf.MaxCorner.Y, bmsf.MaxCorner.Z));

                fileWriter.WriteLine(String.Format("num_materials: {0}", bmsf.NumMaterials));
                fileWriter.AddOneIndent();

                int material_num = 1;
                foreach (string material_id in bmsf.MaterialList)
                {
                    // The index is zero-based. When no exported material has this ID, the loop
                    // ends with materialIndex equal to _lstMaterialsToExport.Count, and that value
                    // is written.
                    int materialIndex;
                    for (materialIndex = 0; materialIndex < _lstMaterialsToExport.Count; materialIndex++)
                    {
                        if (material_id == _lstMaterialsToExport[materialIndex].ID)
                            break;
                    }

                    fileWriter.WriteLine(String.Format("bm_material_{0}: {1}", material_num, materialIndex));
                    material_num++;
                }

                fileWriter.RemoveOneIndent();
                // Only data types carrying statistics are counted here. The loop below applies the
                // same test, so the written count matches the number of extra_param lines.
                fileWriter.WriteLine(String.Format("extra_params: {0}", bmsf.BlockModelNew.GetAllDataTypes().Count(d => d is StatsHavingBlockModelDataTypeTest)));
                fileWriter.AddOneIndent();
                int paramCount = 1;

                foreach (var prop in bmsf.BlockModelNew.GetAllDataTypes())
                {
                    StatsHavingBlockModelDataTypeTest statsProp = prop as StatsHavingBlockModelDataTypeTest;
                    if (statsProp != null)
                    {
                        string cleanName = ReplaceSpacesWithUnderscores(prop.DataName.Name);
                        fileWriter.WriteLine(String.Format("min: {0}  max: {1}  mean: {2}  extra_param_{3}: {4}", statsProp.min(), statsProp.max(), statsProp.mean(), paramCount, cleanName));
                        paramCount++;
                    }
                }

                fileWriter.RemoveOneIndent();


                // Without a coordinate system that carries an origin offset, a zero offset is
                // written so the line is always present.
                Tuple<double, double, double> offset = new Tuple<double, double, double>(0, 0, 0);

                if (bmsf.BlockModelNew.Coordinates is BlockModelCoordinateSystemWithOffset)
                {
                    var blockCoords = bmsf.BlockModelNew.Coordinates as BlockModelCoordinateSystemWithOffset;
                    offset = new Tuple<double, double, double>(blockCoords.OriginOffset.Item1, blockCoords.OriginOffset.Item2, blockCoords.OriginOffset.Item3);
                }

                fileWriter.WriteLine(String.Format("offset_x: {0}  offset_y: {1}  offset_z: {2}", offset.Item1, offset.Item2, offset.Item3));

            }

            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");
            return true;
        }

        /// <summary>
        /// Write the design standards to the file stream writer
        /// </summary>
        /// <param name="fileWriter">file stream writer</param>
        /// <returns></returns>
        private bool WriteDesignStandards(SimpleFileWriter fileWriter)
        {
            //type
            //f_perm_fav_ext
            //f_live_fav_ext
            //f_perm_unfav_ext
            //f_live_unfav_ext
            //f_soil_fav
            //f_soil_unfav
            //phi_factor_ext
            //weight_density_ext

            //c_factor_ext
            //material_shear_strength

            //f_rock_bar_pullout
            //f_rock_plate
            //f_rock_bolt

            // F_ip
            // F_v
            // seismic coefficient
            fileWriter.WriteLine("design standard array:");
            // The count line comes before the entries and must equal the number of entries written
            // by the loop below.
            fileWriter.WriteLine(String.Format("{0}", _project.DesignStandardSetting.DesignStandards.Count));
            foreach (DesignStandard ds in _project.DesignStandardSetting.DesignStandards)
            {
                fileWriter.WriteLine(String.Format("  name: {0}", ds.Name));
                fileWriter.WriteLine(String.Format("  standard: {0}", (int)ds.DesignType));

                //eurocode standard
                double f_perm_fav_ext, f_live_fav_ext,
                       f_perm_unfav_ext, f_live_unfav_ext,
                       f_soil_fav, f_soil_unfav,
                       phi_factor_ext, weight_density_ext;

                EurocodeDesignStandard isEurocode = ds as EurocodeDesignStandard;
                if (isEurocode != null)
                {
                    f_perm_fav_ext = isEurocode.PermanentFavourable;
                    f_live_fav_ext = isEurocode.VariableFavourable;
                    f_perm_unfav_ext = isEurocode.PermanentUnfavourable;
                    f_live_unfav_ext = isEurocode.VariableUnfavourable;
                    // The Eurocode standard supplies no soil factors, so both are written as 1.
                    // Any standard other than Eurocode or BS gets 1 for every factor.
                    f_soil_fav = f_soil_unfav = 1;
                    phi_factor_ext = isEurocode.CoefficientShearingResistance;
                    weight_density_ext = isEurocode.WeightDensity;
                }
                else
                {
                    BSDesignStandard isBs = ds as BSDesignStandard;
                    if (isBs != null)
                    {
                        f_perm_fav_ext = isBs.ExternalDeadFavourable;
                        f_live_fav_ext = isBs.ExternalLiveFavourable;
                        f_perm_unfav_ext = isBs.ExternalDeadUnfavourable;
                        f_live_unfav_ext = isBs.ExternalLiveUnfavourable;
                        f_soil_unfav = isBs.SoilUnfavourable;
                        f_soil_fav = isBs.SoilFavourable;
                        phi_factor_ext = isBs.EffectiveFriction;
                        weight_density_ext = 1;
                    }
                    else
                    {
                        f_perm_fav_ext = 1;
                        f_live_fav_ext = 1;
                        f_perm_unfav_ext = 1;
                        f_live_unfav_ext = 1;
                        f_soil_fav = 1;
                        f_soil_unfav = 1;
                        phi_factor_ext = 1;
                        weight_density_ext = 1;
                    }

                }

                // In this line the unfavourable soil factor comes before the favourable one,
                // unlike the order of the variables above.
                fileWriter.WriteLine(String.Format("  {0} {1} {2} {3} {4} {5}",
                    f_perm_fav_ext, f_live_fav_ext, f_perm_unfav_ext, f_live_unfav_ext, f_soil_unfav, f_soil_fav));

                fileWriter.WriteLine(String.Format("  {0} {1} {2} {3} {4}",
                    ds.EffectiveCohesion, phi_factor_ext, ds.UndrainedStrength, weight_density_ext, ds.MaterialShearStrength));

                fileWriter.WriteLine(String.Format("  {0} {1} {2} {3} {4} {5}",
                    ds.EarthResistance, ds.TensilePlateStrength, ds.AnchorageShearStrength, ds.CompressiveStrength, ds.BondStrength, ds.SeismicCoefficient));
            }
            fileWriter.WriteLine("");

            return true;
        }

        /// <summary>
        /// Write probability settings to the file.
        /// </summary>
        /// <param name="fileWriter">file stream writer</param>
        /// <returns></returns>
        private bool WriteProbabilityAnalysis(SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("probability settings:");
            int prob_sampling_method = 0;
            // A sampling method not listed here keeps the default code 0, the same code as Monte
            // Carlo.
            switch (_project.StatsSetting.sampling_method)
            {
                case StatisticsSettings.SamplingMethod.MONTE_CARLO:
                    prob_sampling_method = 0;
                    break;
                case StatisticsSettings.SamplingMethod.LATIN_HYPERCUBE:
                    prob_sampling_method = 1;
                    break;
                case StatisticsSettings.SamplingMethod.RESPONSE_SURFACE:
                    prob_sampling_method = 2;
                    break;
            }

            fileWriter.WriteLine("  sampling_method: " + prob_sampling_method.ToString());
            fileWriter.WriteLine("  number_of_samples: " + _project.StatsSetting.num_samples.ToString());
            fileWriter.WriteLine("  analysis_type: " + ((_project.StatsSetting.stats_analysis_type == StatisticsSettings.StatsAnalysisType.OVERALL_SLOPE) ? 1 : 0).ToString());

            // The spatial settings are written as fixed values rather than taken from the project.
            fileWriter.WriteLine("  spatially_variable_analysis: 0");
            fileWriter.WriteLine("  spatial_covariance_function: 0");

            fileWriter.WriteLine("  spatial_auto_mesh: 1");
            fileWriter.WriteLine("  spatial_infinite_correlation_check: 1");
            fileWriter.WriteLine("");
            return true;
        }

        /// <summary>
        /// Write gen aniso (generalized anisotropic strength) advanced options to the file.
        /// </summary>
        /// <param name="fileWriter">file stream writer</param>
        /// <returns></returns>
        private bool WriteGenAnisoAdvancedOptions(SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("gen aniso advanced options:");
            // Joint dominance maps to 0 and every other option maps to 1.
            fileWriter.WriteLine(String.Format("  ga_multijoint_handling: {0}  ga_consider_weaker_bedding: {1}", (_project.genAnisoAdvancedOptions.multiple_joint_option == GeneralizedAnisotropicAdvancedOptions.eMultipleJointOption.MJO_WORST_CASE ? 0 : 1), _project.genAnisoAdvancedOptions.use_base_material_strength ? 1 : 0));

            fileWriter.WriteLine("");
            return true;
        }
        /// <summary>
        /// Writes colour information in the Slide3 file to the Slide2 file.
        /// </summary>
        /// <param name="fileWriter">file stream writer</param>
        /// <returns></returns>
        private bool WritePropertyColors(SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("material properties:");
            fileWriter.AddOneIndent();
            int matcount = 1;
            foreach (MaterialData md in _lstMaterialsToExport)
            {
                // Material lines are written in _lstMaterialsToExport order, so their position
                // matches the numbering used in the strength sections. Hatching is always written
                // as off.
                fileWriter.WriteLine(md.Name +
                    "    red: " + md.Colour.R.ToString() + "  green: " + md.Colour.G.ToString() + "  blue: " + md.Colour.B.ToString() +
                    "  has_hatch: 0 hatch2: 0  hatch_clr: 0 guid: " + md.ID);

                matcount++;
            }

            int boltcount = 1;
            foreach (BoltData bd in _project.BoltPropsLibrary)
            {
                fileWriter.WriteLine(bd.Name +
                    "    red: " + bd.Colour.R.ToString() + "  green: " + bd.Colour.G.ToString() + "  blue: " + bd.Colour.B.ToString() + " guid: " + bd.ID);

                boltcount++;
            }

            fileWriter.RemoveOneIndent();

            fileWriter.WriteLine("");
            fileWriter.WriteLine("");
            return true;
        }

        /// <summary>
        /// Writes geometry information to the Slide2 file.
        /// </summary>
        /// <param name="fileWriter"></param>
        /// <param name="externalBoundary"></param>
        /// <param name="innerEdges"></param>
        /// <returns></returns>
        private bool WriteGeometryInfo(SimpleFileWriter fileWriter, List<System.Windows.Point> externalBoundary, List<List<System.Windows.Point>> innerEdges)
        {
            fileWriter.WriteLine("geometry info:");
            fileWriter.WriteLine("#0:External boundary  1:Excavation  2:Joint  3:Material  4:Stage  5: Master Profile  6: Profile Bound");

            fileWriter.WriteLine("#  Material Type    End Flag        Vertex (x,y)        Disc (x,y)       A.B.I    Visible    Temporary");
            fileWriter.WriteLine("# ----------------------------------------------------------------------------------------------");

            // Type 0 marks external boundary vertices. The end flag is 1 only on the last vertex
            // of the path, which tells the reader where that path ends.
            for (int i = 0; i < externalBoundary.Count; ++i)
            {
                System.Windows.Point p = externalBoundary[i];
                fileWriter.Write("\t\t0                ");
                if (i == externalBoundary.Count - 1)
                    fileWriter.Write("1");
                else
                    fileWriter.Write("0");

                fileWriter.Write("        ");
                fileWriter.Write(p.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + p.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // This fixed tail writes disc 0, A.B.I 0, visible 1 and temporary 0 for every
                // vertex.
                fileWriter.Write("           0              0          1          0\n");
            }

            foreach (var boundary in innerEdges)
            {
                for (int i = 0; i < boundary.Count; ++i)
                {
                    System.Windows.Point p = boundary[i];
                    // Inner boundaries are written as type 3 (material). Each path gets its own
                    // end flag on its last vertex.
                    fileWriter.Write("\t\t3                ");
                    if (i == boundary.Count - 1)
                        fileWriter.Write("1");
                    else
                        fileWriter.Write("0");

                    fileWriter.Write("        ");
                    fileWriter.Write(p.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + p.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    fileWriter.Write("           0              0          1          0\n");
                }
            }

            return true;
        }

        /// <summary>
        /// Cleans the geometry that is to be exported to the Slide2 file. This method contains boolean operations.
        /// It also separates external boundaries from the internal boundaries too.
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="boundaries"></param>
        /// <param name="externalBoundary"></param>
        /// <param name="internalPaths"></param>
        /// <param name="other_boundaries"></param>
        private void GeometryCleanUpAndProduceCorrectBoundaries(UniqueVertexDictionary vertices, List<List<System.Windows.Point>> boundaries, out List<System.Windows.Point> externalBoundary, out List<List<System.Windows.Point>> internalPaths, List<List<System.Windows.Point>> other_boundaries)
        {
            // Both outputs stay null when boundaries is null. Otherwise the external boundary is
            // always assigned, falling back to the bounding box if needed.
            externalBoundary = null;
            internalPaths = null;
            if (boundaries == null)
                return;

            List<Tuple<int, int>> internalSegments = new List<Tuple<int, int>>();
            List<Tuple<int, int>> externalSegments = new List<Tuple<int, int>>();
            double left = Double.MaxValue, right = Double.MinValue, bottom = Double.MaxValue, top = Double.MinValue;

            // find the smallest rectangle that contains the boundaries
            foreach (var boundary in boundaries)
                foreach (var coordinate in boundary)
                {
                    left = Math.Min(left, coordinate.X);
                    right = Math.Max(right, coordinate.X);
                    bottom = Math.Min(bottom, coordinate.Y);
                    top = Math.Max(top, coordinate.Y);
                }

            int totalVerticesCount = 0;

            var edgeToUnused = new List<Tuple<Tuple<int, int>, bool>>();
            //convert paths into line segments
            foreach (var boundary in boundaries)
            {
                totalVerticesCount += boundary.Count;
                var edges = new List<Tuple<Tuple<int, int>, bool>>();

                //make it edge
                for (int i = 0; i < boundary.Count - 1; ++i)
                {
                    // Edges are stored as index pairs into the unique vertex dictionary, so
                    // coincident points from different boundaries share one index. The connection
                    // tests in ConvertEdgesToBoundaries depend on this.
                    int index1 = vertices.IndexOf(boundary[i]);
                    int index2 = vertices.IndexOf(boundary[i + 1]);

                    // Consecutive points that resolve to the same unique vertex would form a
                    // zero-length edge, so they are skipped.
                    if (index1 != index2)
                        edges.Add(new Tuple<Tuple<int, int>, bool>(new Tuple<int, int>(index1, index2), false));
                }

                //discover any intersections between new boundaries and 
                //older boundaries
                EdgeGroupInteractionAndRecordUnused(vertices, edgeToUnused, edges, _epsilon);

                //now remaining part will be added to list
                edgeToUnused.AddRange(edges);
            }


            //these are edges that are unused, i.e can not be included within path, but forms
            //valid geometry with other could not be resolved edges. It is used to make up new boundaries
            var leftOverEdges = edgeToUnused.Where(t => !t.Item2).Select(t => t.Item1).ToList();

            //these are external edges
            externalSegments = edgeToUnused.Where(t => t.Item2).Select(t => t.Item1).ToList();

            //convert the edges into identified boundaries.
            List<List<System.Windows.Point>> externalBoundaries;
            List<List<System.Windows.Point>> innerBoundaries;
            // Edges still flagged false were not shared with any other boundary, so they are
            // chained into the candidates for the external boundary. Edges flagged true were
            // produced as common segments, and they become the inner boundaries.
            ConvertEdgesToBoundaries(vertices, leftOverEdges, out externalBoundaries);
            // Each call empties the edge list it is given, because ConvertEdgesToBoundaries
            // removes every edge it consumes.
            ConvertEdgesToBoundaries(vertices, externalSegments, out innerBoundaries);

            

            // now clean the geometry
            double geometryCleanupMaxDistance = Math.Max(30.0 / (double)totalVerticesCount * 100.0, 20.0);
            // Simplification only runs when cleanup is enabled and the shared vertex set holds
            // more than 30 points. Failure does not stop the export; it only records an issue
            // under a fixed key, so repeated failures leave a single entry.
            if (vertices.Count > 30 && _geomCleanup)
            {
                // The tolerance is the larger of 3000 / totalVerticesCount and 20. For example,
                // 100 vertices give max(30, 20) = 30, and 300 vertices give max(10, 20) = 20, so
                // the tolerance never drops below 20. The other boundaries passed here are held as
                // constraints while the external candidates are simplified.
                if (!Slide3.Functions.GeometryHelper.SimplifyBoundaries(ref externalBoundaries, innerBoundaries.Concat(other_boundaries).ToList(), maxDistance: geometryCleanupMaxDistance))
                    _issues[BOUNDARY_SIMPLIFICATION_ISSUE_KEY] = BOUNDARY_SIMPLIFICATION_ISSUE_VALUE;
            }

            //pick the biggest boundary as the external boundary.
            int maxSize = 0;
            // The largest boundary is chosen by vertex count, not by area. On a tie, the first
            // boundary found is kept.
            foreach (var boundary in externalBoundaries)
            {
                if (boundary.Count > maxSize)
                {
                    externalBoundary = boundary;
                    maxSize = boundary.Count;
                }
            }

            //the external boundary must be counter-clockwise.
            if (externalBoundary != null && RFC.Geometry2DHelper.is_clock_wise(externalBoundary))
                externalBoundary.Reverse();
            //slide feature: "The number of vertices on the external polygon must be a minimum of three. So the program creates
            //another external polygon so that the vertices equal four".
            if (externalBoundary == null)//if couldn't identify external boundary, it is assumed to be bounding box of geology.
            {
                // The fallback is the bounding rectangle of all input coordinates. Its corners are
                // added to the vertex set so later index lookups find them.
                System.Windows.Point p1 = new System.Windows.Point(left, bottom);
                System.Windows.Point p2 = new System.Windows.Point(right, bottom);
                System.Windows.Point p3 = new System.Windows.Point(left, top);
                System.Windows.Point p4 = new System.Windows.Point(right, top);
                vertices.Add(p1);
                vertices.Add(p2);
                vertices.Add(p3);
                vertices.Add(p4);
                externalBoundary = new List<System.Windows.Point>();
                // The order p1, p2, p4, p3 runs bottom-left, bottom-right, top-right, top-left,
                // which is counter-clockwise in a y-up frame. Repeating p1 closes the polygon,
                // giving five entries for four corners.
                externalBoundary.Add(p1);
                externalBoundary.Add(p2);
                externalBoundary.Add(p4);
                externalBoundary.Add(p3);
                externalBoundary.Add(p1); //closed
            }


            //cleanup the internalBoundaries too.
            if (vertices.Count > 30 && _geomCleanup)
            {
                if (!Slide3.Functions.GeometryHelper.SimplifyBoundaries(ref innerBoundaries, externalBoundaries, maxDistance: geometryCleanupMaxDistance))
                    _issues[BOUNDARY_SIMPLIFICATION_ISSUE_KEY] = BOUNDARY_SIMPLIFICATION_ISSUE_VALUE;
            }

            // Inner boundaries are simplified against the external candidates, after the external
            // boundary has been chosen. Simplifying them therefore never changes which external
            // boundary was picked.
            internalPaths = innerBoundaries;
        }

        /// <summary>
        /// Gets the index (+1) of the exact property data that contains the specified UID.
        /// </summary>
        /// <param name="UID">UID</param>
        /// <param name="lstProperties">list of property properties, either a diff list or a material list</param>
        /// <returns></returns>
        private int GetOneBasedPropertyIndexFromLst(string UID, IEnumerable<PropertyData> lstProperties)
        {
            int index = 1;
            foreach (var prop in lstProperties)
            {
                // The result is 1-based. An ID that is not found yields -1.
                if (prop.ID == UID)
                    return index;

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Detect interaction between the provided edges, and create new edge groups. This function wraps
        /// the <see cref="RFC.Geometry2DHelper"/>'s function by making use of unique vertices.
        /// </summary>
        /// <param name="vertices">Unique vertices</param>
        /// <param name="edge1">First Edge</param>
        /// <param name="edge2">Second Edge</param>
        /// <param name="edge1Segments">SOlution edges for the first edge</param>
        /// <param name="edge2Segments">Solution edges for the second edge</param>
        /// <param name="commonSegment">The segment that is common to both edges</param>
        /// <param name="epsilon">The minimum distance for interaction</param>
        /// <returns></returns>
        public EdgesInteractState EdgeInteraction(UniqueVertexDictionary vertices,
                                                  Tuple<int, int> edge1, Tuple<int, int> edge2,
                                                  out List<Tuple<int, int>> edge1Segments,
                                                  out List<Tuple<int, int>> edge2Segments,
                                                  out Tuple<int, int> commonSegment,
                                                  double epsilon = 0.00001)
        {
            edge1Segments = new List<Tuple<int, int>>();
            edge2Segments = new List<Tuple<int, int>>();
            commonSegment = null;

            //get the points from the indices
            System.Windows.Point p11 = vertices[edge1.Item1];
            System.Windows.Point p12 = vertices[edge1.Item2];
            System.Windows.Point p21 = vertices[edge2.Item1];
            System.Windows.Point p22 = vertices[edge2.Item2];

            //call the body
            List<Tuple<System.Windows.Point, System.Windows.Point>> sln1;
            List<Tuple<System.Windows.Point, System.Windows.Point>> sln2;
            Tuple<System.Windows.Point, System.Windows.Point> common;
            EdgesInteractState state = RFC.Geometry2DHelper.EdgeInteraction(Tuple.Create(p11, p12), Tuple.Create(p21, p22), out sln1, out sln2, out common, epsilon);

            foreach (var segment in sln1)
            {
                // Endpoints are added to the unique dictionary before IndexOf is called, so that
                // split points created by the intersection routine get indices and the lookup
                // finds them.
                vertices.Add(segment.Item1);
                vertices.Add(segment.Item2);

                Tuple<int, int> seg = Tuple.Create(vertices.IndexOf(segment.Item1), vertices.IndexOf(segment.Item2));
                edge1Segments.Add(seg);
            }

            foreach (var segment in sln2)
            {
                vertices.Add(segment.Item1);
                vertices.Add(segment.Item2);

                Tuple<int, int> seg = Tuple.Create(vertices.IndexOf(segment.Item1), vertices.IndexOf(segment.Item2));
                edge2Segments.Add(seg);
            }

            if (common != null)
            {
                vertices.Add(common.Item1);
                vertices.Add(common.Item2);

                // This is null when the two edges share no segment. In that case the caller adds
                // no common edge.
                commonSegment = Tuple.Create(vertices.IndexOf(common.Item1), vertices.IndexOf(common.Item2));
            }

            return state;
        }

        /// <summary>
        /// Check whether the two groups of edges are interacting themselves and then update preferences accordingly.
        /// The overall body makes up a 2D Boolean operation for line geometry.
        /// </summary>
        /// <param name="vertices">unique vertices</param>
        /// <param name="edges1">The first group of edges</param>
        /// <param name="edges2">The second group of edges</param>
        /// <param name="epsilon">the smallest distance interaction (other than inclusion)</param>
        private void EdgeGroupInteractionAndRecordUnused(UniqueVertexDictionary vertices,
                                                              List<Tuple<Tuple<int, int>, bool>> edges1,
                                                              List<Tuple<Tuple<int, int>, bool>> edges2,
                                                              double epsilon = 0.00001)
        {
            Tuple<Tuple<int, int>, bool> edge1;
            Tuple<Tuple<int, int>, bool> edge2;
            List<Tuple<int, int>> edge1solution;
            List<Tuple<int, int>> edge2solution;
            Tuple<int, int> commonEdge = null;

            //iterate through all segments of the first set of edges
            for (int j = 0; j < edges2.Count; ++j)
            {
                edge2 = edges2[j];
                for (int i = 0; i < edges1.Count; ++i)
                {
                    edge1 = edges1[i];

                    EdgesInteractState state = this.EdgeInteraction(vertices,
                                                                    edge1.Item1, edge2.Item1, out edge1solution, out edge2solution, out commonEdge, epsilon);

                    //if the edges have to overlap, remove the segment that was bound to overlap
                    if (state == EdgesInteractState.OverlapInterior || state == EdgesInteractState.SeparateInterior)
                    {
                        // The solution list for an edge holds the parts of it that lie outside the
                        // other edge. An empty list means the edge lies completely inside the
                        // other one.
                        if (edge1solution.Count > 0)
                        {
                            edges1.Remove(edge1);
                            var edge1newlst = edge1solution.Select(e => new Tuple<Tuple<int, int>, bool>(e, edge1.Item2)).ToList();
                            edges1.AddRange(edge1newlst);
                            // This steps back so the loop lands on the element that shifted into
                            // the removed slot. The break below leaves the inner loop anyway, and
                            // --j then makes the outer loop re-examine its current position.
                            --i;
                        }
                        else //completely overlaps with the second edge. Just remove this edge from the list.
                        {
                            edges1.Remove(edge1);
                            --i;
                        }

                        if (edge2solution.Count > 0)
                        {
                            edges2.Remove(edge2);
                            var edge2newlst = edge2solution.Select(e => new Tuple<Tuple<int, int>, bool>(e, edge2.Item2)).ToList();
                            edges2.AddRange(edge2newlst);
                            // The pieces of edge2 are appended to edges2, so the incoming group
                            // keeps being split until no overlap remains with any recorded edge.
                            --j;
                        }
                        else
                        {
                            edges2.Remove(edge2);
                            --j;
                        }

                        if (commonEdge != null)
                        {
                            // The shared part is stored once, in the recorded group, with the flag
                            // set to true, which marks it as common to two boundaries. The
                            // overlapping portions were dropped from both sides, so the shared
                            // part is not duplicated.
                            edges1.Add(Tuple.Create(commonEdge, true));
                        }

                        // After one overlap, both edges have been replaced, so the pair indices
                        // are stale. Breaking out and resuming from the adjusted j restarts the
                        // comparison for the new pieces.
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Convert all the edges in the list to a list of boundaries in space.
        /// </summary>
        /// <param name="vertices">vertex uniques</param>
        /// <param name="edges">edges</param>
        /// <param name="boundaries">boundaries </param>
        private void ConvertEdgesToBoundaries(UniqueVertexDictionary vertices, List<Tuple<int, int>> edges, out List<List<System.Windows.Point>> boundaries)
        {
            boundaries = new List<List<System.Windows.Point>>();
            List<List<int>> pointBoundaries = new List<List<int>>();
            while (edges.Count > 0)
            {
                DevExpress.Utils.Deque<int> polylist = new DevExpress.Utils.Deque<int>();
                // Each outer pass starts a new polyline from the first remaining edge. It then
                // grows the polyline at either end until no remaining edge touches an end.
                int edgeBegin = edges[0].Item1;
                int edgeEnd = edges[0].Item2;//these two ends will keep track of the edges of the polyline.
                polylist.PushBack(edges[0].Item1);
                polylist.PushBack(edges[0].Item2);
                edges.Remove(edges[0]);
                while (edges.Count > 0)
                {
                    bool connectionmade = false;
                    // Only the first matching edge is taken per scan, and the scan restarts after
                    // every connection. An end shared by three or more edges is therefore
                    // continued through whichever edge comes first in the list.
                    for (int i = 0; i < edges.Count; ++i)
                    {
                        Tuple<int, int> seg = edges[i];
                        if (seg.Item1 == edgeEnd)
                        {
                            polylist.PushBack(seg.Item2);
                            edges.Remove(seg);
                            --i;
                            edgeEnd = seg.Item2;
                            connectionmade = true;
                            break;
                        }
                        else if (seg.Item2 == edgeEnd)
                        {
                            polylist.PushBack(seg.Item1);
                            edges.Remove(seg);
                            --i;
                            edgeEnd = seg.Item1;
                            connectionmade = true;
                            break;
                        }
                        else if (seg.Item1 == edgeBegin)
                        {
                            polylist.PushFront(seg.Item2);
                            edges.Remove(seg);
                            --i;
                            edgeBegin = seg.Item2;
                            connectionmade = true;
                            break;
                        }
                        else if (seg.Item2 == edgeBegin)
                        {
                            polylist.PushFront(seg.Item1);
                            edges.Remove(seg);
                            --i;
                            edgeBegin = seg.Item1;
                            connectionmade = true;
                            break;
                        }
                    }

                    // With no connection at either end, the chain is finished. The remaining edges
                    // start a new boundary on the next outer pass.
                    if (!connectionmade)
                        break;
                }

                //add curve to internal paths
                pointBoundaries.Add(polylist.ToList());
            }

            //each unique id turned into a point
            foreach (var pointBoundary in pointBoundaries)
            {
                List<System.Windows.Point> boundary = new List<System.Windows.Point>();
                foreach (var pb in pointBoundary)
                {
                    boundary.Add(vertices[pb]);
                }

                boundaries.Add(boundary);
            }
        }

        /// <summary>
        /// Translates a boundary
        /// </summary>
        /// <param name="boundary">boundary to be translated</param>
        /// <param name="offset">offset from translation</param>
        /// <returns></returns>
        private List<System.Windows.Point> TranslateBoundary(List<System.Windows.Point> boundary, System.Windows.Point offset)
        {
            //if the provided boundary was not null (may happen with curved boundaries)
            if (boundary != null)
            {
                // A new list is built, so the input boundary is left unchanged. A null boundary
                // maps to a null entry.
                List<System.Windows.Point> translatedBoundary = new List<System.Windows.Point>();
                for (int i = 0; i < boundary.Count; ++i)
                {
                    var point = boundary[i];

                    //translate the points into a new point
                    System.Windows.Point newPnt = new System.Windows.Point(point.X + offset.X, point.Y + offset.Y);
                    translatedBoundary.Add(newPnt);
                }

                return translatedBoundary;
            }

            return null;
        }

        /// <summary>
        /// Translates a list of boundaries.
        /// </summary>
        /// <param name="originalLst">original boundaries</param>
        /// <param name="offset">translation offset</param>
        /// <returns></returns>
        private List<Tuple<GeometryNode, List<System.Windows.Point>>> TranslateBoundaries(List<Tuple<GeometryNode, List<System.Windows.Point>>> originalLst, System.Windows.Point offset)
        {
            List<Tuple<GeometryNode, List<System.Windows.Point>>> translatedLst = new List<Tuple<GeometryNode, List<System.Windows.Point>>>();
            foreach (var pair in originalLst)
            {
                GeometryNode geom = pair.Item1;
                var boundary = pair.Item2;
                // Each geometry node stays paired with its translated boundary, which may be null.
                translatedLst.Add(Tuple.Create(geom, this.TranslateBoundary(boundary, offset)));
            }
            return translatedLst;
        }

        /// <summary>
        /// Translates a list of boundaries
        /// </summary>
        /// <param name="boundaries">original boundariess</param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private List<List<System.Windows.Point>> TranslateBoundaries(List<List<System.Windows.Point>> boundaries, System.Windows.Point offset)
        {
            //given boundaries were not null (but can be null if the polyline boundary is a closed curve)
            if (boundaries != null)
            {
                List<List<System.Windows.Point>> translatedBoundaries = new List<List<System.Windows.Point>>();
                for (int i = 0; i < boundaries.Count; ++i)
                {
                    translatedBoundaries.Add(this.TranslateBoundary(boundaries[i], offset));
                }
                return translatedBoundaries;
            }
            return null;
        }

        /// <summary>
        /// Translate all vertices in a dictionary
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private UniqueVertexDictionary TranslateVertices(UniqueVertexDictionary dictionary, System.Windows.Point offset)
        {
            //if the given dictionary is not null (this should not happen ordinarily
            if (dictionary != null)
            {
                for (int i = 0; i < dictionary.Count; ++i)
                {
                    // Point is a struct, so the indexer returns a copy. The changed copy must be
                    // written back, otherwise the dictionary is left unchanged. The dictionary is
                    // modified in place and is also returned.
                    System.Windows.Point p = dictionary[i];
                    p.X += offset.X;
                    p.Y += offset.Y;

                    dictionary[i] = p;
                }

                return dictionary;
            }

            return dictionary;
        }

    }
}
