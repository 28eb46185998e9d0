/*
 * Sets up Slide scatter plots with factor of safety on both axes, and decides per sample whether
 * the filters highlight it. Probability-of-failure values below zero never count as passing.
 */
using System.Collections.Generic;
using RFC;

namespace Slide3
{
    public class SlideScatterPlotEvaluationContext : ScatterPlotEvaluationContext
    {
        public SlideScatterPlotEvaluationContext(SlideProject proj) : base(proj)
        {
            // Both axes start as factor of safety with no analysis type; the chart type can be
            // changed later.
            DataType = new DataTypeSlideStatsDimension(proj, SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_FS, SlideAnalysisTypes.None);
            DataType2 = new DataTypeSlideStatsDimension(proj, SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_FS, SlideAnalysisTypes.None);
        }

        public SlideScatterPlotEvaluationContext(SlideScatterPlotEvaluationContext other) : base(other)
        {
        }

        public override string Label { get { return ""; } }

        //overriden to avoid calc'ng pf for ln_fs < 0 when determining if a instance is highlighted/not in ScatterData
        public override bool DoesSampleAtIndexPassAllFilters(int sampleIndex)
        {
            // No filter collection, an empty filter list or highlighting turned off all mean the
            // sample is not highlighted.
            if (sample_filters == null) return false;

            bool dataMustPassAllFilters = sample_filters.GetDataMustPassAllFilters();
            List<SampleFilter> myFilters = sample_filters.filters;
            if (myFilters.Count == 0 || bHighlightData==false)
                return false;

            foreach (SampleFilter filter in myFilters)
            {
                // A filter whose dimension is not among all_dimensions is skipped, so it neither
                // passes nor fails the sample.
                foreach (DataTypeStatsDimension dim in all_dimensions)
                    if (dim == filter.stats_dim)
                    {
                        double value = dim.get_samples().get_data(sampleIndex);
                        if (dataMustPassAllFilters)
                        {
                            if (filter.is_valid(value))
                            {
                                // In all-must-pass mode, a probability-of-failure value inside the
                                // filter range still fails when it is negative; for example, -0.2
                                // returns false.
                                if ((filter.stats_dim as DataTypeSlideStatsDimension).chart_type == SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_PF && value < 0) return false;
                                continue;
                            }
                            else
                                return false;
                        }
                        else
                        {
                            if (filter.is_valid(value))
                            {
                                // In any-pass mode, the first filter whose range holds the value
                                // passes the sample, unless that filter is probability of failure
                                // and the value is negative, in which case the search goes on.
                                if ((filter.stats_dim as DataTypeSlideStatsDimension).chart_type != SlideCharting.STATS_CHARTING_TYPE.STATS_PLOT_PF || value >= 0)
                                    return true;
                            }
                            else
                                continue;
                        }
                    }
            }
            // Reaching this point means no filter decided the result: in all-must-pass mode every
            // matched filter passed, so the result is true, and in any-pass mode none passed, so
            // it is false.
            return dataMustPassAllFilters;
        }
    }

}
