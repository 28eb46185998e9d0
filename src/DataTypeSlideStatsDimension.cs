using System.Linq;
using System.Reflection;
using RFC;
using static Slide3.SlideCharting;

namespace Slide3
{
    //synced with RFC version but added chart type 
    public class DataTypeSlideStatsDimension : DataTypeStatsDimension
    {
        /// <summary>
        /// Used for computed results; no stats distribution or property is attached.
        /// </summary>
        public DataTypeSlideStatsDimension(SlideProject proj, STATS_CHARTING_TYPE chartType, SlideAnalysisTypes analysis_type = SlideAnalysisTypes.None) : base(proj, null, null)
        {
            this.analysis_type = analysis_type;
            chart_type = chartType;
        }
        /// <summary>
        /// Wraps an input distribution, so the chart type is STATS_DIST until the UI chooses
        /// another.
        /// </summary>
        public DataTypeSlideStatsDimension(SlideProject proj, StatsDistribution stats_data, PropertyData prop) : base(proj, stats_data, prop)
        {
            //SA should set these after type is chosen in UI
            analysis_type = SlideAnalysisTypes.None;
            chart_type = STATS_CHARTING_TYPE.STATS_PLOT_STATS_DIST;
        }
        public DataTypeSlideStatsDimension(SlideProject proj, StatsDistribution stats_data, PropertyData prop, STATS_CHARTING_TYPE chartType) : base(proj, stats_data, prop)
        {
            analysis_type = SlideAnalysisTypes.None;
            chart_type = chartType;
        }

        //ctor used when we want to copy props from newly rec'd remote values
        public DataTypeSlideStatsDimension(DataTypeSlideStatsDimension other) : base(other)
        {
            analysis_type = other.analysis_type;
            chart_type = other.chart_type;
            // Shares the sample source with the other instance; it is not copied.
            sample_data = other.sample_data;
        }

        /// <summary>
        /// Returns sample_data instead of the base class samples.
        /// </summary>
        override public StatsSamples get_samples()
        {
            return this.sample_data;
        }

        //For Slide3 the user chooses the per-section or not, and the analysis types comes from that. 
        //either none or jointjoint
        public SlideAnalysisTypes analysis_type { get; set; }

        //denotes which kind of data we are handling AND which type of data to calc/get from the sa for plotting
        public STATS_CHARTING_TYPE chart_type { get; set; }

        //allows this class, and all other users of it, to indirectly access the SA#
        public SlideStatsSamples sample_data { get; set; }

        public override string Label
        {
            get
            {
                string label = "";
                switch (chart_type)
                {
                    case STATS_CHARTING_TYPE.STATS_PLOT_FS:
                        label += "Factor of Safety";
                        break;
                    case STATS_CHARTING_TYPE.STATS_PLOT_PF:
                        label += "Probability of Failure";
                        break;                   
                    // Returns at once, so no analysis-type suffix is added.
                    case STATS_CHARTING_TYPE.STATS_PLOT_STATS_COV:
                        if (PropData != null)
                            return string.Format(@"{0} : {1}", PropData.Name, "Shear Strength Factor");
                        else
                            return "Shear Strength Factor";
                    // Input distributions are labelled "property : field (units)", using the
                    // display attribute name when there is one; without a property or stats data
                    // the label is empty.
                    default:
                        if (PropData != null && StatsData != null)
                        {
                            var prop_name = StatsData.prop_name;
                            string units = Units.GetUnitString(StatsData.unitType, Proj.Units, Units.LabelLength.Short);

                            // look up display strings
                            var propInfo = StatsData.backing_class?.GetType().GetProperty(StatsData.prop_name); //this backing class is nullable
                            var attr = propInfo?.GetCustomAttribute<DisplayPropertyAttribute>();
                            if (attr != null)
                                prop_name = attr.displayString;

                            if (!string.IsNullOrWhiteSpace(units))
                                return string.Format(@"{0} : {1} ({2})", PropData.Name, prop_name, units);
                            else
                                return string.Format(@"{0} : {1}", PropData.Name, prop_name);
                        }
                        else
                            return "";
                }
                // Only the FS and PF labels get the suffix, for example "Factor of Safety - " plus
                // the analysis type's display name.
                label += " - " + SlideAnalysisTypesExtension.ToDisplayName(analysis_type);
                return label;
            }
        }
    }
}
