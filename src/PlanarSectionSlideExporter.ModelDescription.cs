/*
 * Writes the scenario-level sections of a plain-text export through a shared SimpleFileWriter: an
 * indented "model description" block of key-value lines, a 3D sectional strike block, a side force
 * function block that is written only when the analysis bitmask includes the GLE bit, and a
 * numbered list of user-defined support functions. The model description mixes project settings
 * with many literal values. Private helpers turn project enums and flags into the integer codes or
 * words each key expects, such as an OR-ed analysis bitmask, unit and permeability words, and the
 * water method wording. Each writer raises and lowers the writer's indent in matched pairs, so the
 * order of calls alone decides the order of sections, and every writer returns true.
 */
using RFC;
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace Slide3
{
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        /// <summary>
        /// Emits the model description in a fixed key order, with isLeftToRight choosing the
        /// direction line and multi_doc_id written verbatim as temp_multi_doc_id. Every line after
        /// the header sits one indent deeper until RemoveOneIndent near the end, so an exception
        /// partway through leaves the writer indented.
        /// </summary>
        public bool WriteScenarioModelDescription(RFC.SimpleFileWriter fileWriter, bool isLeftToRight, string multi_doc_id)
        {
            // The leading blank line separates this block from whatever section the caller wrote
            // before it.
            fileWriter.WriteLine("");
            fileWriter.WriteLine("model description:");
            fileWriter.AddOneIndent();
            fileWriter.WriteLine("version: " + 9.033);
            fileWriter.WriteLine("exported: 1");

            // The bitmask from GetAnalysisType is written as a single number; for example, Bishop
            // plus Spencer gives 2 | 8 = 10.
            int method = GetAnalysisType();

            fileWriter.WriteLine("methods: " + method);
            fileWriter.WriteLine("units: " + GetUnitsType());
            fileWriter.WriteLine("seismic: " + _project.SeismicLoad.HorzCoefficient);
            fileWriter.WriteLine("seismicv: " + _project.SeismicLoad.VertCoefficient);
            // Boolean settings are written as 1 or 0 rather than true or false.
            fileWriter.WriteLine("seismic_advanced: " + (_project.SeismicLoad.AdvancedSeismicAnalysis ? 1 : 0));
            fileWriter.WriteLine("seismic_advanced_method: 0");

            fileWriter.WriteLine("seismic_pseudostatic: " + (_project.SeismicLoad.StagedPsuedostaticStrength ? 1 : 0));
            // The cast writes the enum's underlying integer, so reordering or renumbering
            // PsuedostaticStrengthType members changes the exported code.
            fileWriter.WriteLine("seismic_pseudostatic_method: " + ((int)_project.SeismicLoad.PsuedostaticStrengthType));

            // GetWaterType reads _exportedWaterMethod and _exportedWaterGrid rather than the
            // project, so those fields must already be set for this scenario.
            fileWriter.WriteLine("water: " + GetWaterType());

            if (isLeftToRight)
            {
                fileWriter.WriteLine("direction: left to right");
            }
            else
            {
                fileWriter.WriteLine("direction: right to left");
            }

            fileWriter.WriteLine("tolerance: " + _project.AnalysisSetting.Tolerance);
            fileWriter.WriteLine("maxiter: " + _project.AnalysisSetting.MaxIterations);

            // custom with java shim
            fileWriter.WriteLine("malpha: 1");
            // From here to gammaw, only temp_multi_doc_id and seismic_target_fs come from input;
            // every other value is a constant, so editing one changes every export.
            fileWriter.WriteLine("zero_shear_check: 1");
            fileWriter.WriteLine("tensile check: 0");
            fileWriter.WriteLine("tensile percentage: 95");
            fileWriter.WriteLine("corpeng_check: 0");
            fileWriter.WriteLine("corpeng_val: 0");
            fileWriter.WriteLine("check_vertical_segments: 1");
            fileWriter.WriteLine("apply_support_to_interslice: 0");
            fileWriter.WriteLine("check_piezo_surface_intersection: 1");
            fileWriter.WriteLine("correctradius: 0");
            fileWriter.WriteLine("correctnormal: 0");
            fileWriter.WriteLine("check_min_lambda: 0");
            fileWriter.WriteLine("check_max_lambda: 0");
            fileWriter.WriteLine("min_lambda: -0.1");
            fileWriter.WriteLine("max_lambda: 6");
            fileWriter.WriteLine("check_discard_below_fs: 0");
            fileWriter.WriteLine("check_discard_above_fs: 0");
            fileWriter.WriteLine("discard_below_fs_val: 0.1");
            fileWriter.WriteLine("discard_above_fs_val: 3");
            fileWriter.WriteLine("init_trial_fs: 1");
            fileWriter.WriteLine("max_change_fs: 0.5");
            fileWriter.WriteLine("min_fs_iter: 0.1");
            fileWriter.WriteLine("check_min_fs_iter: 0");
            fileWriter.WriteLine("check_max_change_fs: 0");
            fileWriter.WriteLine("check_min_slice_weight: 0");
            fileWriter.WriteLine("check_min_slice_width: 0");
            fileWriter.WriteLine("check_max_base_angle: 0");
            fileWriter.WriteLine("min_slice_weight: 0.001");
            fileWriter.WriteLine("min_slice_width: 0.001");
            fileWriter.WriteLine("max_base_angle: 80");
            fileWriter.WriteLine("bMinSlices: 0");
            fileWriter.WriteLine("steffensen: 1");
            fileWriter.WriteLine("multidocmode: 1");
            // Concatenating a null id yields just the key, so a missing id gives an empty value
            // instead of throwing.
            fileWriter.WriteLine("temp_multi_doc_id: " + multi_doc_id);
            fileWriter.WriteLine("use_profile: 0");
            fileWriter.WriteLine("sarma_cohesion: 0");
            fileWriter.WriteLine("sarma_phi: 35");
            fileWriter.WriteLine("slices_type: 0");
            fileWriter.WriteLine("sarma_interslice: 0");
            fileWriter.WriteLine("sarma_slice_angle_option: 0");
            fileWriter.WriteLine("sarma_slice_angle_method: 0");
            fileWriter.WriteLine("sarma_optimize_non_vertical: 0");
            fileWriter.WriteLine("seismic_target_fs: " + _project.SeismicLoad.TargetFS);
            fileWriter.WriteLine("sarma_intersect_materials: 1");
            fileWriter.WriteLine("gammaw: " + _project.GWSetting.PoreFluidWeight);

            // The flag starts true and is AND-ed with each material's switch, so a single material
            // without the switch disables the limit and zeroes the value; an empty library leaves
            // it true with a value of 0. Example: switched values 10 and 25 give 25, and adding
            // one unswitched material gives 0 with flag 0. Since maxNegPP starts at 0, the result
            // is never below 0.
            bool allMaterialsHavePPSwitch = true;
            double maxNegPP = 0;
            // This scans the whole materials library, while nummaterials below counts only
            // _lstMaterialsToExport.
            foreach (MaterialData mat in _project.MaterialsLibrary)
            {
                allMaterialsHavePPSwitch &= mat.DefineNegativePorePressure;
                if (mat.DefineNegativePorePressure)
                {
                    maxNegPP = Math.Max(maxNegPP, mat.NegativePorePressure);
                }
            }
            // The same value and flag are repeated for the plain, watersurf_ and regular_ key
            // pairs, so all three always agree.
            fileWriter.WriteLine(string.Format("maxnegporepressure: {0}", allMaterialsHavePPSwitch ? maxNegPP : 0));
            fileWriter.WriteLine(string.Format("usemaxnegporepressure: {0}", allMaterialsHavePPSwitch ? 1 : 0));

            fileWriter.WriteLine(string.Format("watersurf_maxnegporepressure: {0}", allMaterialsHavePPSwitch ? maxNegPP : 0));
            fileWriter.WriteLine(string.Format("watersurf_usemaxnegporepressure: {0}", allMaterialsHavePPSwitch ? 1 : 0));

            fileWriter.WriteLine(string.Format("regular_maxnegporepressure: {0}", allMaterialsHavePPSwitch ? maxNegPP : 0));
            fileWriter.WriteLine(string.Format("regular_usemaxnegporepressure: {0}", allMaterialsHavePPSwitch ? 1 : 0));

            fileWriter.WriteLine("use_enhanced_search_formulation: 1");
            // The project's weak layer option goes through
            // GetSlide2WeakLayerHandlingFromSlide3Handling, whose result can depend on the
            // installed version it looks up.
            fileWriter.WriteLine(string.Format("weak_layer_handling: {0}", GetSlide2WeakLayerHandlingFromSlide3Handling(_project.SurfOptions.weak_layer_handling)));

            // User-defined writes 2, taper writes 1, and search writes 1 only for cuckoo or
            // particle swarm, otherwise 0; a generation method not listed here writes no mode line
            // at all.
            switch (_project.SurfOptions.SurfaceGenerationMethod)
            {
                case SurfaceOptions.eSurfaceGenerationMethod.SURFACE_GEN_USER_DEFINED:
                    fileWriter.WriteLine("mode: 2");
                    break;
                case SurfaceOptions.eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD:
                    fileWriter.WriteLine(string.Format("mode: {0}", (_project.SurfOptions.method == SurfaceOptions.SearchMethod.CUCKOO_SEARCH ||
                                                                     _project.SurfOptions.method == SurfaceOptions.SearchMethod.PARTICLE_SWARM_SEARCH) ? 1 : 0));
                    break;
                case SurfaceOptions.eSurfaceGenerationMethod.SURFACE_GEN_TAPER:
                    fileWriter.WriteLine("mode: 1");
                    break;
            }
            //search
            if (_project.SurfOptions.IsManualSearching)
            {
                // Manual searching overrides the method and writes 0; otherwise particle swarm
                // gives 6 and every other method gives 5.
                fileWriter.WriteLine("search: 0");
            }
            else
            {
                //"5: GRID METHOD | 6: PARTICLE SWARM OPTIMIZATION" 
                fileWriter.WriteLine(string.Format("search: {0}", (_project.SurfOptions.method == SurfaceOptions.SearchMethod.PARTICLE_SWARM_SEARCH) ? 6 : 5));
            }

            // This depends only on the search method and not on IsManualSearching: grid gives 0
            // and anything else gives 2.
            fileWriter.WriteLine(string.Format("circularsearch: {0}", (_project.SurfOptions.method == SurfaceOptions.SearchMethod.GRID) ? 0 : 2));
            fileWriter.WriteLine("datamode: 1");


            // The count comes from _lstMaterialsToExport, which this method reads but never fills,
            // so it has to be filled before the call.
            fileWriter.WriteLine("nummaterials: " + _lstMaterialsToExport.Count);
            // Cast throws InvalidCastException if any library entry is not a SlideBoltData; the
            // list is built here only to count it.
            List<SlideBoltData> anchorData = _project.BoltPropsLibrary.Cast<SlideBoltData>().ToList();
            fileWriter.WriteLine("numanchors: " + anchorData.Count);
            fileWriter.WriteLine("discretized: 0");
            fileWriter.WriteLine("fea mesh exists: 0");
            fileWriter.WriteLine("probability_analysis: " + (_project.StatsSetting.is_probabilistic ? 1 : 0));
            fileWriter.WriteLine("sensitivity analysis: no");
            fileWriter.WriteLine("random_type: 0");
            fileWriter.WriteLine("random_method: 0");

            // custom with java shim (hardcoded)
            fileWriter.WriteLine("with_ru: 1");
            fileWriter.WriteLine("seismic_stage2: 0");
            fileWriter.WriteLine("transient: no");
            // This writes the position of the selected standard within DesignStandards rather than
            // its name, so the key depends on that list's order.
            fileWriter.WriteLine(string.Format("design_selection: {0}", _project.DesignStandardSetting.DesignStandards.IndexOf(_project.DesignStandardSetting.SelectedDesignStandard)));

            fileWriter.WriteLine("singlesource: 1");

            // Only the yes/no line depends on IsAdvancedGW; the type, drawdown and interpolation
            // lines below are written whatever the flag says.
            if (_project.GWSetting.IsAdvancedGW)
            {
                fileWriter.WriteLine("advanced_options: yes");
            }
            else
            {
                fileWriter.WriteLine("advanced_options: no");
            }

            // Only excess pore pressure (1) and rapid drawdown (2) write a line; any other method
            // leaves advanced_options_type out.
            switch (_project.GWSetting.AdvancedGWMethod)
            {
                case GroundwaterSettings.AdvancedGWOption.EXCESS_PORE_PRESSURE:
                    fileWriter.WriteLine("advanced_options_type: 1");
                    break;
                case GroundwaterSettings.AdvancedGWOption.RAPID_DRAWDOWN_METHOD:
                    fileWriter.WriteLine("advanced_options_type: 2");
                    break;
            }

            // Each drawdown method maps to a code from 0 to 3; an unlisted member writes no line.
            switch (_project.GWSetting.RapidDrawdownMethod)
            {
                case GroundwaterSettings.RapidDrawdownMethodOption.DUNCAN_WRIGHT_WONG:
                    fileWriter.WriteLine("advanced_options_rdd_method: 0");
                    break;
                case GroundwaterSettings.RapidDrawdownMethodOption.ARMY_CORP_ENG:
                    fileWriter.WriteLine("advanced_options_rdd_method: 1");
                    break;
                case GroundwaterSettings.RapidDrawdownMethodOption.LOWE_KARAFIATH:
                    fileWriter.WriteLine("advanced_options_rdd_method: 2");
                    break;
                case GroundwaterSettings.RapidDrawdownMethodOption.EFFECTIVE_STRESS:
                    fileWriter.WriteLine("advanced_options_rdd_method: 3");
                    break;
            }

            // Duncan-Wright-Wong maps to 0 and VanDenBerge-Wright to 1; any other value omits the
            // key.
            switch (_project.GWSetting.UndrainedStrengthInterpolationMethod)
            {
                case GroundwaterSettings.UndrainedStrengthInterpolation.DUNCAN_WRIGHT_WONG:
                    fileWriter.WriteLine("rdd_interpolation_method: 0");
                    break;
                case GroundwaterSettings.UndrainedStrengthInterpolation.VANDENBERGE_WRIGHT:
                    fileWriter.WriteLine("rdd_interpolation_method: 1");
                    break;
            }

            fileWriter.WriteLine("seismic_interpolation_method: 0");

            // The time unit is written as its display name in lower case, so changing a display
            // name changes the file.
            fileWriter.WriteLine("time_units: " + EnumExtender.GetDisplayName(_project.Units.TimeUnit).ToLower());

            fileWriter.WriteLine("permeability_units_imperial: " + GetPermeabilityImp());
            fileWriter.WriteLine("permeability_units_metric: " + GetPermeabilityMet());

            // custom with java shim (hardcoded)
            fileWriter.WriteLine("borehole_num_div: 20");
            fileWriter.WriteLine("borehole_define_by_thickness: 1");
            fileWriter.WriteLine("surface_interp_method: 5");
            fileWriter.WriteLine("interpolate_top_borehole_surface: 0");
            fileWriter.WriteLine("excavate_above_borehole_top_surface: 1");
            fileWriter.WriteLine("use_date_for_stages: 0");
            fileWriter.WriteLine("stage_names: 0");
            // This balances the AddOneIndent after the header; the two blank lines that follow are
            // written at the outer level.
            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");
            fileWriter.WriteLine("");

            return true;
        }

        // map from Slide3 enum SurfaceOptions.WeakLayerHandling to Slide2 Value
        private int GetSlide2WeakLayerHandlingFromSlide3Handling(SurfaceOptions.WeakLayerHandling handling)
        {
            // AUTOMATIC maps to 1 and HIGHEST to 0; METAHEURISTIC maps to 2 only when the
            // installed version is new enough. Any unlisted value falls through to the return of 1
            // at the end.
            switch (handling)
            {
                case SurfaceOptions.WeakLayerHandling.AUTOMATIC:
                {
                    return 1;//WLH_BY_EXTENTS
                }
                case SurfaceOptions.WeakLayerHandling.HIGHEST:
                {
                    return 0;//WLH_BY_HIGHEST_POINT
                }
                case SurfaceOptions.WeakLayerHandling.METAHEURISTIC:
                {
                    double slide2Version;
                    GetSlide2InstalledVersion(out slide2Version);
                    // Example: a reported version of 9.02 gives 1 and 9.03 gives 2; the method's
                    // return value is ignored and only the out value is used.
                    return slide2Version < 9.03 ? 1 : 2;//WLH_BY_EXTENTS or WLH_BY_METAHEURISTICS
                }
            }
            return 1;
        }

        /// <summary>
        /// The header is written at the caller's indent, and the strike line carries two literal
        /// spaces instead of using AddOneIndent. sectionData must not be null.
        /// </summary>
        public bool Write3DSectionalInfo(RFC.SimpleFileWriter fileWriter, SlideSectionPlaneNodeData sectionData)
        {
            fileWriter.WriteLine("3d sectional info:");
            fileWriter.WriteLine("  section_strike: " + sectionData.strike_degrees);

            fileWriter.WriteLine("");

            return true;
        }

        public bool WriteSideForceFunction(RFC.SimpleFileWriter fileWriter)
        {
            // The block appears only when the bitmask shares a bit with SL_GLE; otherwise nothing
            // is written, and the method still returns true.
            if ((GetAnalysisType() & SL_GLE) > 0)
            {
                fileWriter.WriteLine("side force function:");
                string type = "";
                // Only constant and half-sine have their own wording; every other interslice
                // function type is exported as constant.
                switch (_project.AnalysisSetting.intersliceFunctionType)
                {
                    case IntersliceFunctionNames.CONSTANT:
                        type = "constant";
                        break;

                    case IntersliceFunctionNames.HALF_SINE:
                        type = "half_sine";
                        break;

                    default:
                        type = "constant";
                        break;
                }

                // The type line is indented one level under its header, and the indent is restored
                // before the trailing blank line.
                fileWriter.AddOneIndent();
                fileWriter.WriteLine("type: " + type);
                fileWriter.RemoveOneIndent();
                fileWriter.WriteLine("");
            }

            return true;
        }

        /// <summary>
        /// Slide and Slide2 supports feet/minute and inches/month
        /// However, Slide3 UI does not support this as shown on Unit Setup dialog
        /// For json file backwards compatbility reason, those values 
        /// still need to be reportered otherwise the parameters values won't be set
        /// </summary>
        /// <returns></returns>
        private string GetPermeabilityImp()
        {
            // An if-chain over the imperial units; any value that matches none of the first eleven
            // checks, including an unknown one, is written as inches/year.
            Units.PermeabilityUnitsImperial selectedUnit = _project.Units.Permeability_Imperial;
            if (selectedUnit == Units.PermeabilityUnitsImperial.FEET_PER_SECOND)
            {
                return "feet/second";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.FEET_PER_MINUTE)
            {
                return "feet/minute";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.FEET_PER_HOUR)
            {
                return "feet/hour";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.FEET_PER_DAY)
            {
                return "feet/day";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.FEET_PER_MONTH)
            {
                return "feet/month";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.FEET_PER_YEAR)
            {
                return "feet/year";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.INCHES_PER_SECOND)
            {
                return "inches/second";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.INCHES_PER_MINUTE)
            {
                return "inches/minute";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.INCHES_PER_HOUR)
            {
                return "inches/hour";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.INCHES_PER_DAY)
            {
                return "inches/day";
            }
            else if (selectedUnit == Units.PermeabilityUnitsImperial.INCHES_PER_MONTH)
            {
                return "inches/month";
            }
            else
            {
                return "inches/year";
            }
        }

        private string GetPermeabilityMet()
        {
            // Same pattern for metric units, where any value that matches none of the seventeen
            // checks becomes millimeters/year.
            Units.PermeabilityUnitsMetric selectedUnit = _project.Units.Permeability_Metric;
            if (selectedUnit == Units.PermeabilityUnitsMetric.METERS_PERSECOND)
            {
                return "meters/second";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.METERS_PERMINUTE)
            {
                return "meters/minute";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.METERS_PERHOUR)
            {
                return "meters/hour";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.METERS_PERDAY)
            {
                return "meters/day";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.METERS_PERMONTH)
            {
                return "meters/month";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.METERS_PERYEAR)
            {
                return "meters/year";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.CENTIMETERS_PERSECOND)
            {
                return "centimeters/second";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.CENTIMETERS_PERMINUTE)
            {
                return "centimeters/minute";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.CENTIMETERS_PERHOUR)
            {
                return "centimeters/hour";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.CENTIMETERS_PERDAY)
            {
                return "centimeters/day";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.CENTIMETERS_PERMONTH)
            {
                return "centimeters/month";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.CENTIMETERS_PERYEAR)
            {
                return "centimeters/year";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.MILLIMETERS_PERSECOND)
            {
                return "millimeters/second";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.MILLIMETERS_PERMINUTE)
            {
                return "millimeters/minute";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.MILLIMETERS_PERHOUR)
            {
                return "millimeters/hour";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.MILLIMETERS_PERDAY)
            {
                return "millimeters/day";
            }
            else if (selectedUnit == Units.PermeabilityUnitsMetric.MILLIMETERS_PERMONTH)
            {
                return "millimeters/month";
            }
            else
            {
                return "millimeters/year";
            }
        }

        private int GetAnalysisType()
        {
            // Each flag ORs in its own bit independently, so several methods can be combined; for
            // example, ordinary plus GLE gives 1 | 128 = 129, and no flags give 0.
            int analysisType = 0;

            // ordinary=1, bishop=2, janbu=4, spencer=8,
            // corps 1=16, corps 2=32, lowe-karafiath=64, gle=128
            if (_project.AnalysisSetting.is_ordinary)
            {
                analysisType |= 1;
            }
            if (_project.AnalysisSetting.is_bishop)
            {
                analysisType |= 2;
            }
            if (_project.AnalysisSetting.is_janbu)
            {
                analysisType |= 4;
            }
            if (_project.AnalysisSetting.is_spencer)
            {
                analysisType |= 8;
            }
            if (_project.AnalysisSetting.is_corpeng1)
            {
                analysisType |= 16;
            }
            if (_project.AnalysisSetting.is_corpeng2)
            {
                analysisType |= 32;
            }
            if (_project.AnalysisSetting.is_lowe)
            {
                analysisType |= 64;
            }
            if (_project.AnalysisSetting.is_gle)
            {
                analysisType |= 128;
            }
            return analysisType;
        }

        private string GetUnitsType()
        {
            // METRIC, USER_DEFINED and MIXED all export as metric; every other unit system is
            // written as imperial.
            if (_project.Units.Unit_System == Units.UnitSystem.METRIC || _project.Units.Unit_System == Units.UnitSystem.USER_DEFINED || _project.Units.Unit_System == Units.UnitSystem.MIXED)
            {
                return "metric";
            }
            return "imperial";
        }

        /// <summary>
        /// Ru writes "ru", and water surfaces as well as any other method write "hu". A grid method takes
        /// its wording from the grid type and falls back to pore pressure when there is no grid or
        /// its type is not listed.
        /// </summary>
        private string GetWaterType()
        {
            // This reads the exported-water fields rather than _project.GWSetting, so the result
            // depends on which method and grid were selected for export.
            if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT)
            {
                return "ru";
            }
            else if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.WATER_SURFACES)
            {
                return "hu";
            }
            else if (_exportedWaterMethod == GroundwaterSettings.GroundwaterMethod.GRIDS)
            {
                if (_exportedWaterGrid != null)
                {
                    switch (_exportedWaterGrid.Type)
                    {
                        case PWPPointSetType.TOTAL_HEAD:
                            return "total head";
                        case PWPPointSetType.PORE_PRESSURE:
                            return "pore pressure";
                        case PWPPointSetType.PRESSURE_HEAD:
                            return "pressure head";
                    }
                    // A grid whose type is not one of the three listed falls back to pore
                    // pressure, the same as when no grid is set.
                    return "pore pressure";
                }
                else
                {
                    return "pore pressure";
                }
            }
            else
            {
                return "hu";
            }
        }

        /// <summary>
        /// Writes each user-defined support function numbered from 1, with the literal type 9, the
        /// point count and the name, followed by its distance/capacity pairs at two extra indents.
        /// Both indents are removed per function, so the levels stay balanced; an empty library
        /// writes only the header and a blank line.
        /// </summary>
        private bool WriteUserDefinedSupports(RFC.SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("user defined support:");
            int index = 1;
            foreach (UserDefinedSupport udf in _project.functionLibrary.UserDefinedSupportFunctions)
            {
                // num comes from DataPoints.Count, so it always matches the number of point lines
                // written below.
                fileWriter.WriteLine(index + " type: " + 9 + " num: " + udf.DataPoints.Count + "  name: " + udf.Name);
                fileWriter.AddOneIndent();
                fileWriter.AddOneIndent();
                for (int j = 0; j < udf.DataPoints.Count; j++)
                {
                    UserDefSupportPoints point = udf.DataPoints[j];
                    fileWriter.WriteLine("distance: " + point.Distance + " capacity: " + point.Capacity);
                }
                fileWriter.RemoveOneIndent();
                fileWriter.RemoveOneIndent();
                index++;
            }

            fileWriter.WriteLine("");

            return true;
        }

        /// <summary>
        /// Maps an orientation to an fo_flag token with a trailing space so the caller can append
        /// more fields; any orientation not listed returns an empty string, which leaves the flag
        /// out.
        /// </summary>
        private string ForceOrientationToEngineFlag(BoltForceOrientation forceOrientation){
            string foFlag = "";
            switch (forceOrientation)
            {
                case BoltForceOrientation.ACROSS_STRIP:
                    foFlag = "fo_flag: 1 ";
                    break;
                case BoltForceOrientation.INLINE:
                    foFlag = "fo_flag: 2 ";
                    break;
                case BoltForceOrientation.INDUCED:
                    foFlag = "fo_flag: 3 ";
                    break;
                case BoltForceOrientation.USER_DEFINED:
                    foFlag = "fo_flag: 5 ";
                    break;
            }
            return foFlag;
        }

        /// <summary>
        /// Same codes as ForceOrientationToEngineFlag under the udfo_flag key, also with a trailing
        /// space and an empty string for unlisted orientations.
        /// </summary>
        private string UserDefinedForceOrientationToEngineFlag(BoltForceOrientation forceOrientation)
        {
            string udFlag = "";
            switch (forceOrientation)
            {
                case BoltForceOrientation.ACROSS_STRIP:
                    udFlag = "udfo_flag: 1 ";
                    break;
                case BoltForceOrientation.INLINE:
                    udFlag = "udfo_flag: 2 ";
                    break;
                case BoltForceOrientation.INDUCED:
                    udFlag = "udfo_flag: 3 ";
                    break;
                case BoltForceOrientation.USER_DEFINED:
                    udFlag = "udfo_flag: 5 ";
                    break;
            }
            return udFlag;
        }
    }
}
