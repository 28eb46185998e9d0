// Stand-in for the framework's charting library (namespace RFC): graphable contexts, statistics dimensions and sample filters. Nothing is drawn.

using System;
using System.Collections.Generic;

namespace RFC
{
    /// <summary>What a chart is evaluated over.</summary>
    public interface IGraphableEvaluationContext
    {
    }

    /// <summary>One axis or selector of an evaluation context.</summary>
    public interface IGraphableEvaluationContextDimension
    {
    }

    /// <summary>Names one sample of a chart.</summary>
    public interface IGraphableSampleIdentifier
    {
    }

    /// <summary>A value shown for a chart sample.</summary>
    public class GraphableDataValue
    {
    }

    /// <summary>
    /// A strength reduction factor; SRFNONE stands for an analysis without strength reduction.
    /// </summary>
    public class SRFValue
    {
        public static readonly SRFValue SRFNONE = new SRFValue(1.0);

        public SRFValue(double srf)
        {
            SRF = srf;
        }

        public double SRF { get; }
    }

    /// <summary>
    /// A statistics chart dimension: an input distribution of a property (StatsData, PropData) and
    /// the samples plotted for it.
    /// </summary>
    public abstract class DataTypeStatsDimension : IGraphableEvaluationContextDimension
    {
        protected DataTypeStatsDimension(Project proj, StatsDistribution stats_data, PropertyData prop)
        {
            Proj = proj;
            StatsData = stats_data;
            PropData = prop;
        }

        protected DataTypeStatsDimension(DataTypeStatsDimension other)
        {
            Proj = other.Proj;
            StatsData = other.StatsData;
            PropData = other.PropData;
            samples = other.samples;
        }

        public Project Proj { get; protected set; }
        public StatsDistribution StatsData { get; set; }
        public PropertyData PropData { get; set; }

        public abstract string Label { get; }

        /// <summary>The samples of this dimension; derived classes may plot others (see get_samples).</summary>
        public StatsSamples samples;

        /// <summary>The samples plotted: by default the samples field.</summary>
        public virtual StatsSamples get_samples()
        {
            return samples;
        }

        /// <summary>
        /// True when min and max are finite and max exceeds min by more than round-off, so bins can
        /// be laid over the range.
        /// </summary>
        public static bool IsMinMaxValInRangeForCalcBinOffset(double minVal, double maxVal)
        {
            if (double.IsNaN(minVal) || double.IsNaN(maxVal) || double.IsInfinity(minVal) || double.IsInfinity(maxVal))
            {
                return false;
            }
            double scale = Math.Max(1.0, Math.Max(Math.Abs(minVal), Math.Abs(maxVal)));
            return maxVal - minVal > 1e-12 * scale;
        }
    }

    /// <summary>A filter on the values of one statistics dimension.</summary>
    public class SampleFilter
    {
        /// <summary>The two spellings of each kind are the same value.</summary>
        public enum FilterType
        {
            MAX_LT,
            MAX_LEQ,
            MIN_GT,
            MIN_GEQ,
            MIN_LT_MAX,
            LESS_THAN = MAX_LT,
            LESS_THAN_EQUAL = MAX_LEQ,
            GREATER_THAN = MIN_GT,
            GREATER_THAN_EQUAL = MIN_GEQ,
            INSIDE_RANGE = MIN_LT_MAX,
        }

        public DataTypeStatsDimension stats_dim;
        public FilterType filter_type = FilterType.MAX_LT;
        public double min;
        public double max = double.MaxValue;

        /// <summary>Whether the value passes; the range test includes both bounds.</summary>
        public bool is_valid(double value)
        {
            switch (filter_type)
            {
                case FilterType.MAX_LT:
                    return value < max;
                case FilterType.MAX_LEQ:
                    return value <= max;
                case FilterType.MIN_GT:
                    return value > min;
                case FilterType.MIN_GEQ:
                    return value >= min;
                case FilterType.MIN_LT_MAX:
                    return value >= min && value <= max;
                default:
                    return true;
            }
        }
    }

    /// <summary>The filters of a chart and how they combine.</summary>
    public class SampleFilterSet
    {
        public List<SampleFilter> filters = new List<SampleFilter>();

