// Stand-in for the framework's statistics library (namespace RFC): data sets, summary statistics and distribution fitting.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RFC
{
    /// <summary>
    /// A growing set of values with its count, minimum, maximum, mean and sample standard deviation.
    /// An empty set reports 0 for each statistic.
    /// </summary>
    public class NumericalDataSet
    {
        private readonly List<double> _values = new List<double>();

        /// <summary>
        /// Setting appends one value. Reading gives 0, so <c>data_point += v</c> also appends v.
        /// </summary>
        public double data_point
        {
            get { return 0.0; }
            set { _values.Add(value); }
        }

        public int num_data
        {
            get { return _values.Count; }
        }

        public double min
        {
            get { return _values.Count > 0 ? _values.Min() : 0.0; }
        }

        public double max
        {
            get { return _values.Count > 0 ? _values.Max() : 0.0; }
        }

        public double mean
        {
            get { return _values.Count > 0 ? _values.Average() : 0.0; }
        }

        /// <summary>Sample standard deviation (n - 1 in the denominator); 0 for fewer than two values.</summary>
        public double std_dev
        {
            get
            {
                int n = _values.Count;
                if (n < 2)
                {
                    return 0.0;
                }
                double m = _values.Average();
                double sum = 0.0;
                foreach (double v in _values)
                {
                    sum += (v - m) * (v - m);
                }
                return Math.Sqrt(sum / (n - 1));
            }
        }

        internal List<double> values
        {
            get { return _values; }
        }

        /// <summary>Replaces the destination with a copy of the values.</summary>
        public void copy_data_to(ref List<double> destination)
        {
            destination = new List<double>(_values);
        }

        public SummaryStatistics GetSummaryStats()
        {
            var stats = SummaryStatistics.getEmptyStats();
            stats.min = min;
            stats.max = max;
            stats.mean = mean;
            stats.stdv = std_dev;
            stats.num_data = num_data;
            copy_data_to(ref stats.data);
            return stats;
        }

        /// <summary>Appends the values to the set and returns the set.</summary>
        public static NumericalDataSet operator +(NumericalDataSet set, IEnumerable<double> values)
        {
            set._values.AddRange(values);
            return set;
        }
    }

    /// <summary>
    /// Summary of a set of values: minimum, maximum, mean, standard deviation, count and the values.
    /// </summary>
    public class SummaryStatistics
    {
        public double min;
        public double max;
        public double mean;
        public double stdv;
        public int num_data;
        public List<double> data = new List<double>();

        public static SummaryStatistics getEmptyStats()
        {
            return new SummaryStatistics();
        }

        /// <summary>Back to the empty state.</summary>
        public void Reset()
        {
            min = max = mean = stdv = 0.0;
            num_data = 0;
            data = new List<double>();
        }
    }

    /// <summary>
    /// Statistics of a data set plus fitting of an input distribution type to the data.
    /// </summary>
    public class Statistics
    {
        public NumericalDataSet data = new NumericalDataSet();

        /// <summary>
        /// The flags and the size hint are accepted as the callers pass them; values are always kept
        /// and the statistics always computed from them.
        /// </summary>
        public Statistics(bool keep_data, bool compute_stats, int size_hint)
        {
        }

        public int num_data
        {
            get { return data.num_data; }
        }

        public double mean
        {
            get { return data.mean; }
        }

        public double std_dev
        {
            get { return data.std_dev; }
        }

        public double min
        {
            get { return data.min; }
        }

        public double max
        {
            get { return data.max; }
        }

        /// <summary>Adds one value; the statistics are computed when read, so update is not needed.</summary>
        public void add_data_point(double value, bool update)
        {
            data.data_point = value;
        }

        /// <summary>
        /// Formats a value with a numeric format string (for example "F3" or "G6"); an empty format
        /// gives six significant digits.
        /// </summary>
        public static string get_formatted_string(double value, string displayFormat)
        {
            return value.ToString(string.IsNullOrEmpty(displayFormat) ? "G6" : displayFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Fits the candidate types (NORMAL, LOGNORMAL when all values are positive, UNIFORM,
        /// TRIANGLE; only those marked true when selectedDistributions is given) and keeps the one
        /// with the smallest Kolmogorov-Smirnov distance. dist receives the type, the sample mean and
        /// standard deviation, and the data bounds as relative min/max. No data, or data with no
        /// spread, gives CONSTANT.
        /// </summary>
        public void fit_distribution_to_data(ref StatsDistribution dist, Dictionary<StatsDistribution.StatsDistributionType, bool> selectedDistributions = null)
        {
            if (dist == null)
            {
                dist = new StatsDistribution();
            }
            List<double> x = data.values.OrderBy(v => v).ToList();
            int n = x.Count;
            double m = mean;
            double sd = std_dev;
            double lo = n > 0 ? x[0] : 0.0;
            double hi = n > 0 ? x[n - 1] : 0.0;

            dist.mean = m;
            dist.stdv = sd;
            dist.relative_min = m - lo;
            dist.relative_max = hi - m;
            dist.dist = StatsDistribution.StatsDistributionType.CONSTANT;
            if (n == 0 || sd <= 0.0 || hi <= lo)
            {
                return;
            }

            var candidates = new List<KeyValuePair<StatsDistribution.StatsDistributionType, Func<double, double>>>();
            candidates.Add(Candidate(StatsDistribution.StatsDistributionType.NORMAL, v => NormalCdf((v - m) / sd)));
            if (lo > 0.0)
            {
                var logs = x.Select(v => Math.Log(v)).ToList();
                double lm = logs.Average();
                double lsd = Math.Sqrt(logs.Sum(l => (l - lm) * (l - lm)) / (n - 1));
                if (lsd > 0.0)
                {
                    candidates.Add(Candidate(StatsDistribution.StatsDistributionType.LOGNORMAL, v => v <= 0.0 ? 0.0 : NormalCdf((Math.Log(v) - lm) / lsd)));
                }
            }
            candidates.Add(Candidate(StatsDistribution.StatsDistributionType.UNIFORM, v => Clamp01((v - lo) / (hi - lo))));
            double mode = Math.Min(hi, Math.Max(lo, 3.0 * m - lo - hi));
            candidates.Add(Candidate(StatsDistribution.StatsDistributionType.TRIANGLE, v => TriangleCdf(v, lo, mode, hi)));

            if (selectedDistributions != null)
            {
                var chosen = candidates.Where(c => selectedDistributions.TryGetValue(c.Key, out bool use) && use).ToList();
                if (chosen.Count > 0)
                {
                    candidates = chosen;
                }
            }

            double best = double.MaxValue;
            foreach (var c in candidates)
            {
                double d = KolmogorovSmirnov(x, c.Value);
                if (d < best)
                {
                    best = d;
                    dist.dist = c.Key;
                }
            }
        }

        private static KeyValuePair<StatsDistribution.StatsDistributionType, Func<double, double>> Candidate(StatsDistribution.StatsDistributionType type, Func<double, double> cdf)
        {
            return new KeyValuePair<StatsDistribution.StatsDistributionType, Func<double, double>>(type, cdf);
        }

        /// <summary>Largest distance between the empirical and the fitted CDF over sorted data.</summary>
        private static double KolmogorovSmirnov(List<double> sorted, Func<double, double> cdf)
        {
            int n = sorted.Count;
            double d = 0.0;
            for (int i = 0; i < n; i++)
            {
                double f = cdf(sorted[i]);
                d = Math.Max(d, Math.Max(f - (double)i / n, (double)(i + 1) / n - f));
            }
            return d;
        }

        private static double Clamp01(double v)
        {
            return v < 0.0 ? 0.0 : (v > 1.0 ? 1.0 : v);
        }

        private static double TriangleCdf(double v, double a, double c, double b)
        {
            if (v <= a)
            {
                return 0.0;
            }
            if (v >= b)
            {
                return 1.0;
            }
            if (v <= c)
            {
                return (v - a) * (v - a) / ((b - a) * (c - a));
            }
            return 1.0 - (b - v) * (b - v) / ((b - a) * (b - c));
        }

        /// <summary>Standard normal CDF (Abramowitz and Stegun 7.1.26 for erf, error below 1.5e-7).</summary>
        internal static double NormalCdf(double z)
        {
            double x = Math.Abs(z) / Math.Sqrt(2.0);
            double t = 1.0 / (1.0 + 0.3275911 * x);
            double erf = 1.0 - (((((1.061405429 * t - 1.453152027) * t) + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
            return z >= 0.0 ? 0.5 * (1.0 + erf) : 0.5 * (1.0 - erf);
        }
    }
}
