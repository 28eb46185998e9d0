/*
 * Writes several sections of a compute file through the shared writer fw, and orders the corners
 * of an eight-vertex box mesh. The writers cover statistical distributions of the used soil
 * materials, user-defined support functions, anchor types with their per-soil bond and pullout
 * strengths and RSPile material assignments, surface search and optimization settings, and taper
 * search settings. Anchor and soil numbers in the anchor sections are 1-based positions in
 * usedAnchors and usedSolidMaterials, so those lists must not change between sections that refer
 * to one another. write_anchor_props ends by calling the bond, pullout and RSPile writers in that
 * order. orderVerticesForEngineBox splits a box into two opposite faces and uses
 * orderVerticesOnSquare to wind each face's corners the same way about one normal.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;
using System;
using System.Linq;
using System.Text;

namespace Slide3
{
    public partial class Slide3DComputeFileWriter
    {
        /// <summary>
        /// Threshold for treating a dot product as zero. It is used both to decide that a vertex
        /// lies in a face's plane and to decide that a winding sign is negative; values inside the
        /// band count as non-negative.
        /// </summary>
        private const double VertexTolerance = 1.490116119385e-08;

        /// <summary>
        /// Writes the statistics: group, material name (ID), and distribution
        /// statistics (mean, standard deviation, min, max) to file
        /// </summary>
        private void write_statistics()
        {
            SlideProject p = project;

            // With no used solid materials nothing is written, not even the section header.
            if (!usedSolidMaterials.Any())
            {
                return;
            }

            if (!p.StatsSetting.is_probabilistic)
            {
                // not needed when deterministic
                return;
            }

            // The header is written once both checks pass, even if every distribution below is
            // then skipped and no rows follow.
            fw.WriteLine("statistical properties:");

            // ok for compute file to have POfs of 0 when doing RSM
            // (allows user to learn that his model CANNOT do RSM
            // session batch)
            bool is_rsm = p.StatsSetting.sampling_method == StatisticsSettings.SamplingMethod.RESPONSE_SURFACE;
            // Each used material contributes one row per distribution that survives the NONE and
            // RSM filters below.
            foreach (MaterialData soil in usedSolidMaterials)
            {
                // When the material is defined by COV, its shear strength factor distribution is
                // appended after the ones the getter returns, so it is the last row written for
                // that material.
                System.Collections.Generic.List<StatsDistribution> stats = RFCStatsPropertyGetter.GetAllStatsProperties(soil, ((IStagedProject)project));
                if (soil.DefineByCOV == true)
                    stats.Add(soil.ShearStrengthFactor);

                foreach (StatsDistribution dist in stats)
                {
                    if (dist.dist == StatsDistribution.StatsDistributionType.NONE)
                    {
                        // do not output none statistics so that error will be thrown when try to read compute with statistics from compute file
                        continue;
                    }

                    // Under response-surface sampling, POFS distributions are left out and the
                    // remaining distributions of the material are still written.
                    if (is_rsm && dist.dist == StatsDistribution.StatsDistributionType.POFS)
                    {
                        continue;
                    }

                    // matid uses the number GetSoilNumber gives for the ID, while matguid repeats
                    // the raw ID. Numbers pass through string.Format's default formatting, so they
                    // follow the current culture.
                    string line = string.Format("\tmatid: soil{0} prop: {1} dist: {2} mean: {3} stdv: {4} min: {5} max: {6} matguid: {7}", GetSoilNumber(soil.ID), dist.prop_name, dist.dist.GetEnumFileLabel(), dist.mean, dist.stdv, dist.min, dist.max, soil.ID);
                    fw.WriteLine(line);
                }
            }
        }

        private void write_user_defined_support()
        {
            SlideProject p = project;
            // The header and the trailing blank line are written even when the library holds no
            // support functions.
            fw.WriteLine("user defined support:");

            for (int i = 0, ii = p.functionLibrary.UserDefinedSupportFunctions.Count; i < ii; i++)
            {
                UserDefinedSupport ft = p.functionLibrary.UserDefinedSupportFunctions[i];
                // The leading number is 1-based and id is the 0-based index, so the first function
                // writes "1 num: 3 id: 0 name: ..." when it has three data points; num tells the
                // reader how many distance rows follow.
                string line = string.Format("{0} num: {1} id: {2} name: {3}", i + 1, ft.DataPoints.Count, i, ft.Name);
                fw.WriteLine(line);

                for (int j = 0; j < ft.DataPoints.Count; j++)
                {
                    // One indented row per data point, in list order.
                    line = string.Format("\tdistance: {0} capacity: {1}", ft.DataPoints[j].Distance.ToString(), ft.DataPoints[j].Capacity.ToString());
                    fw.WriteLine(line);
                }
            }
            fw.WriteLine();
        }

        private void write_anchor_props()
        {
            SlideProject p = project;

            // An empty usedAnchors skips the whole anchor block, and the three sub-writers called
            // at the end are skipped with it.
            if (!usedAnchors.Any())
            {
                return;
            }

            fw.WriteLine("");
            fw.WriteLine("anchor types:");

            foreach (SlideBoltData item in usedAnchors)
            {
                // The anchor number is the 1-based position from IndexOf, the same numbering the
                // bond, pullout and RSPile sections use. IndexOf returns the first match, so an
                // object listed twice would get the first position's number on both rows.
                int anchorIdx = (usedAnchors.IndexOf(item) + 1);
                string anchorStr = "anchor" + anchorIdx.ToString() + " = ";
                string line = "\t" + anchorStr;

                // Each case writes a numeric type code: end-bearing nail 1, reinforcing bar 2,
                // soil nail 3, geotextile strip 4, structural element N 5, micro pile 6, RSPile 7,
                // user-defined 8.
                switch (item.BoltType)
                {
                    case BoltType.ENDBEARING_SOIL_NAIL:
                        // The bolt is fetched by the same type the switch tested, so the as-cast
                        // matches the case.
                        EndAnchoredBolt endAnchoredBolt = item.GetBoltByType(BoltType.ENDBEARING_SOIL_NAIL) as EndAnchoredBolt;
                        line += ("type: 1");
                        // The fa flag is inverted: an active application writes 0 and a passive
                        // one writes 1. The same mapping is repeated in every case except RSPile.
                        line += " fa: " + (item.ActiveApplication ? "0" : "1");
                        line += " cap: " + endAnchoredBolt.AnchorCapacity.ToString();
                        // Enum values are written as their integers, so renumbering the enum
                        // members changes what the file says.
                        line += " fo_flag: " + ((int)endAnchoredBolt.ForceOrientation).ToString();
                        break;
                    case BoltType.GEOTEXTILE_STRIP:
                        GeoTextile geotextileStrip = item.GetBoltByType(BoltType.GEOTEXTILE_STRIP) as GeoTextile;
                        line += ("type: 4");
                        line += " fa: " + (item.ActiveApplication ? "0" : "1");
                        // Boolean options are written as 1 or 0 throughout this switch.
                        line += " gg_override: " + (geotextileStrip.IgnoreOtherPartialFactors ? "1" : "0");
                        line += " ts: " + geotextileStrip.TensileStrengthMax.ToString();
                        line += " ts_min: " + geotextileStrip.TensileStrengthMin.ToString();
                        line += " aniso_model: " + ((int)geotextileStrip.AnisoModel).ToString();
                        line += " critical_angle: " + geotextileStrip.CriticalAngle.ToString();
                        line += " fo_flag: " + ((int)geotextileStrip.ForceOrientation).ToString();
                        line += " po_type: " + (geotextileStrip.MaterialDependent ? "1" : "0");
                        line += " po_adh: " + geotextileStrip.Adhesion.ToString();
                        line += " po_fric: " + geotextileStrip.FrictionAngle.ToString();
                        line += " cov_perc: " + geotextileStrip.StripCoverage.ToString();
                        line += " ss_mod: " + ((int)geotextileStrip.ShearStrengthModel).ToString();
                        line += " zero_str_comp: " + (geotextileStrip.ZeroStrengthInCompression ? "1" : "0");
                        break;
                    case BoltType.MICRO_PILE:
                        MicroPile microPile = item.GetBoltByType(BoltType.MICRO_PILE) as MicroPile;
                        line += ("type: 6");
                        line += " fa: " + (item.ActiveApplication ? "0" : "1");
                        line += " mpss: " + microPile.PileShearStrength.ToString();
                        line += " mpforcedirection: " + ((int)microPile.ForceDirection).ToString();
                        break;
                    case BoltType.REINFORCING_BAR:
                        GroutedTieback reinforcingBar = item.GetBoltByType(BoltType.REINFORCING_BAR) as GroutedTieback;
                        line += ("type: 2");
                        line += " fa: " + (item.ActiveApplication ? "0" : "1");
                        line += " cap: " + reinforcingBar.TensileCapacity.ToString();
                        line += " pc: " + reinforcingBar.PlateCapacity.ToString();
                        line += " bst: " + (reinforcingBar.MaterialDependent ? "1" : "0");
                        line += " bs: " + reinforcingBar.BondStrength.ToString();
                        line += " bt: " + (reinforcingBar.UsePercentOfLength ? "1" : "0");
                        // bl carries either the percentage or the bond length, chosen by the same
                        // flag written as bt; with UsePercentOfLength set and PercentOfLength 50
                        // the row reads "bt: 1 bl: 50".
                        line += " bl: " + (reinforcingBar.UsePercentOfLength ? reinforcingBar.PercentOfLength : reinforcingBar.BondLength).ToString();
                        line += " shear_cap_flag: " + (reinforcingBar.UseShearCapacity ? "1" : "0");
                        line += " shear_cap: " + reinforcingBar.ShearCapacity.ToString();
                        line += " comp_cap_flag: " + (reinforcingBar.UseCompressionCapacity ? "1" : "0");
                        line += " comp_cap: " + reinforcingBar.CompressionCapacity.ToString();
                        line += " fo_flag: " + ((int)reinforcingBar.ForceOrientation).ToString();
                        break;
                    case BoltType.STRUCTURAL_ELEMENT_N:
                        GroutedTiebackWithFriction structuralElementN = item.GetBoltByType(BoltType.STRUCTURAL_ELEMENT_N) as GroutedTiebackWithFriction;
                        line += ("type: 5");
                        line += " fa: " + (item.ActiveApplication ? "0" : "1");
                        line += " cap: " + structuralElementN.TensileCapacity.ToString();
                        line += " pc: " + structuralElementN.PlateCapacity.ToString();
                        line += " po_type: " + (structuralElementN.MaterialDependent ? "1" : "0");
                        line += " bt: " + (structuralElementN.UsePercentOfLength ? "1" : "0");
                        // As for the reinforcing bar, bt tells the reader whether bl is a
                        // percentage or a length.
                        line += " bl: " + (structuralElementN.UsePercentOfLength ? structuralElementN.PercentOfLength : structuralElementN.BondLength).ToString();
                        line += " po_adh: " + structuralElementN.Adhesion.ToString();
                        line += " po_fric: " + structuralElementN.FrictionAngle.ToString();
                        line += " g_diam: " + structuralElementN.GroutDiameter.ToString();
                        line += " ss_mod: " + ((int)structuralElementN.ShearStrengthModel).ToString();
                        line += " shear_cap_flag: " + (structuralElementN.UseShearCapacity ? "1" : "0");
                        line += " shear_cap: " + structuralElementN.ShearCapacity.ToString();
                        line += " comp_cap_flag: " + (structuralElementN.UseCompressionCapacity ? "1" : "0");
                        line += " comp_cap: " + structuralElementN.CompressionCapacity.ToString();
                        line += " fo_flag: " + ((int)structuralElementN.ForceOrientation).ToString();
                        break;
                    case BoltType.SOIL_NAIL:
                        SoilNail soilNail = item.GetBoltByType(BoltType.SOIL_NAIL) as SoilNail;
                        line += ("type: 3");
                        line += " fa: " + (item.ActiveApplication ? "0" : "1");
                        line += " cap: " + soilNail.TensileCapacity.ToString();
                        line += " pc: " + soilNail.PlateCapacity.ToString();
                        line += " bst: " + (soilNail.MaterialDependent ? "1" : "0");
                        line += " bs: " + soilNail.BondStrength.ToString();
                        line += " shear_cap_flag: " + (soilNail.UseShearCapacity ? "1" : "0");
                        line += " shear_cap: " + soilNail.ShearCapacity.ToString();
                        line += " comp_cap_flag: " + (soilNail.UseCompressionCapacity ? "1" : "0");
                        line += " comp_cap: " + soilNail.CompressionCapacity.ToString();
                        line += " fo_flag: " + ((int)soilNail.ForceOrientation).ToString();
                        break;
                    case BoltType.RSPILE:
                        RSPileBolt rspile = item.GetBoltByType(BoltType.RSPILE) as RSPileBolt;
                        // The RSPile row has no fa field, unlike every other type.
                        line += ("type: 7");
                        line += " soil_disp: " + rspile.MaximumSoilDisplacement.ToString();
                        // This flag is also inverted: using the maximum soil displacement writes
                        // 0.
                        line += " soil_type_disp: " + (rspile.UseMaximumSoilDisplacement ? "0" : "1");
                        line += " values_from: " + ((int)rspile.ValuesLocation).ToString();
                        line += " rspile_version: " + rspile.RSPileFileVersion.ToString();
                        // The pile ID and the file name are appended as raw strings, with the file
                        // name last on the row.
                        line += " rspile_guid: " + rspile.RSPileSelectedPileID;
                        line += " use_batter: " + (rspile.ApplyBatter ? "1" : "0");
                        line += " analysis_mode: " + rspile.AnalysisMode.GetEnumFileLabel();
                        line += " rspile_filename: " + rspile.RSPileFileName;
                        break;
                    case BoltType.USERDEF_BOLT:
                        UserDefinedBolt userDefinedBolt = item.GetBoltByType(BoltType.USERDEF_BOLT) as UserDefinedBolt;
                        line += ("type: 8");
                        line += " fa: " + (item.ActiveApplication ? "0" : "1");
                        line += " fo_flag: " + ((int)userDefinedBolt.ForceOrientation).ToString();
                        // fnid is the position the function library reports for the bolt's support
                        // ID, which ties this row to the numbering of the user defined support
                        // section.
                        line += " fnid: " + p.functionLibrary.get_index_of_function(userDefinedBolt.UserDefSupportID, false).ToString();
                        break;
                    default:
                        // An unknown type writes this text straight after "= " with no type code.
                        line += "unhandled material";
                        break;
                }
                fw.WriteLine(line);
            }
            // The blank line closes the anchor type list before the optional bond, pullout and
            // RSPile sections follow in this order.
            fw.WriteLine();

            write_bond_strengths();
            write_pullout_strengths();
            write_rspile_material_assignments();
        }

        private void write_bond_strengths()
        {
            SlideProject p = project;

            if (!usedAnchors.Any())
            {
                return;
            }

            // The bond section is written only if at least one used anchor reports
            // material-dependent strength when asked with true.
            bool is_mat_dep = false;
            foreach (SlideBoltData item in usedAnchors)
            {
                is_mat_dep |= item.IsMaterialDependentPulloutStrength(true);
            }

            if (!is_mat_dep)
            {
                return;
            }

            fw.WriteLine("bond strengths:");

            foreach (SlideBoltData item in usedAnchors)
            {
                // Same 1-based numbering as the anchor types section, so rows here refer to the
                // matching anchor there.
                int anchorIdx = this.usedAnchors.IndexOf(item) + 1;
                string anchorStr = "anchor" + anchorIdx.ToString() + ":";
                string line = "\t" + anchorStr;

                // Only reinforcing bars and soil nails get a block here; other types write
                // nothing, so anchor numbers in this section can skip values.
                switch (item.BoltType)
                {
                    case BoltType.REINFORCING_BAR:
                    case BoltType.SOIL_NAIL:
                        // The anchor header line is written even if none of its soil rows pass the
                        // filters below.
                        fw.WriteLine(line);

                        foreach (AnchorPulloutStrength current in item.anchor_pullout_strengths)
                        {
                            // Find returns null when the strength refers to a soil that is not in
                            // usedSolidMaterials.
                            MaterialData soil = usedSolidMaterials.Find(delegate (MaterialData Soil)
                            {
                                return Soil.ID == current.soilID;
                            });

                            // Strengths for unused soils and for the excavated material are
                            // dropped.
                            if (soil == null || soil == project.ExcavatedMaterialOb())
                            {
                                continue;
                            }

                            int num = usedSolidMaterials.IndexOf(soil);
                            if (num >= 0)
                            {
                                // The soil number is the 1-based position in usedSolidMaterials; a
                                // bond strength of 100 on the third used material writes "soil3 =
                                // 100".
                                line = "\t\tsoil" + (num + 1).ToString();
                                line = line + " = " + current.bond_strength.ToString();
                                fw.WriteLine(line);
                            }
                        }
                        break;
                }
            }

            fw.WriteLine();
        }

        private void write_pullout_strengths()
        {
            SlideProject p = project;

            if (!usedAnchors.Any())
            {
                return;
            }

            bool is_mat_dep = false;
            foreach (SlideBoltData item in usedAnchors)
            {
                // Same test as for bond strengths but asked with false, so each section appears
                // only for its own kind of material dependence.
                is_mat_dep |= item.IsMaterialDependentPulloutStrength(false);
            }

            if (!is_mat_dep)
            {
                return;
            }

            fw.WriteLine("pullout strengths:");

            foreach (SlideBoltData item in usedAnchors)
            {
                int anchorIdx = this.usedAnchors.IndexOf(item) + 1;
                string anchorStr = "anchor" + anchorIdx.ToString() + ":";
                string line = "\t" + anchorStr;

                switch (item.BoltType)
                {
                    // Only structural element N and geotextile strip anchors get a block here, the
                    // same two types that write po_type in the anchor types section.
                    case BoltType.STRUCTURAL_ELEMENT_N:
                    case BoltType.GEOTEXTILE_STRIP:
                        fw.WriteLine(line);

                        foreach (AnchorPulloutStrength aps in item.anchor_pullout_strengths)
                        {
                            MaterialData soil = usedSolidMaterials.Find(delegate (MaterialData Soil)
                            {
                                return Soil.ID == aps.soilID;
                            });

                            if (soil == null || soil == project.ExcavatedMaterialOb())
                            {
                                continue;
                            }

                            int num = usedSolidMaterials.IndexOf(soil);
                            if (num >= 0)
                            {
                                line = "\t\tsoil" + (num + 1).ToString();
                                // Each row holds adhesion then friction angle separated by a
                                // space; adhesion 10 and friction 30 on the second used soil
                                // writes "soil2 = 10 30".
                                line = line + " = " + aps.adhesion.ToString();
                                line += " " + aps.friction_angle.ToString();
                                fw.WriteLine(line);
                            }
                        }
                        break;
                }
            }
            fw.WriteLine();
        }

        private void write_rspile_material_assignments()
        {
            if (!usedAnchors.Any())
            {
                return;
            }

            int num_anchors = usedAnchors.Count;
            if (num_anchors == 0)
            {
                return;
            }

            fw.WriteLine("anchor rspile assignments:");
            // The count tells the reader how many per-anchor blocks follow.
            fw.WriteLine(string.Format("num_anchors: {0}", num_anchors));

            // Every anchor gets a block, in usedAnchors order, so block positions line up with the
            // anchor numbers written earlier.
            for (int i = 0, ii = usedAnchors.Count; i < ii; i++)
            {
                SlideBoltData anchor = usedAnchors[i];
                int num_mats = 0;
                // Anchors other than RSPile keep num_mats at 0 and write only their count line.
                if (anchor.BoltType == BoltType.RSPILE)
                {
                    num_mats = anchor.GetRSPileBolt.RSPileMaterialAssignments.Count;
                }

                // One builder is reused for the count line and each assignment row, and it is
                // cleared before every row.
                StringBuilder line = new StringBuilder();
                line.AppendFormat("\tnum_mat_assign: {0}", num_mats);
                fw.WriteLine(line.ToString());

                for (int ia = 0; ia < num_mats; ia++)
                {
                    line.Clear();
                    // Each assignment is written with its default string form, one per indented
                    // row.
                    line.AppendFormat("\t{0}", anchor.GetRSPileBolt.RSPileMaterialAssignments[ia]);
                    fw.WriteLine(line.ToString());
                }
            }
            fw.WriteLine();
        }

        /// <summary>
        /// Writes information about surface optimization.
        /// </summary>
        private void write_surface_props()
        {
            SlideProject p = project;

            // don't output this for anything other than the search method
            if (p.SurfOptions.SurfaceGenerationMethod == SurfaceOptions.eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD)
            {
                fw.WriteLine("");
                // Search methods not listed here write only the blank line.
                switch (p.SurfOptions.method)
                {
                    case SurfaceOptions.SearchMethod.CUCKOO_SEARCH:
                        {
                            fw.WriteLine("cuckoo search:");
                            fw.WriteLine("\tmaxiterations: " + p.SurfOptions.cuckoo_max_iterations.ToString());
                            // maxoptimizediterations receives the same value as maxiterations.
                            fw.WriteLine("\tmaxoptimizediterations: " + p.SurfOptions.cuckoo_max_iterations.ToString());
                            fw.WriteLine("\tnumnests: " + p.SurfOptions.cuckoo_num_nests.ToString());
                            fw.WriteLine("\trandseed: " + p.SurfOptions.cuckoo_random_seed.ToString());
                            fw.WriteLine("\tmaxreject: " + p.SurfOptions.cuckoo_max_reject_ratio.ToString());
                            fw.WriteLine("\tminreject: " + p.SurfOptions.cuckoo_min_reject_ratio.ToString());
                            fw.WriteLine("\tsearchregion: " + (p.SurfOptions.cuckoo_is_search_region ? 1 : 0).ToString());
                            // Search region corners are shifted by the geometry's global offset
                            // taken as a 2D vector before they are written.
                            fw.WriteLine("\tp1: " + (p.SurfOptions.cuckoo_sr_p1 + (Vector2D)p.GeomGraph.GlobalOffset)?.ToString());
                            fw.WriteLine("\tp2: " + (p.SurfOptions.cuckoo_sr_p2 + (Vector2D)p.GeomGraph.GlobalOffset)?.ToString());
                        }
                        break;
                    case SurfaceOptions.SearchMethod.GRID:
                        GridSearchData grid_search = null;
                        // The grid settings come from the first GridSearchData in the property
                        // library; without one the grid section is skipped, leaving only the blank
                        // line already written.
                        if (p.PropertyLibrary.Any(pd => pd is GridSearchData))
                        {
                            grid_search = p.PropertyLibrary.First(pd => pd is GridSearchData) as GridSearchData;
                        }

                        if (grid_search == null)
                        {
                            break;
                        }

                        fw.WriteLine("grid search:");
                        // Grid corners are shifted by the global offset as well, here without the
                        // 2D cast used for the cuckoo and particle swarm regions.
                        fw.WriteLine("\tp1: " + (grid_search.GridP1 + p.GeomGraph.GlobalOffset)?.ToString());
                        fw.WriteLine("\tp2: " + (grid_search.GridP2 + p.GeomGraph.GlobalOffset)?.ToString());
                        fw.WriteLine("\tnx: " + grid_search.GridNX.ToString());
                        fw.WriteLine("\tny: " + grid_search.GridNY.ToString());
                        fw.WriteLine("\tnz: " + grid_search.GridNZ.ToString());
                        fw.WriteLine("\tradius_increment: " + p.SurfOptions.grid_radius_increment.ToString());
                        break;
                    case SurfaceOptions.SearchMethod.PARTICLE_SWARM_SEARCH:
                        fw.WriteLine("particle swarm search:");
                        fw.WriteLine("\tmaxiterations: " + p.SurfOptions.pswrm_max_iterations.ToString());
                        // As with cuckoo search, the optimized iteration limit repeats the main
                        // iteration limit.
                        fw.WriteLine("\tmaxoptimizediterations: " + p.SurfOptions.pswrm_max_iterations.ToString());
                        fw.WriteLine("\tnumparticles: " + p.SurfOptions.pswrm_num_particles.ToString());
                        fw.WriteLine("\tsearchregion: " + (p.SurfOptions.pswrm_is_search_region ? 1 : 0).ToString());
                        fw.WriteLine("\tp1: " + (p.SurfOptions.pswrm_sr_p1 + (Vector2D)p.GeomGraph.GlobalOffset)?.ToString());
                        fw.WriteLine("\tp2: " + (p.SurfOptions.pswrm_sr_p2 + (Vector2D)p.GeomGraph.GlobalOffset)?.ToString());
                        fw.WriteLine("\tmultimodal: " + YesNoString(p.SurfOptions.pswrm_is_multi_modal));
                        fw.WriteLine("\tradius: " + p.SurfOptions.pswrm_radius_span.ToString());
                        fw.WriteLine("\tmaxnummins: " + p.SurfOptions.pswrm_max_num_mins.ToString());
                        fw.WriteLine("\tmaxfs: " + p.SurfOptions.pswrm_max_fs.ToString());
                        break;
                    case SurfaceOptions.SearchMethod.AUTO_REFINE:
                        {
                            fw.WriteLine("auto refine search:");
                            fw.WriteLine("\tmaxiterations: " + p.SurfOptions.autorefine_max_iterations.ToString());
                            fw.WriteLine("\tnumx: " + p.SurfOptions.autorefine_nx.ToString());
                            fw.WriteLine("\tnumy: " + p.SurfOptions.autorefine_ny.ToString());
                            fw.WriteLine("\tnumtheta: " + p.SurfOptions.autorefine_num_surf.ToString());
                            break;
                        }

                    default:
                        break;
                }
            }

            // The optimization block is decided separately from the search method block, so
            // either, both or neither may appear.
            if (p.SurfOptions.optimization_is_on())
            {
                // Optimization is written for every case except search-method generation with wedge
                // surfaces.
                if (p.SurfOptions.SurfaceGenerationMethod != SurfaceOptions.eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD
                    || p.SurfOptions.surfaceType != SurfaceOptions.SurfaceType.WEDGE)
                {
                    fw.WriteLine("");
                    fw.WriteLine("surface optimization:");
                    // enable comes from the compute-file surface altering setting rather than from
                    // optimization_is_on, so the block can be written with enable 0.
                    fw.WriteLine("\tenable: " + (p.SurfOptions.get_use_surface_altering_for_compute_file() ? 1 : 0).ToString());
                    // p and q are always written as 2.
                    fw.WriteLine("\tp: " + 2);
                    fw.WriteLine("\tq: " + 2);

                    /* the default value for n and m is 7
                    * the value of 7 is only used for surface optimization as it works almost all
                    * of the time.  If it isn't working, lowering the value to 5 from 7 will help performance
                    * and increasing it to 9 should give higher resolution
                    */
                    int nm = 7;
                    // LOW gives 5, HIGH gives 9, and any other resolution keeps 7; n and m always
                    // share the value.
                    if (p.SurfOptions.conversion_grid_resolution == SurfaceOptions.GridResolutionType.LOW)
                    {
                        // when in low setting, use lower resolution
                        nm = 5;
                    }
                    else if (p.SurfOptions.conversion_grid_resolution == SurfaceOptions.GridResolutionType.HIGH)
                    {
                        // when in high setting, use higher resolution
                        nm = 9;
                    }
                    fw.WriteLine("\tn: " + nm.ToString());
                    fw.WriteLine("\tm: " + nm.ToString());

                    fw.WriteLine("\tmax_iterations: " + p.SurfOptions.optimize_max_iteration.ToString());
                    fw.WriteLine("\ttolerance: " + p.SurfOptions.optimize_iteration_tol.ToString());
                    fw.WriteLine("\tmax_concave_angle: " + p.SurfOptions.optimize_max_concave_angle.ToString());
                }
            }
            // A blank line ends this method's output in every case.
            fw.WriteLine("");
        }

        /// <summary>
        /// Writes taper properties.
        /// </summary>
        private void write_taper_props()
        {
            SlideProject p = project;

            // dont output this for anything other than taper
            if (p.SurfOptions.SurfaceGenerationMethod == SurfaceOptions.eSurfaceGenerationMethod.SURFACE_GEN_TAPER)
            {
                fw.WriteLine("");
                fw.WriteLine("taper search: ");

                // The depth of search is written by its file label, followed by its cap on
                // displayed minima.
                fw.WriteLine("\tdepthofsearch: " + p.SurfOptions.SelectedDepthOfSearch.FileLabel);

                fw.WriteLine("\tnumminimacap: " + p.SurfOptions.SelectedDepthOfSearch.NumDisplayedSurfaces.ToString());
                // Cluster and initial surface counts are written only for an editable depth of
                // search; otherwise the reader sees just the label and cap.
                if (p.SurfOptions.SelectedDepthOfSearch.IsEditable)
                {
                    fw.WriteLine("\tnumberofclusters: " + p.SurfOptions.SelectedDepthOfSearch.NumberOfSearchTeams);
                    fw.WriteLine("\tnumberinitialsurfaces: " + p.SurfOptions.SelectedDepthOfSearch.NumberOfInitialSurfaces.ToString());
                }
            }

            // The trailing blank line is written even when the generation method is not taper.
            fw.WriteLine("");
        }

        /// <summary>
        /// Returns p0, p1 and p2 reordered by winding about referenceDirection as seen from
        /// referencePoint. For each pair, the sign of referenceDirection dotted with the cross
        /// product of the two unit directions decides which comes first; a sign below
        /// -VertexTolerance puts the second point first. The branches amount to a three-element
        /// sort that relies on these comparisons being consistent. Example with the origin and
        /// direction (0,0,1), p0=(1,1,0), p1=(1,0,0), p2=(0,1,0): p1 goes before p0 and p0 before
        /// p2, giving (1,0,0), (1,1,0), (0,1,0), counterclockwise about +z.
        /// </summary>
        public Point3D[] orderVerticesOnSquare(Point3D referencePoint, Vector3D referenceDirection, Point3D p0, Point3D p1, Point3D p2)
        {
            Point3D[] results = new Point3D[3];

            Vector3D[] v = new Vector3D[3];
            v[0] = new Vector3D(referencePoint, p0);
            v[1] = new Vector3D(referencePoint, p1);
            v[2] = new Vector3D(referencePoint, p2);
            v[0].Normalize();
            v[1].Normalize();
            v[2].Normalize();

            // The first test decides the order of p0 and p1; the nested tests then place p2
            // relative to them.
            if (Vector3D.Dot(referenceDirection, Vector3D.Cross(v[0], v[1])) < -VertexTolerance)
            {
                if (Vector3D.Dot(referenceDirection, Vector3D.Cross(v[0], v[2])) < -VertexTolerance)
                {
                    if (Vector3D.Dot(referenceDirection, Vector3D.Cross(v[1], v[2])) < -VertexTolerance)
                    {
                        results[0] = p2;
                        results[1] = p1;
                        results[2] = p0;
                    }
                    else
                    {
                        results[0] = p1;
                        results[1] = p2;
                        results[2] = p0;
                    }
                }
                else
                {
                    // p1 comes before p0 and p0 before p2, so p2 goes last without testing p1
                    // against p2.
                    results[0] = p1;
                    results[1] = p0;
                    results[2] = p2;
                }
            }
            else
            {
                if (Vector3D.Dot(referenceDirection, Vector3D.Cross(v[0], v[2])) < -VertexTolerance)
                {
                    results[0] = p2;
                    results[1] = p0;
                    results[2] = p1;
                }
                else if (Vector3D.Dot(referenceDirection, Vector3D.Cross(v[1], v[2])) < -VertexTolerance)
                {
                    results[0] = p0;
                    results[1] = p2;
                    results[2] = p1;
                }
                else
                {
                    results[0] = p0;
                    results[1] = p1;
                    results[2] = p2;
                }
            }
            return results;
        }

        /// <summary>
        /// Returns the eight corners as two faces of four: indices 0 to 3 are the face of the first
        /// triangle, starting at that triangle's first vertex, and 4 to 7 are the opposite face,
        /// starting at the corner nearest result[0]. Both faces are wound the same way about one
        /// normal. Returns null for input that is not 8 vertices and 12 triangles, or when the
        /// first triangle gives no usable normal.
        /// </summary>
        public Point3D[] orderVerticesForEngineBox(Mesh boxMesh)
        {
            Point3D[] result = null;

            if (boxMesh == null || boxMesh.Vertices == null || boxMesh.Vertices.Length != 8 || boxMesh.Triangles == null || boxMesh.Triangles.Length != 12)
                return result;

            // The normal is built from the first triangle's three vertices; a degenerate triangle
            // fails to normalize and the method returns null.
            Vector3D normal = new Vector3D(boxMesh.Vertices[boxMesh.Triangles[0].V1], boxMesh.Vertices[boxMesh.Triangles[0].V2], boxMesh.Vertices[boxMesh.Triangles[0].V3]);
            if(normal.Normalize() == false)
                return result;

            result = new Point3D[8];
            // The first triangle's first vertex anchors the classification and becomes result[0].
            int anchorVertex = boxMesh.Triangles[0].V1;
            System.Collections.Generic.List<int> foo = new System.Collections.Generic.List<int>(3);
            System.Collections.Generic.List<int> bar = new System.Collections.Generic.List<int>(4);
            bool? negateFirstNormal = null;
            // Every vertex is sorted by the cosine between the normal and its direction from the
            // anchor: near zero means it lies in the anchor's face (foo), otherwise on the
            // opposite face (bar). The anchor itself has zero length, fails to normalize and is
            // skipped.
            for (int i = 0; i < boxMesh.Vertices.Length; i++)
            {
                Vector3D test = new Vector3D(boxMesh.Vertices[anchorVertex], boxMesh.Vertices[i]);
                if (test.Normalize() == false)
                    continue;
                double dotProd = Vector3D.Dot(normal, test);
                if (-VertexTolerance < dotProd && dotProd < VertexTolerance)
                {
                    foo.Add(i);
                }
                else
                {
                    bar.Add(i);
                    if (negateFirstNormal == null)
                    {
                        // The sign of the first off-plane vertex records which side of the face
                        // the rest of the box lies on.
                        negateFirstNormal = (dotProd < 0);
                    }
                }
            }

            // Flipping the normal makes it point toward the opposite face, so both faces are wound
            // about the same direction.
            if (negateFirstNormal == true)
                normal.Negate();
            // foo[0] to foo[2] are read directly, so a mesh with fewer than three vertices in the
            // anchor's plane throws ArgumentOutOfRangeException here.
            Point3D[] points = orderVerticesOnSquare(boxMesh.Vertices[anchorVertex], normal, boxMesh.Vertices[foo[0]], boxMesh.Vertices[foo[1]], boxMesh.Vertices[foo[2]]);
            result[0] = boxMesh.Vertices[anchorVertex];
            result[1] = points[0];
            result[2] = points[1];
            result[3] = points[2];

            // Finds the opposite-face vertex nearest result[0] by squared distance; in a
            // rectangular box that is the corner joined to result[0] by an edge.
            int leastDist = -1;
            double leastDistSq = double.MaxValue;
            for (int i = 0; i < bar.Count; i++)
            {
                double theDist = Point3D.DistanceSquared(result[0], boxMesh.Vertices[bar[i]]);
                if (theDist < leastDistSq)
                {
                    leastDistSq = theDist;
                    leastDist = i;
                }
            }
            // leastDist stays -1 only when no distance is below double.MaxValue, such as when bar
            // is empty.
            if (leastDist == -1)
                return null;

            // The other three opposite-face vertices are taken with indices modulo 4, which
            // assumes bar holds exactly four entries. Their input order does not matter, since
            // orderVerticesOnSquare sorts them.
            Point3D[] other = orderVerticesOnSquare(boxMesh.Vertices[bar[leastDist]], normal, boxMesh.Vertices[bar[(leastDist + 1) % 4]], boxMesh.Vertices[bar[(leastDist + 2) % 4]], boxMesh.Vertices[bar[(leastDist + 3) % 4]]);
            result[4] = boxMesh.Vertices[bar[leastDist]];
            result[5] = other[0];
            result[6] = other[1];
            result[7] = other[2];
            return result;
        }
    }
}