        /// <summary>True: a sample must pass every filter; false: passing one is enough.</summary>
        public bool data_must_pass_all_filters = true;

        public bool GetDataMustPassAllFilters()
        {
            return data_must_pass_all_filters;
        }
    }

    /// <summary>Common part of the statistics chart contexts: the project and the plotted dimension.</summary>
    public abstract class StatsEvaluationContext
    {
        protected StatsEvaluationContext(Project proj)
        {
            Proj = proj;
        }

        protected StatsEvaluationContext(StatsEvaluationContext other)
        {
            Proj = other.Proj;
            DataType = other.DataType;
        }

        public Project Proj { get; protected set; }
        public DataTypeStatsDimension DataType { get; set; }
        public abstract string Label { get; }
    }

    /// <summary>Context of a cumulative distribution chart.</summary>
    public abstract class CumulativeEvaluationContext : StatsEvaluationContext
    {
        protected CumulativeEvaluationContext(Project proj) : base(proj)
        {
        }

        protected CumulativeEvaluationContext(CumulativeEvaluationContext other) : base(other)
        {
        }

        public virtual bool ShouldCalcBinOffset(double minVal, double maxVal)
        {
            return DataTypeStatsDimension.IsMinMaxValInRangeForCalcBinOffset(minVal, maxVal);
        }
    }

    /// <summary>Context of a histogram chart.</summary>
    public abstract class HistogramEvaluationContext : StatsEvaluationContext
    {
        protected HistogramEvaluationContext(Project proj) : base(proj)
        {
        }

        protected HistogramEvaluationContext(HistogramEvaluationContext other) : base(other)
        {
        }

        public virtual bool ShouldCalcBinOffset(double minVal, double maxVal)
        {
            return DataTypeStatsDimension.IsMinMaxValInRangeForCalcBinOffset(minVal, maxVal);
        }

        /// <summary>True when the plotted data is computed, false when it is an input distribution.</summary>
        public virtual bool HasStatsBeenCalculatedNotInput()
        {
            return DataType == null || DataType.StatsData == null;
        }
    }

    /// <summary>Context of a scatter plot of DataType against DataType2, with sample filters.</summary>
    public abstract class ScatterPlotEvaluationContext : StatsEvaluationContext
    {
        protected ScatterPlotEvaluationContext(Project proj) : base(proj)
        {
            sample_filters = new SampleFilterSet();
        }

        protected ScatterPlotEvaluationContext(ScatterPlotEvaluationContext other) : base(other)
        {
            DataType2 = other.DataType2;
            sample_filters = other.sample_filters;
            bHighlightData = other.bHighlightData;
        }

        public DataTypeStatsDimension DataType2 { get; set; }
        public SampleFilterSet sample_filters;

        /// <summary>Whether samples passing the filters are highlighted.</summary>
        public bool bHighlightData;

        /// <summary>The plotted dimensions that are set: DataType, then DataType2.</summary>
        public IEnumerable<DataTypeStatsDimension> all_dimensions
        {
            get
            {
                var dims = new List<DataTypeStatsDimension>();
                if (DataType != null)
                {
                    dims.Add(DataType);
                }
                if (DataType2 != null)
                {
                    dims.Add(DataType2);
                }
                return dims;
            }
        }

        /// <summary>
        /// Whether the sample is highlighted: false without filters or highlighting; otherwise
        /// every filter on a plotted dimension must pass (or one, when not all must pass).
        /// </summary>
        public virtual bool DoesSampleAtIndexPassAllFilters(int sampleIndex)
        {
            if (sample_filters == null || sample_filters.filters.Count == 0 || !bHighlightData)
            {
                return false;
            }
            bool all = sample_filters.GetDataMustPassAllFilters();
            foreach (SampleFilter filter in sample_filters.filters)
            {
                foreach (DataTypeStatsDimension dim in all_dimensions)
                {
                    if (dim == filter.stats_dim)
                    {
                        bool pass = filter.is_valid(dim.get_samples().get_data(sampleIndex));
                        if (all && !pass)
                        {
                            return false;
                        }
                        if (!all && pass)
                        {
                            return true;
                        }
                    }
                }
            }
            return all;
        }
    }
}
