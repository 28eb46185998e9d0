using System.Collections.Generic;
using RFC;

namespace Slide3
{
    //this class should sort of mimic what is in RFC, when SA elects to not use RFC's stats object, but also work with RFC's stats objects
    public class SlideHistogramEvaluationContext : HistogramEvaluationContext
    {
        //we include the selector for this type, b/c we might not have the RFC ctor for this UI
        public Dictionary<StatsDistribution.StatsDistributionType, bool> BestFitDistributions;

        /// <summary>
        /// Starts on factor of safety with no analysis type.
        /// </summary>
        public SlideHistogramEvaluationContext(SlideProject proj) : base(proj)
        {
            DataType = new DataTypeSlideStatsDimension(proj, SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_FS, SlideAnalysisTypes.None);
        }

        public SlideHistogramEvaluationContext(SlideHistogramEvaluationContext other) : base(other)
        {
            // Copies the dictionary so the two contexts do not share the best-fit selections.
            if (other.BestFitDistributions != null)
                BestFitDistributions = new Dictionary<StatsDistribution.StatsDistributionType, bool>(other.BestFitDistributions);
        }

        //in cases when the stats type has been specified yet, and all values are 0, we cant calc stats b/c they indicate a zero range 
        // which rfc doesnt properly show OR stats type is not cov
        public override bool ShouldCalcBinOffset(double minVal, double maxVal)
        {
            // Bin offsets are skipped for input distributions and for min/max ranges the base
            // check rejects.
            return (DataType as DataTypeSlideStatsDimension).chart_type != SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_STATS_DIST &&
                DataTypeStatsDimension.IsMinMaxValInRangeForCalcBinOffset(minVal, maxVal);
        }

        public override bool HasStatsBeenCalculatedNotInput()
        {
            //we must use our version of this enum perhaps
            return !((DataType as DataTypeSlideStatsDimension).chart_type== SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_STATS_DIST);
        }

        public override string Label { get { return ""; } }
    }

}
