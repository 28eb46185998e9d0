// Stand-in for the framework's statistics library (namespace RFC): input distributions of statistical properties.

using System;
using System.Collections.Generic;

namespace RFC
{
    /// <summary>
    /// The input distribution of one statistical property: its type, mean, standard deviation and
    /// the bounds as distances from the mean (min = mean - relative_min, max = mean + relative_max).
    /// </summary>
    public class StatsDistribution
    {
        public enum StatsDistributionType
        {
            [DescriptionWithFileLabel("Normal", "normal")]
            NORMAL,
            [DescriptionWithFileLabel("Uniform", "uniform")]
            UNIFORM,
            [DescriptionWithFileLabel("Triangular", "triangular")]
            TRIANGLE,
            [DescriptionWithFileLabel("Lognormal", "lognormal")]
            LOGNORMAL,
            [DescriptionWithFileLabel("Alternate Uniform", "alt_uniform")]
            ALT_UNIFORM,
            [DescriptionWithFileLabel("POFS", "pofs")]
            POFS,
            [DescriptionWithFileLabel("Constant", "constant")]
            CONSTANT,
            [DescriptionWithFileLabel("None", "none")]
            NONE,
            [DescriptionWithFileLabel("None", "none")]
            SDT_none = NONE,
        }

        /// <summary>Name of the property on backing_class this distribution describes.</summary>
        public string prop_name;

        /// <summary>The object that holds the property (a material, a strength ...), or null.</summary>
        public object backing_class;

        public StatsDistributionType dist = StatsDistributionType.CONSTANT;
        public Unit.UnitType unitType;
        public bool isInUse;
        public double mean;
        public double stdv;
        public double relative_min;
        public double relative_max;

        public StatsDistribution()
        {
        }

        public StatsDistribution(StatsDistribution other)
        {
            prop_name = other.prop_name;
            backing_class = other.backing_class;
            dist = other.dist;
            unitType = other.unitType;
            isInUse = other.isInUse;
            mean = other.mean;
            stdv = other.stdv;
            relative_min = other.relative_min;
            relative_max = other.relative_max;
        }

        /// <summary>Absolute lower bound.</summary>
        public double min
        {
            get { return mean - relative_min; }
        }

        /// <summary>Absolute upper bound.</summary>
        public double max
        {
            get { return mean + relative_max; }
        }
    }

    /// <summary>
    /// Map from property name to its input distribution, as each statistical object keeps it.
    /// </summary>
    public class StatsDictionary : Dictionary<string, StatsDistribution>
    {
        public StatsDictionary()
        {
        }

        /// <summary>Deep copy: the distributions are copied, not shared.</summary>
        public StatsDictionary(StatsDictionary other)
        {
            foreach (var pair in other)
            {
                Add(pair.Key, new StatsDistribution(pair.Value));
            }
        }

        /// <summary>
        /// Writes the count and one child element per entry, named tag + "_stats_" + index, into
        /// xStats and returns it.
        /// </summary>
        public XObjectElement toXML(XObjectElement xStats, XDocumentWithMetadata xDoc, string tag)
        {
            xStats.Item(tag + "_count", Count);
            int index = 0;
            foreach (var pair in this)
            {
                var d = pair.Value;
                var x = new XObjectElement(tag + "_stats_" + index, typeof(StatsDistribution));
                x.Item("key", pair.Key);
                x.Item("prop_name", d.prop_name ?? pair.Key);
                x.Item("dist", (int)d.dist);
                x.Item("unitType", (int)d.unitType);
                x.Item("isInUse", d.isInUse);
                x.Item("mean", d.mean);
                x.Item("stdv", d.stdv);
                x.Item("relative_min", d.relative_min);
                x.Item("relative_max", d.relative_max);
                xStats.Add(x);
                index++;
            }
            return xStats;
        }

        /// <summary>
        /// Reads what toXML wrote with the same tag; read entries replace those with the same key.
        /// </summary>
        public void fromXML(XObjectElement xStats, XDocumentWithMetadata xDoc, string tag)
        {
            int count = xStats.Item(tag + "_count", 0);
            for (int i = 0; i < count; i++)
            {
                XObjectElement x = xStats.ObjectElement(tag + "_stats_" + i);
                if (x == null)
                {
                    continue;
                }
                string key = x.Item("key", "");
                var d = new StatsDistribution();
                d.prop_name = x.Item("prop_name", key);
                d.dist = (StatsDistribution.StatsDistributionType)x.Item("dist", (int)d.dist);
                d.unitType = (Unit.UnitType)x.Item("unitType", (int)d.unitType);
                d.isInUse = x.Item("isInUse", d.isInUse);
                d.mean = x.Item("mean", d.mean);
                d.stdv = x.Item("stdv", d.stdv);
                d.relative_min = x.Item("relative_min", d.relative_min);
                d.relative_max = x.Item("relative_max", d.relative_max);
                this[key] = d;
            }
        }
    }
}
