using RFC;

namespace Slide3
{
    public class SlideCumulativeEvaluationContext : CumulativeEvaluationContext
    {

        /// <summary>
        /// Starts on factor of safety with no analysis type.
        /// </summary>
        public SlideCumulativeEvaluationContext(SlideProject proj) : base(proj)
        {
            DataType = new DataTypeSlideStatsDimension(proj, SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_FS, SlideAnalysisTypes.None);
        }

        /// <summary>
        /// Copies only what the base copies.
        /// </summary>
        public SlideCumulativeEvaluationContext(SlideCumulativeEvaluationContext other) : base(other)
        {
        }


        //in cases when the stats type has been specified yet, and all values are 0, we cant calc stats b/c they indicate a zero range 
        // which rfc doesnt properly show OR stats type is not cov
        public override bool ShouldCalcBinOffset(double minVal, double maxVal)
        {
            return (DataType as DataTypeSlideStatsDimension).chart_type!= SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_STATS_DIST  &&
                DataTypeStatsDimension.IsMinMaxValInRangeForCalcBinOffset(minVal, maxVal);
        }

        public override string Label { get { return ""; } }
    }

}
