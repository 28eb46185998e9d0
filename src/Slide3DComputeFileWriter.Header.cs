 /*
  * Writes the header sections of a compute input text file through the shared writer fw, reading
  * every value from project. write_header emits a "model description:" block of tab-indented "key:
  * value" lines covering analysis methods, slip surface filters, seismic loading, probabilistic,
  * symmetry and groundwater options. write_design_standards emits a "design standard array:" block
  * with a count followed by a group of lines for each standard. write_gen_aniso_advanced_options
  * emits two integer-coded options. Flags are written as 1/0 or through YesNoString, and several
  * enums as their integer values, so renumbering those enum members changes what the file says.
  */
 using System;
using System.Diagnostics;

 using devDept.Eyeshot;
 using devDept.Geometry;

using static Slide3.SlideSeismicLoading;
using RFC;
using static RFC.Units;

 namespace Slide3
 {
  public partial class Slide3DComputeFileWriter
  {
   /// <summary>
   /// Writes the header line, the number of standards, then for each standard its name, its type as
   /// an integer and, for the Eurocode and BS8006 families, three lines of factors.
   /// </summary>
   private void write_design_standards()
   {
     DesignStandardSettings design = project.DesignStandardSetting;

     fw.WriteLine("design standard array:");

     fw.WriteLine(String.Format("{0}", design.DesignStandards.Count));

     for (int i = 0; i < design.DesignStandards.Count; i++)
     {
       fw.WriteLine("\tname: " + design.DesignStandards[i].Name);

       DesignStandards.DesignStandard ds = design.DesignStandards[i];
       fw.WriteLine("\tstandard: " + ((int)ds.DesignType).ToString());
       // The type code is written before this swap, so a User standard keeps its own code in the
       // file. Its factor lines, however, are read from a newly constructed
       // EurocodeDesignStandard, not from the stored standard.
       if (ds.DesignType == DesignStandards.DesignStandardType.User)
         ds = new DesignStandards.EurocodeDesignStandard();

       // A standard that is neither Eurocode nor BS8006 gets only its name and standard lines, so
       // the number of lines per standard varies with its family.
       if (ds.IsEurocode)
       {
         // Actions line in the order permanent favourable, variable favourable, permanent
         // unfavourable, variable unfavourable. The two literal 1s pad it to six columns, the same
         // width as the BS8006 actions line.
         fw.WriteLine("\t" + String.Format("{0} {1} {2} {3} 1 1", ((ds as DesignStandards.EurocodeDesignStandard).PermanentFavourable), ((ds as DesignStandards.EurocodeDesignStandard).VariableFavourable), ((ds as DesignStandards.EurocodeDesignStandard).PermanentUnfavourable), ((ds as DesignStandards.EurocodeDesignStandard).VariableUnfavourable)));
         // Material line with five columns: effective cohesion, shearing resistance, undrained
         // strength, weight density and material shear strength.
         fw.WriteLine("\t" + String.Format("{0} {1} {2} {3} {4}", ds.EffectiveCohesion, ((ds as DesignStandards.EurocodeDesignStandard).CoefficientShearingResistance), ds.UndrainedStrength, ((ds as DesignStandards.EurocodeDesignStandard).WeightDensity), ds.MaterialShearStrength));
         fw.WriteLine("\t" + String.Format("{0} {1} {2} {3} {4} {5}", ds.EarthResistance, ds.TensilePlateStrength, ds.AnchorageShearStrength, ds.CompressiveStrength, ds.BondStrength, ds.SeismicCoefficient));
       }
       else if (ds.IsBS8006)
       {
         fw.WriteLine("\t" + String.Format("{0} {1} {2} {3} {4} {5}", ((ds as DesignStandards.BSDesignStandard).ExternalDeadFavourable), ((ds as DesignStandards.BSDesignStandard).ExternalLiveFavourable), ((ds as DesignStandards.BSDesignStandard).ExternalDeadUnfavourable), ((ds as DesignStandards.BSDesignStandard).ExternalLiveUnfavourable), ((ds as DesignStandards.BSDesignStandard).SoilUnfavourable), ((ds as DesignStandards.BSDesignStandard).SoilFavourable)));
         // The literal 1 takes the weight density column, so this line keeps the same five-column
         // layout as the Eurocode material line.
         fw.WriteLine("\t" + String.Format("{0} {1} {2} 1 {3}", ds.EffectiveCohesion, ((ds as DesignStandards.BSDesignStandard).EffectiveFriction), ds.UndrainedStrength, ds.MaterialShearStrength));
         // The resistance line is identical to the Eurocode one, drawing on the same members of
         // the base standard.
         fw.WriteLine("\t" + String.Format("{0} {1} {2} {3} {4} {5}", ds.EarthResistance, ds.TensilePlateStrength, ds.AnchorageShearStrength, ds.CompressiveStrength, ds.BondStrength, ds.SeismicCoefficient));
       }
     }
   }

   /// <summary>
   /// Writes the generalized anisotropic options as two 0/1 integers. Any multiple-joint option
   /// other than worst case writes 1.
   /// </summary>
   private void write_gen_aniso_advanced_options()
   {
     fw.WriteLine("gen aniso advanced options:");
     // Worst case is written as 0 and closest as 1, the option's own values.
     fw.WriteLine("\tga_multijoint_handling: " + (project.genAnisoAdvancedOptions.multiple_joint_option == GeneralizedAnisotropicAdvancedOptions.eMultipleJointOption.MJO_WORST_CASE ? 0 : 1).ToString());
     // 0 takes smallest jn strength, 1 takes switched jn strength
     fw.WriteLine("\tga_consider_weaker_bedding: " + (project.genAnisoAdvancedOptions.use_base_material_strength ? 1 : 0).ToString());
     // The string already holds a newline and WriteLine adds another, so two line breaks follow
     // the block.
     fw.WriteLine("\n");
   }

   /// <summary>
   /// Writes the "model description:" block. Most values come from AnalysisSetting, SurfOptions,
   /// SeismicLoad, StatsSetting and GWSetting, and each one is turned into text with its default
   /// ToString.
   /// </summary>
   private void write_header()
   {
     AnalysisSettings a = project.AnalysisSetting;
     FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
     string version = string.Format("{0}.{1}{2}{3}", fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart);

     string units = "";

     // Maps the unit system to the name of its stress unit. An unlisted system produces an empty
     // "units: " line.
     switch (a.Units.Unit_System)
     {
       case UnitSystem.SI:
         units = "MPa";
         break;
       case UnitSystem.SI_kN:
         units = "kPa";
         break;
       case UnitSystem.TON:
         units = "tonnes/m2";
         break;
       case UnitSystem.TON2:
         units = "tons/ft2";
         break;
       case UnitSystem.KIPS:
         units = "ksf";
         break;
       case UnitSystem.LBS:
         units = "psf";
         break;
       default:
         units = "";
         break;
     }

     fw.WriteLine("model description:");
     fw.WriteLine("\tversion: " + version);
     fw.WriteLine("\tunits: " + units);
     fw.WriteLine("\tgammaw: " + project.GWSetting.PoreFluidWeight.ToString());
     fw.WriteLine("\tbishop: " + YesNoString(a.is_bishop));
     fw.WriteLine("\tjanbu: " + YesNoString(a.is_janbu));
     fw.WriteLine("\tspencer: " + YesNoString(a.is_spencer));
     fw.WriteLine("\tgle: " + YesNoString(a.is_gle));
     fw.WriteLine("\titerations: " + a.MaxIterations.ToString());
     fw.WriteLine("\ttolerance: " + a.Tolerance.ToString());
     fw.WriteLine("\tcolumnsx: " + a.NumColumns.ToString());
    // Both lambda values are fixed at 0.0 whatever the project holds.
    fw.WriteLine("\tlambdaxy: 0.0");
    fw.WriteLine("\tlambdayx: 0.0");
     // Each surface filter is written as a pair: a 1/0 check flag, then its value. The value is
     // written even when the flag is 0.
     fw.WriteLine("\tcheck_minelevation: " + (project.SurfOptions.is_min_elevation ? 1 : 0).ToString());
     fw.WriteLine("\tminelevation: " + project.SurfOptions.min_elevation.ToString());
     fw.WriteLine("\tcheck_maxelevation: " + (project.SurfOptions.is_max_elevation ? 1 : 0).ToString());
     fw.WriteLine("\tmaxelevation: " + project.SurfOptions.max_elevation.ToString());
     fw.WriteLine("\tcheck_mindepth: " + (project.SurfOptions.is_min_depth ? 1 : 0).ToString());
     fw.WriteLine("\tmindepth: " + project.SurfOptions.min_depth.ToString());
     fw.WriteLine("\tcheck_maxdepth: " + (project.SurfOptions.is_max_depth ? 1 : 0).ToString());
     fw.WriteLine("\tmaxdepth: " + project.SurfOptions.max_depth.ToString());
     fw.WriteLine("\tcheck_minvolume: " + (project.SurfOptions.is_min_volume ? 1 : 0).ToString());
     fw.WriteLine("\tminvolume: " + project.SurfOptions.min_volume.ToString());
     fw.WriteLine("\tcheck_maxvolume: " + (project.SurfOptions.is_max_volume ? 1 : 0).ToString());
     fw.WriteLine("\tmaxvolume: " + project.SurfOptions.max_volume.ToString());
     fw.WriteLine("\tcheck_minweight: " + (project.SurfOptions.is_min_weight ? 1 : 0).ToString());
     fw.WriteLine("\tminweight: " + project.SurfOptions.min_weight.ToString());
     fw.WriteLine("\tcheck_maxweight: " + (project.SurfOptions.is_max_weight ? 1 : 0).ToString());
     fw.WriteLine("\tmaxweight: " + project.SurfOptions.max_weight.ToString());
     fw.WriteLine("\tglefunc: " + ((int)a.intersliceFunctionType).ToString());
     fw.WriteLine("\tsurface_type: " + project.SurfOptions.surfaceTypeToComputeString());
     fw.WriteLine("\tsearch_method: " + project.SurfOptions.searchMethodToComputeString());
     fw.WriteLine("\toutput: " + YesNoString(project.ShowOutput));
     fw.WriteLine("\text_composite_surfaces: " + YesNoString(project.SurfOptions.composite_surfaces));
     fw.WriteLine("\tweak_layers_active: " + YesNoString(project.SurfOptions.weak_layers_active));
     fw.WriteLine("\tweak_layer_handling: " + EnumViewConverter.GetEnumFileLabel(project.SurfOptions.weak_layer_handling));
     fw.WriteLine("\tweak_layer_extrapolate: " + YesNoString(project.SurfOptions.weak_layer_extrapolate));
     // Gives the position of the selected standard within the list written by
     // write_design_standards, so the two blocks must be built from the same collection.
     fw.WriteLine("\tdesign_selection: " + project.DesignStandardSetting.DesignStandards.IndexOf(project.DesignStandardSetting.SelectedDesignStandard).ToString());
     fw.WriteLine("\tsinglesource: " + project.DesignStandardSetting.SingleFactor.ToString());
     fw.WriteLine("\tapply_permanent_loading_factor: " + project.DesignStandardSetting.ApplyPermanentLoadingFactor.ToString());
     // VandenBerge-Wright is written as 1 and Duncan-Wright-Wong as 0.
     fw.WriteLine("\trdd_interpolation_method: " + ((project.GWSetting.UndrainedStrengthInterpolationMethod != GroundwaterSettings.UndrainedStrengthInterpolation.VANDENBERGE_WRIGHT ? 0 : 1).ToString()));

     // The orientation integer decides which keys follow. TREND_PLUNGE writes trend, plunge and
     // coefficient; VECTOR writes X, Y, Z and coefficient; any other type writes only the
     // horizontal and vertical coefficients, with no seismic_coefficient line.
     fw.WriteLine("\tseismic_orientation: " + ((int)project.SeismicLoad.SeismicType).ToString());
     if (project.SeismicLoad.SeismicType == SeismicOrientationType.TREND_PLUNGE)
     {
       fw.WriteLine("\tseismic_trend: " + project.SeismicLoad.Orientation.DegTrend.ToString());
       fw.WriteLine("\tseismic_plunge: " + project.SeismicLoad.Orientation.DegPlunge.ToString());
       fw.WriteLine("\tseismic_coefficient: " + project.SeismicLoad.SeismicCoefficient.ToString());
     }
     else if (project.SeismicLoad.SeismicType == SeismicOrientationType.VECTOR)
     {
       fw.WriteLine("\tseismic_X: " + project.SeismicLoad.Orientation.X.ToString());
       fw.WriteLine("\tseismic_Y: " + project.SeismicLoad.Orientation.Y.ToString());
       fw.WriteLine("\tseismic_Z: " + project.SeismicLoad.Orientation.Z.ToString());
       fw.WriteLine("\tseismic_coefficient: " + project.SeismicLoad.SeismicCoefficient.ToString());
     }
     else // Horizontal-Vertical
     {
       fw.WriteLine("\tseismic_horz: " + project.SeismicLoad.HorzCoefficient.ToString());
       fw.WriteLine("\tseismic_vert: " + project.SeismicLoad.VertCoefficient.ToString());
     }
     fw.WriteLine("\tseismic_compute_ky: " + (project.SeismicLoad.IsComputeKY ? 1 : 0).ToString());
     fw.WriteLine("\tseismic_target_fs: " + project.SeismicLoad.TargetFS.ToString());
     fw.WriteLine("\tseismic_pseudostatic: " + (project.SeismicLoad.StagedPsuedostaticStrength ? 1 : 0).ToString());
     fw.WriteLine("\tseismic_pseudostatic_method: " + ((int)project.SeismicLoad.PsuedostaticStrengthType).ToString());
     fw.WriteLine("\tseismic_stage2: " + (project.SeismicLoad.IsLoadExcessPP ? 1 : 0).ToString());
     // Duncan-Wright-Wong is written as 0 and VandenBerge-Wright as 1, as for
     // rdd_interpolation_method.
     fw.WriteLine("\tseismic_interpolation_method: " + ((project.SeismicLoad.SeismicUndrainedStrengthInterpolationMethod == SeismicUndrainedStrengthInterpolation.DUNCAN_WRIGHT_WONG ? 0 : 1).ToString()));
     // Base tension, base angle, lambda and FS iteration limits follow the same pattern as the
     // surface filters: a 1/0 flag, then its value.
     fw.WriteLine("\tcheck_max_columns_base_tension: " + (project.AnalysisSetting.is_max_columns_with_base_tension ? 1 : 0).ToString());
     fw.WriteLine("\tmax_columns_base_tension: " + project.AnalysisSetting.max_columns_with_base_tension_percent.ToString());
     fw.WriteLine("\tzero_shear_check: " + (project.AnalysisSetting.is_zero_shear_when_base_tension ? 1 : 0).ToString());
     fw.WriteLine("\tcheck_max_base_angle: " + (project.AnalysisSetting.is_max_base_angle ? 1 : 0).ToString());
     fw.WriteLine("\tmax_base_angle: " + project.AnalysisSetting.max_base_angle.ToString());
     fw.WriteLine("\tcheck_min_lambda: " + (project.AnalysisSetting.is_min_lambda ? 1 : 0).ToString());
     fw.WriteLine("\tmin_lambda: " + project.AnalysisSetting.min_lambda.ToString());
     fw.WriteLine("\tcheck_max_lambda: " + (project.AnalysisSetting.is_max_lambda ? 1 : 0).ToString());
     fw.WriteLine("\tmax_lambda: " + project.AnalysisSetting.max_lambda.ToString());
     fw.WriteLine("\tcheck_min_fs_iter: " + (project.AnalysisSetting.is_min_iteration_FS ? 1 : 0).ToString());
     fw.WriteLine("\tmin_fs_iter: " + project.AnalysisSetting.min_iteration_FS.ToString());
     fw.WriteLine("\tcheck_max_fs_iter: " + (project.AnalysisSetting.is_max_iteration_FS ? 1 : 0).ToString());
     fw.WriteLine("\tmax_fs_iter: " + project.AnalysisSetting.max_iteration_FS.ToString());
     fw.WriteLine("\tinit_trial_fs: " + project.AnalysisSetting.init_trial_FS.ToString());

     fw.WriteLine("\tcheck_failure_dir_trend: " + (project.AnalysisSetting.is_failure_direction_trend ? 1 : 0).ToString());
     fw.WriteLine("\tfailure_dir_trend: " + project.AnalysisSetting.failure_direction_trend.ToString());

     fw.WriteLine("\tcheck_force_failure_dir_trend: " + (project.AnalysisSetting.is_force_failure_direction_trend ? 1 : 0).ToString());
     fw.WriteLine("\tforce_failure_dir_trend: " + project.AnalysisSetting.force_failure_direction_trend.ToString());

     fw.WriteLine("\tcheck_translate_to_origin: " + (project.AnalysisSetting.is_translate_to_origin_precision ? 1 : 0).ToString());
     // The probabilistic settings are written whether or not is_probabilistic is set.
     fw.WriteLine("\tis_probabilistic: " + (project.StatsSetting.is_probabilistic ? 1 : 0).ToString());
     fw.WriteLine("\tsampling_method: " + EnumViewConverter.GetEnumFileLabel(project.StatsSetting.sampling_method));
     fw.WriteLine("\tnum_samples: " + project.StatsSetting.num_samples.ToString());
     fw.WriteLine("\toverall_probabilistic: " + (project.StatsSetting.IsOverallSlope() ? 1 : 0).ToString());
     fw.WriteLine("\tmultimin_probabilistic: " + (project.StatsSetting.IsMultipleMinima() ? 1 : 0).ToString());
     // Writes 1 only when multiple minima mode is on and minima filtering is enabled. The cutoff
     // on the next line is written in every case.
     fw.WriteLine("\tmultimin_filter: " + (project.StatsSetting.IsMultipleMinima() && project.StatsSetting.is_filter_minima ? 1 : 0).ToString());
     fw.WriteLine("\tmultimin_cutoff: " + project.StatsSetting.FilterFSAbove.ToString());
     fw.WriteLine("\tis_symmetric_model: " + (project.AnalysisSetting.is_symmetric_model ? 1 : 0).ToString());

     // The symmetry points are written only for a symmetric model, so this block has two extra
     // lines in that case.
     if (project.AnalysisSetting.is_symmetric_model)
     {
       // The Point2D cast supplies X and Y, while Z is read from the uncast point. The result is
       // three space-separated coordinates.
       fw.WriteLine("\tsymmetric_point1: " + ((Point2D)project.AnalysisSetting.symmetry_point1).X.ToString() + " " + ((Point2D)project.AnalysisSetting.symmetry_point1).Y.ToString() + " " + project.AnalysisSetting.symmetry_point1.Z.ToString());
       fw.WriteLine("\tsymmetric_point2: " + ((Point2D)project.AnalysisSetting.symmetry_point2).X.ToString() + " " + ((Point2D)project.AnalysisSetting.symmetry_point2).Y.ToString() + " " + project.AnalysisSetting.symmetry_point2.Z.ToString());
     }

     // Writes "yes" for any discretizer option other than the enum's default value, so adding
     // further options also turns this on.
     fw.WriteLine("\tuse_new_disc_algo: " + ((project.AnalysisSetting.discretizer_algorithm != default(AnalysisSettings.eDiscretizerAlgorithmOption)) ? "yes" : "no"));
     fw.WriteLine("\tuse_new_srch_algo: " + (project.AnalysisSetting.is_enhanced_search_formulation ? "yes" : "no"));
     fw.WriteLine("\tuse_strict_surface_filtering: " + YesNoString(project.AnalysisSetting.is_strict_slip_surface_filtering));
     fw.WriteLine("\tuse_new_wklyr_sampling: " + YesNoString(project.AnalysisSetting.is_improved_weak_layer_handling));

     fw.WriteLine("\tadvanced_options: " + YesNoString(project.GWSetting.IsAdvancedGW));

     // The method and rapid drawdown integers are written only when advanced groundwater is on, so
     // readers of this block see these keys only in that case.
     if(project.GWSetting.IsAdvancedGW)
     {
       fw.WriteLine("\tadvanced_options_type: " + ((int)project.GWSetting.AdvancedGWMethod).ToString());
       fw.WriteLine("\tadvanced_options_rdd_method: " + ((int)project.GWSetting.RapidDrawdownMethod).ToString());
     }

     fw.WriteLine("\tskip_errors: " + (project.AnalysisSetting.ignore_slip_surface_disc_errors ? 1 : 0).ToString());
     // The empty line ends the model description block.
     fw.WriteLine();
   }
  }
 }
