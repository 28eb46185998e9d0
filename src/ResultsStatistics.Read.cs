using System.Globalization;

namespace Slide3
{
    public partial class ResultsStatistics
    {
        /// <summary>
        /// Reads the lines after "* Random variable MatID and PropID", one random variable each,
        /// as "material ID, property name" (e.g. "3f2a..., Cohesion1"), up to a blank line, the
        /// next marker or the end of the file. Each becomes a property sample set in prop_data,
        /// matched to the model's distributions by processAndMatchInputData. Leaves currentLine on
        /// the last line read; returns false for a line without exactly two fields.
        /// </summary>
        protected static bool ReadRandomVariable(ResultsStatisticsMetaData rsm_data, ref string[] resultsLines,
            ref int currentLine)
        {
            while (currentLine + 1 < resultsLines.Length && !IsSectionEnd(resultsLines[currentLine + 1]))
            {
                currentLine++;
                string[] items = resultsLines[currentLine].Split(SEPERATOR);
                if (items.Length != 2)
                {
                    return false;
                }

                var samples = new SlideStatsSamples(false, items[1].Trim(), "", items[0].Trim());
                samples.data_count = rsm_data.num_samples;
                rsm_data.prop_data.Add(samples);
            }

            return true;
        }

        /// <summary>
        /// Reads num_samples lines after an "* FS per method per ... sample" marker. Each line holds
        /// the sample index, then one FS per analysis name read (in method_fs_data order), then one
        /// value per random variable (in prop_data order), e.g. "0, 1.23, 1.31, 12.5, 31.0". Leaves
        /// currentLine on the last line read; returns false when a line is missing, is short or
        /// holds a value that does not parse.
        /// </summary>
        protected static bool ReadFSValues(ResultsStatisticsMetaData rsm_data, ref string[] resultsLines,
            ref int currentLine)
        {
            int num_methods = rsm_data.method_fs_data.Count;
            int num_columns = 1 + num_methods + rsm_data.prop_data.Count;

            for (int sample = 0; sample < rsm_data.num_samples; sample++)
            {
                if (currentLine + 1 >= resultsLines.Length)
                {
                    return false;
                }

                currentLine++;
                string[] items = resultsLines[currentLine].Split(SEPERATOR);
                if (items.Length < num_columns)
                {
                    return false;
                }

                for (int column = 1; column < num_columns; column++)
                {
                    if (!double.TryParse(items[column], NumberStyles.Float, CultureInfo.InvariantCulture, out double val))
                    {
                        return false;
                    }

                    if (column <= num_methods)
                    {
                        rsm_data.method_fs_data[column - 1].add_data(val);
                    }
                    else
                    {
                        rsm_data.prop_data[column - 1 - num_methods].add_data(val);
                    }
                }
            }

            return true;
        }

        private static bool IsSectionEnd(string line)
        {
            return string.IsNullOrWhiteSpace(line) || line.StartsWith("*");
        }
    }
}
