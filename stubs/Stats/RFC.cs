// Stand-in for the outside library namespace RFC: a plain replacement written from its callers in src/.

using System;

namespace RFC
{
    public partial class StatsDistribution
    {
    }

    public partial class StatsDictionary
    {
    }

    public abstract partial class StatsSamples
    {
    }

    public partial class SummaryStatistics
    {
    }

    public partial class Statistics
    {
    }

    public partial class SampleFilter
    {
    }

    public partial interface IGraphableEvaluationContext
    {
    }

    public partial interface IGraphableEvaluationContextDimension
    {
    }

    public partial interface IGraphableSampleIdentifier
    {
    }

    public partial class GraphableDataValue
    {
    }

    public enum SRFValue
    {
    }

    public abstract partial class DataTypeStatsDimension
    {
    }

    public abstract partial class CumulativeEvaluationContext
    {
    }

    public abstract partial class HistogramEvaluationContext
    {
    }

    public abstract partial class ScatterPlotEvaluationContext
    {
    }

    public partial class BoltResults
    {
    }

}
