/*
 * Holds the settings for a probabilistic analysis: whether it runs, how many samples, the sampling
 * method, the analysis type, and a threshold with its on/off flag. Bound UI reads and writes the
 * six backing fields through properties that raise change notifications. Copying and XML loading
 * write the fields directly instead, so they raise none. toXML and fromXML use the same six keys,
 * and each read falls back to the current value. A static helper checks a project's in-use
 * materials for any non-constant statistics.
 */
using RFC;

namespace Slide3
{
    public class StatisticsSettings : PropertyChangedRaiser, IXMLConvertible
    {
        private bool _is_probabilistic;
        private int _num_samples;
        private StatsAnalysisType _stats_analysis_type;
        private SamplingMethod _sampling_method;

        /// <summary>
        /// Threshold that starts at 5.0 and is paired with _is_filter_minima; this class only
        /// stores, copies and serializes it.
        /// </summary>
        private double _filterFSAbove;
        private bool _is_filter_minima;

        /// <summary>
        /// These defaults matter beyond construction, because fromXML falls back to them for any
        /// key missing from the file.
        /// </summary>
        public StatisticsSettings()
        {
            this._is_probabilistic = false;
            _num_samples = 1000;
            _filterFSAbove = 5.0;
            _is_filter_minima = true;
            _sampling_method = SamplingMethod.LATIN_HYPERCUBE;
            _stats_analysis_type = StatsAnalysisType.GLOBAL_MIN;
        }


        public StatisticsSettings(StatisticsSettings other)
        {
            copyFrom(other);
        }


        /// <summary>
        /// Assigns the backing fields directly rather than through the properties, so no
        /// PropertyChanged events fire for the copied values.
        /// </summary>
        public virtual void copyFrom(StatisticsSettings other)
        {
            _is_probabilistic = other._is_probabilistic;
            _num_samples = other._num_samples;
            _is_filter_minima = other._is_filter_minima;
            _filterFSAbove = other._filterFSAbove;
            _sampling_method = other._sampling_method;
            _stats_analysis_type = other._stats_analysis_type;
        }


        #region Serialization

        /// <summary>
        /// A null element returns at once and leaves every value as it was. Each key is read with
        /// the current field as its fallback, so a file without "num_samples" loaded into a new
        /// instance keeps 1000.
        /// </summary>
        public void fromXML(XObjectElement xStatsSettings, XDocumentWithMetadata xDoc)
        {
            if (xStatsSettings is null)
                return;

            this._is_probabilistic = xStatsSettings.Item("is_probabilistic", this._is_probabilistic);
            this._num_samples = xStatsSettings.Item("num_samples", _num_samples);
            this._is_filter_minima = xStatsSettings.Item("is_filter_minima", _is_filter_minima);
            this._filterFSAbove = xStatsSettings.Item("FilterFSAbove", _filterFSAbove);
            this._sampling_method = xStatsSettings.Item<SamplingMethod>("sampling_method", _sampling_method);
            this._stats_analysis_type = xStatsSettings.Item<StatsAnalysisType>("stats_analysis_type", _stats_analysis_type);

        }


        /// <summary>
        /// Writes into the element the caller passes and returns that same element; its key strings
        /// must stay identical to those read in fromXML or values silently revert to defaults on
        /// load.
        /// </summary>
        public XObjectElement toXML(XObjectElement xStatsSettings, XDocumentWithMetadata xDoc)
        {
            xStatsSettings.Item("is_probabilistic", this._is_probabilistic);
            xStatsSettings.Item("num_samples", _num_samples);
            xStatsSettings.Item("is_filter_minima", _is_filter_minima);
            xStatsSettings.Item("FilterFSAbove", _filterFSAbove);
            xStatsSettings.Item<SamplingMethod>("sampling_method", _sampling_method);
            xStatsSettings.Item<StatsAnalysisType>("stats_analysis_type", _stats_analysis_type);

            return xStatsSettings;
        }

        #endregion

        

        /// <summary>
        /// Each setter raises PropertyChanged only when the value really changes, so assigning the
        /// current value again notifies nothing.
        /// </summary>
        public bool is_probabilistic 
        { 
            get { return _is_probabilistic; } 
            set
            {
                if (value != _is_probabilistic)
                {
                    _is_probabilistic = value;
                    RaisePropertyChanged(nameof(is_probabilistic));
                }
            }
        }

