/*
 * Turns a Slide project's statistics results and chart axis choices into plotting dimensions, axis
 * names, unit labels and icons. GetAllStatsForPlots starts from GetAllStatsAsDimensions and keeps
 * only the dimensions that have a matching sample set in the project's stats results. When asked,
 * it puts FS entries first. The name, unit and icon helpers split data type codes at
 * SECONDARY_DATA_TYPE_BEGIN: Results resolves the ordinary result codes below it, and this class
 * resolves the axis codes above it. FilterByUnits picks out dimensions by their bare unit symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using RFC;

namespace Slide3
{
    public class SlideCharting
    {
        /// <summary>
        /// Axis codes are numbered upward from 10000, so PLOT_BY_DISTANCE is 10001 and
        /// PLOT_BY_Z_COORDINATE is 10006. The name and unit helpers send any code below 10000 to
        /// Results, so these codes must stay above that boundary. The boundary value itself matches
        /// no case and yields an empty name and unit.
        /// </summary>
        public enum SECONDARY_DATA_TYPE
        {
            SECONDARY_DATA_TYPE_BEGIN = 10000,
            PLOT_BY_DISTANCE,
            PLOT_BY_STAGES,
            PLOT_BY_TIME,
            PLOT_BY_X_COORDINATE,
            PLOT_BY_Y_COORDINATE,
            PLOT_BY_Z_COORDINATE,
        };

        /// <summary>
        /// GetAllStatsForPlots builds STATS_PLOT_FS dimensions, and GetAllStatsAsDimensions builds
        /// STATS_PLOT_STATS_COV ones for materials with DefineByCOV set.
        /// </summary>
        public enum STATS_CHARTING_TYPE
        {
            STATS_PLOT_FS = 0,
            STATS_PLOT_PF,
            STATS_PLOT_STATS_DIST,
            STATS_PLOT_STATS_COV,
        }

        /// <summary>
        /// Get all stats as dimensions for plotting
        /// </summary>
        public static List<RFC.DataTypeStatsDimension> GetAllStatsForPlots(RFC.Project project, bool include_fs)
        {
             // The project must be a SlideProject. Its analysis settings and StatsResults feed
             // both passes below.
             SlideProject slideProj = project as SlideProject;

             List<RFC.DataTypeStatsDimension> data_types = new List<DataTypeStatsDimension>();
             // FS pass: one dimension per in-use analysis type. It is added only when a sample set
             // in method_fs_data has a name_raw equal to the analysis display name, ignoring case.
             // The first match wins, and analyses without a match are left out.
             if (include_fs)
             {
                 foreach (var analysis in slideProj.AnalysisSetting.GetInUseAnalysisTypes())
                 {
                     DataTypeSlideStatsDimension data_type_fs_stat_dim = new DataTypeSlideStatsDimension(slideProj, SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_FS, analysis);

                     foreach (SlideStatsSamples prob_dens in slideProj.StatsResults.stats_data.method_fs_data)
                     {
                         if (prob_dens.name_raw.Equals(analysis.ToDisplayName(), StringComparison.InvariantCultureIgnoreCase))
                         {
                             data_type_fs_stat_dim.sample_data = prob_dens;
                             data_types.Add(data_type_fs_stat_dim);
                             break;
                         }
                     }
                 }
             }

             // Property pass: a material statistics dimension is kept only if a sample set in
             // prop_data has the same property GUID and an equivalent stats name. Properties
             // without samples never reach the result, and they always follow the FS entries.
             foreach (DataTypeSlideStatsDimension stats_dim in GetAllStatsAsDimensions(project))
             {
                 foreach (SlideStatsSamples prob_dens in slideProj.StatsResults.stats_data.prop_data)
                 {
                     if (prob_dens.prop_guid.Equals(stats_dim.PropData.ID) && ResultsStatisticsMetaData.IsStatsNameEquivalent(prob_dens.name, stats_dim.StatsData.prop_name))   
                     {
                         stats_dim.sample_data = prob_dens;
                         data_types.Add(stats_dim);
                         break;
                     }
                 }
             }

            return data_types;
        }

        /// <summary>
        /// Get all stats as dimensions for plotting
        /// </summary>
        public static List<DataTypeSlideStatsDimension> GetAllStatsAsDimensions(RFC.Project project)
        {
            SlideProject slideProj = project as SlideProject; 

            List<DataTypeSlideStatsDimension> data_types = new List<DataTypeSlideStatsDimension>();
            // UsedProperties is refreshed before its materials are read, and the filtered list is
            // copied with ToList before it is enumerated.
            slideProj.UsedProperties.Refresh();
            foreach (MaterialData material in slideProj.UsedProperties.OfType<MaterialData>().ToList())
            {
                //materials
                foreach (StatsDistribution stats_prop in RFCStatsPropertyGetter.GetAllStatsProperties(material, slideProj))
                {
                    // Properties whose distribution is SDT_none get no dimension.
                    if (stats_prop.dist != StatsDistribution.StatsDistributionType.SDT_none)
                    {
                        DataTypeSlideStatsDimension stats_dim = new DataTypeSlideStatsDimension(slideProj, stats_prop, material);
                        data_types.Add(stats_dim);
                    }
                }

                // A material with DefineByCOV set gets one extra COV dimension built from its
                // ShearStrengthFactor. It is added after that material's distribution dimensions.
                if (material.DefineByCOV)
                {
                    data_types.Add(new DataTypeSlideStatsDimension(slideProj, material.ShearStrengthFactor, material, STATS_CHARTING_TYPE.STATS_PLOT_STATS_COV));
                }
            }

            return data_types;
        }

        /// <summary>
        /// Codes below 10000 defer entirely to Results.DataTypeToName. For axis codes, the switch
        /// picks a fixed name. When units are requested and supplied, the bracketed unit is
        /// appended after a space: code 10003 gives "Time", then "Time [" plus the time unit
        /// description plus "]". Stages has no unit, so it stays "Stages".
        /// </summary>
        public static string chartingDataTypeToName(SlideLocalEvaluationContext.DataTypeDimension dataType, Units units = null, bool include_units = false)
        {
            string data_name = null;
            string data_units = null;

            if (dataType.DataType < (ulong)SECONDARY_DATA_TYPE.SECONDARY_DATA_TYPE_BEGIN)
            {
                return Results.DataTypeToName(dataType.ResultsMaterial, dataType.DataType, units, include_units);
            }

            SECONDARY_DATA_TYPE secondary_data_type = (SECONDARY_DATA_TYPE)dataType.DataType;
            switch (secondary_data_type)
            {
                case SECONDARY_DATA_TYPE.PLOT_BY_DISTANCE:
                    data_name = "Distance";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_STAGES:
                    data_name = "Stages";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_TIME:
                    data_name = "Time";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_X_COORDINATE:
                    data_name = "X-Coordinate";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_Y_COORDINATE:
                    data_name = "Y-Coordinate";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_Z_COORDINATE:
                    data_name = "Z-Coordinate";
                    break;
                default:
                    data_name = "";
                    break;
            }

            // The null check keeps units from being passed to chartingDataTypeUnits as null. An
            // empty unit string adds nothing, so no trailing space appears.
            if (include_units && units != null)
            {
                data_units = chartingDataTypeUnits(dataType, units, true);
                if (data_units != "")
                {
                    data_name = data_name + " " + data_units;
                }
            }
            return data_name;
        }


        /// <summary>
        /// Distance and the X, Y and Z coordinates share the project length unit at the requested
        /// label length. Time uses the enum description of units.TimeUnit, while stages and
        /// unmatched codes have no unit. Brackets wrap only non-empty text, so a unitless axis
        /// returns "" rather than "[]".
        /// </summary>
        public static string chartingDataTypeUnits(SlideLocalEvaluationContext.DataTypeDimension dataType, Units units, bool include_brackets = true, Units.LabelLength label_length = Units.LabelLength.UL_SYMBOL)
        {
            string data_name = null;

            if (dataType.DataType < (ulong)SECONDARY_DATA_TYPE.SECONDARY_DATA_TYPE_BEGIN)
            {
                return  Results.DataTypeUnits(dataType.ResultsMaterial, dataType.DataType, units, include_brackets, label_length);
            }

            SECONDARY_DATA_TYPE secondary_data_type = (SECONDARY_DATA_TYPE)dataType.DataType;
            switch (secondary_data_type)
            {
                case SECONDARY_DATA_TYPE.PLOT_BY_DISTANCE:
                    data_name = units.length(label_length);
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_STAGES:
                    data_name = "";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_TIME:
                    data_name = EnumViewConverter.GetEnumDescription(units.TimeUnit);
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_X_COORDINATE:
                case SECONDARY_DATA_TYPE.PLOT_BY_Y_COORDINATE:
                case SECONDARY_DATA_TYPE.PLOT_BY_Z_COORDINATE:
                    data_name = units.length(label_length);
                    break;
                default:
                    data_name = "";
                    break;
            }

            if (include_brackets && data_name != "" )
            {
                data_name = "[" + data_name + "]";
            }

            return data_name;
        }

        /// <summary>
        /// No boundary check comes first here. Every code is cast to SECONDARY_DATA_TYPE, and any
        /// code matching no axis case, including every result code below 10000, leaves the icon
        /// null. Those codes fall through to Results.predefinedDataTypeToIcon.
        /// </summary>
        public static string chartingDataTypeToIcon(Results.Material material, ulong dataType)
        {
            string data_icon = null;

            SECONDARY_DATA_TYPE secondary_data_type = (SECONDARY_DATA_TYPE)dataType;
            switch (secondary_data_type)
            {
                case SECONDARY_DATA_TYPE.PLOT_BY_DISTANCE:
                    data_icon = "/CADApplication;component/Icons/Entities/tool_measure.ico";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_STAGES:
                    data_icon = "/CADApplication;component/Icons/Entities/tool_table.ico";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_TIME:
                    data_icon = "/RFCUserInterface;component/Icons/clock.ico";
                    break;
                case SECONDARY_DATA_TYPE.PLOT_BY_X_COORDINATE:
                case SECONDARY_DATA_TYPE.PLOT_BY_Y_COORDINATE:
                case SECONDARY_DATA_TYPE.PLOT_BY_Z_COORDINATE:
                    data_icon = "/CADApplication;component/Icons/axes.ico";
                    break;
                default:
                    break;
            }

            if (string.IsNullOrEmpty(data_icon))
            {
                data_icon = Results.predefinedDataTypeToIcon(material, dataType);
            }

            return data_icon;
        }


        /// <summary>
        /// Appends to matchingDataTypes without clearing it, in the order of allDataTypes. A
        /// dimension matches when its unbracketed unit symbol from getUnits equals
        /// unit_to_filter_by exactly, case included, so the filter string must carry no brackets.
        /// </summary>
        public static  void FilterByUnits(IEnumerable<SlideLocalEvaluationContext.DataTypeDimension> allDataTypes, string unit_to_filter_by, Units units,
            IList<SlideLocalEvaluationContext.DataTypeDimension> matchingDataTypes)
        {
            foreach (SlideLocalEvaluationContext.DataTypeDimension dataType in allDataTypes)
            {
                if (dataType.getUnits(false, Units.LabelLength.UL_SYMBOL) == unit_to_filter_by)
                {
                    matchingDataTypes.Add(dataType);
                }
            }
        }

        /// <summary>
        /// Same filter for callers holding an ICollection rather than an IList.
        /// </summary>
        public static void FilterByUnits(IEnumerable<SlideLocalEvaluationContext.DataTypeDimension> allDataTypes, string unit_to_filter_by, Units units,
            ICollection<SlideLocalEvaluationContext.DataTypeDimension> matchingDataTypes)
        {
            foreach (SlideLocalEvaluationContext.DataTypeDimension dataType in allDataTypes)
            {
                if (dataType.getUnits(false, Units.LabelLength.UL_SYMBOL) == unit_to_filter_by)
                {
                    matchingDataTypes.Add(dataType);
                }
            }
        }

    }

}
