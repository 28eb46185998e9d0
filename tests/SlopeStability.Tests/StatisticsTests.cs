using System.IO;
using System.Linq;
using Slide3;
using Xunit;

namespace SlopeStability.Tests
{
    public class StatisticsTests
    {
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

        private static ResultsStatisticsMetaData Read(string lastLine, out bool ok)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, OneVariableTwoSamples.Concat(new[] { lastLine }));
            var data = new ResultsStatisticsMetaData();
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
            Read("1, 1.4", out bool ok);

            Assert.False(ok);
        }
    }
}
