using System.IO;
using System.Linq;
using Slide3;
using Xunit;

namespace SlopeStability.Tests
{
    public class StatisticsTests
    {
        /// <summary>
        /// Header "1, 2, 1" gives one random variable, two samples and one method. Each sample line
        /// holds the sample index, one FS per method, then one value per random variable.
        /// </summary>
        private static readonly string[] OneVariableTwoSamples =
        {
            "* #random variables, #samples, #analysis methods, sampling method",
            "1, 2, 1, monte carlo",
            "* Analysis name(s)",
            "Bishop",
            "",
            "* Random variable MatID and PropID",
            "mat-1, Cohesion",
            "* FS per method per sample",
            "0, 1.2, 10",
        };

        private static readonly string[] Deterministic = { "* FS per method for deterministic data", "0, 1.5" };

        private static void Write(string path, string lastLine, bool withDeterministic)
        {
            var lines = OneVariableTwoSamples.ToList();
            if (withDeterministic)
            {
                // Index 7 is the "* FS per method per sample" marker, so the deterministic block
                // lands just before it. The marker then directly follows the deterministic values.
                lines.InsertRange(7, Deterministic);
            }
            // The last line is the second sample, index 1; tests vary it to make the read pass or
            // fail.
            lines.Add(lastLine);
            File.WriteAllLines(path, lines);
        }

        private static ResultsStatisticsMetaData Read(string lastLine, out bool ok, bool withDeterministic = false)
        {
            string path = Path.GetTempFileName();
            Write(path, lastLine, withDeterministic);
            var data = new ResultsStatisticsMetaData();
            // The file is deleted before returning, so the asserts run on the parsed data only.
            ok = ResultsStatistics.ReadGlobalMinStatistics(data, path);
            File.Delete(path);
            return data;
        }

        [Fact]
        public void ReadsRandomVariablesAndFactorsOfSafetyPerSample()
        {
            var data = Read("1, 1.4, 12", out bool ok);

            Assert.True(ok);
            Assert.Equal(1.4, data.method_fs_data[0].get_data(1));
            Assert.Single(data.prop_data);
            Assert.Equal(12, data.prop_data[0].get_data(1));
        }

        [Fact]
        public void ShortSampleLineFailsTheRead()
        {
            // The line lacks the random-variable value, so the whole read is expected to fail.
            Read("1, 1.4", out bool ok);

            Assert.False(ok);
        }

        [Fact]
        public void MarkerRightAfterTheDeterministicValuesIsRead()
        {
            var data = Read("1, 1.4, 12", out bool ok, withDeterministic: true);

            Assert.True(ok);
            Assert.Equal(new[] { 1.5 }, data.method_fs_deterministic_mean_data);
            Assert.Equal(1.4, data.method_fs_data[0].get_data(1));
        }

        [Fact]
        public void ReadingTheSameFileAgainKeepsOneSetOfDeterministicValues()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "model"));
            // The sample line is short, so each read fails after the deterministic values.
            Write(Path.Combine(dir, "model", "gmin_prob.sl3p"), "1, 1.4", withDeterministic: true);
            // The statistics file sits in a folder named after the project file: model.slide3 →
            // model/gmin_prob.sl3p.
            var stats = new ResultsStatistics(new RFC.Project(Path.Combine(dir, "model.slide3"), false, null));

            stats.ReadStatisticsResults(out _);
            // A second read must replace the deterministic values, not append a second 1.5.
            stats.ReadStatisticsResults(out _);
            Directory.Delete(dir, true);

            Assert.Equal(new[] { 1.5 }, stats.stats_data.method_fs_deterministic_mean_data);
        }
    }
}