        public int num_samples
        {
            get { return _num_samples; }
            set
            {
                if (value != _num_samples)
                {
                    _num_samples = value;
                    RaisePropertyChanged(nameof(num_samples));
                }
            }
        }

        public StatsAnalysisType stats_analysis_type
        {
            get { return _stats_analysis_type; }
            set
            {
                if (value != _stats_analysis_type)
                {
                    _stats_analysis_type = value;
                    RaisePropertyChanged(nameof(stats_analysis_type));
                }
            }
        }
        public SamplingMethod sampling_method
        {
            get { return _sampling_method; }
            set
            {
                if (value != _sampling_method)
                {
                    _sampling_method = value;
                    RaisePropertyChanged(nameof(sampling_method));
                }
            }
        }


        public double FilterFSAbove
        {
            get { return _filterFSAbove; }
            set
            {
                // Exact double comparison: any difference, however small, counts as a change and
                // raises the notification.
                if (value != _filterFSAbove)
                {
                    _filterFSAbove = value;
                    RaisePropertyChanged(nameof(FilterFSAbove));
                }
            }
        }


        public bool is_filter_minima
        {
            get { return _is_filter_minima; }
            set
            {
                if (value != _is_filter_minima)
                {
                    _is_filter_minima = value;
                    RaisePropertyChanged(nameof(is_filter_minima));
                }
            }
        }


        /// <summary>
        /// Determines if the type of statistics being performed on the model is calculating the slope of the critical paths
        /// as opposed to globally minimizing them for each stats run
        /// </summary>
        public bool IsOverallSlope()
        {
            // Both checks require is_probabilistic, so a stored OVERALL_SLOPE or MULTIPLE_MINIMA
            // type returns false while the analysis is deterministic.
            return (is_probabilistic && this.stats_analysis_type == StatsAnalysisType.OVERALL_SLOPE);
        }


        public bool IsMultipleMinima()
        {
            return is_probabilistic && this.stats_analysis_type == StatsAnalysisType.MULTIPLE_MINIMA;
        }


        public enum SamplingMethod
        {
            [DescriptionWithFileLabel("Monte-Carlo", "MonteCarlo")]
            MONTE_CARLO,
            [DescriptionWithFileLabel("Latin-Hypercube", "LatinHypercube")]
            LATIN_HYPERCUBE,
            [DescriptionWithFileLabel("Response Surface", "ResponseSurface")]
            RESPONSE_SURFACE,
        };

        public enum StatsAnalysisType
        {
            [DescriptionWithFileLabel("Global Minimum", "GlobalMinimum")]
            GLOBAL_MIN,
            [DescriptionWithFileLabel("Overall Slope", "OverallSlope")]
            OVERALL_SLOPE,
            [DescriptionWithFileLabel("Multiple Minima", "MultipleMinima")]
            MULTIPLE_MINIMA,
        };


        /// <summary>
        /// Returns true as soon as any used MaterialData has a non-CONSTANT statistical
        /// distribution or is set to define by COV. Items of other types are skipped, and an empty
        /// list returns false.
        /// </summary>
        public static bool IsAnyInUseStatsDefined(SlideProject proj)
        {
            bool isDefined = false;
            var materials = proj.UsedProperties;
            foreach(var item in materials)
            {
                if(item is MaterialData mat)
                {
                    var stats_properties = RFCStatsPropertyGetter.GetAllStatsProperties(mat, proj);
                    foreach(var stat_props in stats_properties)
                    {
                        if(stat_props.dist != StatsDistribution.StatsDistributionType.CONSTANT)
                        {
                            isDefined = true;
                            // This break only leaves the inner loop; the check after the COV test
                            // carries the result out of the outer loop.
                            break;
                        }
                    }
                    // A material defined by COV counts even when every one of its distributions is
                    // CONSTANT, e.g. all-constant properties with DefineByCOV true still yield
                    // true.
                    if(mat.DefineByCOV)
                    {
                        isDefined = true;
                        break;
                    }
                }
                if (isDefined)
                    break;
            }

            return isDefined;
        }
    }
}
