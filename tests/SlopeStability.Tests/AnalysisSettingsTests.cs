using System;
using RFC;
using Slide3;
using Xunit;

namespace SlopeStability.Tests
{
    public class AnalysisSettingsTests
    {
        [Fact]
        public void SettingsSurviveXml()
        {
            var settings = new AnalysisSettings(new Units());
            // The round trip must carry this value into a freshly constructed instance.
            settings.init_trial_FS = 1.7;
            var doc = new XDocumentWithMetadata();
            var xml = settings.toXML(new XObjectElement("AnalysisSettings", typeof(AnalysisSettings)), doc);

            var read = new AnalysisSettings(new Units());
            read.fromXML(xml, doc);

            Assert.Equal(1.7, read.init_trial_FS);
        }

        [Fact]
        public void HalfSineIntersliceFunctionSurvivesXml()
        {
            var function = new IntersliceForceFunction();
            var doc = new XDocumentWithMetadata();
            var xml = function.toXML(new XObjectElement("IntersliceForceFunction", typeof(IntersliceForceFunction)), doc);

            var read = new IntersliceForceFunction();
            read.fromXML(xml, doc);

            Assert.Equal(function.halfSinPoints.Count, read.halfSinPoints.Count);
            // Index 74 is mid-way through the 150 points; the test expects the half sine's peak of
            // 1.0 there, to three decimals.
            Assert.Equal(1.0, read.halfSinPoints[74].Func_x, 3);
        }

        [Fact]
        public void HalfSineReachesItsRightBoundWithAllPoints()
        {
            var points = new IntersliceForceFunction().halfSinPoints;

            Assert.Equal(150, points.Count);
            // The last of the 150 points must sit exactly on π, so the series includes its right
            // bound.
            Assert.Equal(Math.PI, points[149].XCoord, 12);
        }

        [Fact]
        public void UnitChangeLeavesIntersliceFunctionValues()
        {
            var point = new IntersliceForceFunctionPoint { XCoord = 0.5, Func_x = 0.8 };
            // XCoord and Func_x are unitless, so going from SI to LBS must leave both as they
            // were.
            point.ConvertToUnit(new Units(Units.UnitSystem.SI), new Units(Units.UnitSystem.LBS));

            Assert.Equal(0.5, point.XCoord);
            Assert.Equal(0.8, point.Func_x);
        }
    }
}
