// Stand-in for the framework's statistics library (namespace RFC): sampled values of one random quantity.

using System;
using System.Collections.Generic;

namespace RFC
{
    /// <summary>
    /// The sampled values of one random quantity (a property or a result), with its names and the
    /// property and object it was sampled from.
    /// </summary>
    public abstract class StatsSamples
    {
        /// <summary>Display name; derived classes build it.</summary>
        protected string m_name = "";
        protected string m_name_raw;
        protected string m_prop_guid = "";
        protected List<double> m_data = new List<double>();

        protected StatsSamples(string name)
        {
            m_name_raw = name;
        }

        public string name
        {
            get { return m_name; }
        }

        /// <summary>The name as given to the constructor.</summary>
        public string name_raw
        {
            get { return m_name_raw; }
        }

        /// <summary>ID of the property (material ...) the samples belong to; empty for results.</summary>
        public string prop_guid
        {
            get { return m_prop_guid; }
        }

        /// <summary>Number of samples expected.</summary>
        public int data_count { get; set; }

        /// <summary>Object holding the sampled property, when matched to an input.</summary>
        public object backing_class { get; set; }

        public string prop_name { get; set; }

        public void add_data(double value)
        {
            m_data.Add(value);
        }

        public double get_data(int index)
        {
            return m_data[index];
        }

        public virtual bool is_valid_data(int index)
        {
            return true;
        }

        /// <summary>
        /// The text under a chart of these samples: the sampled statistics, a note when only
        /// highlighted data is shown and, for inputs, the input distribution.
        /// </summary>
        public virtual string get_chart_footer_text(Statistics stats, bool is_highlight_only, bool is_input, string displayFormat,
            Dictionary<StatsDistribution.StatsDistributionType, bool> SelectedDistributions = null)
        {
            string txt = get_sampled_string(stats, displayFormat);
            if (is_highlight_only)
            {
                txt += " (Highlighted Data Only)";
            }
            if (is_input)
            {
                txt += get_input_string(this, displayFormat);
            }
            return txt;
        }

        /// <summary>For example "Sampled: mean=1.5, SD=0.2, min=1.1, max=1.9, n=1000".</summary>
        protected string get_sampled_string(Statistics stats, string displayFormat)
        {
            return string.Format("Sampled: mean={0}, SD={1}, min={2}, max={3}, n={4}",
                Statistics.get_formatted_string(stats.mean, displayFormat),
                Statistics.get_formatted_string(stats.std_dev, displayFormat),
                Statistics.get_formatted_string(stats.min, displayFormat),
                Statistics.get_formatted_string(stats.max, displayFormat),
                stats.num_data);
        }

        /// <summary>
        /// The input distribution of the samples' property, looked up by prop_name (case-insensitive)
        /// in the stats map of backing_class; empty when there is none.
        /// </summary>
        protected static string get_input_string(StatsSamples samples, string displayFormat)
        {
            var holder = samples.backing_class as IRFCStatsProperty;
            if (holder == null || samples.prop_name == null)
            {
                return "";
            }
            foreach (var pair in holder.GetStatsMap())
            {
                if (string.Equals(pair.Key, samples.prop_name, StringComparison.OrdinalIgnoreCase))
                {
                    var d = pair.Value;
                    return string.Format("\nInput: {0} distribution, mean={1}, SD={2}, relative min={3}, relative max={4}",
                        EnumViewConverter.GetEnumDescription(d.dist),
                        Statistics.get_formatted_string(d.mean, displayFormat),
                        Statistics.get_formatted_string(d.stdv, displayFormat),
                        Statistics.get_formatted_string(d.relative_min, displayFormat),
                        Statistics.get_formatted_string(d.relative_max, displayFormat));
                }
            }
            return "";
        }
    }
}
