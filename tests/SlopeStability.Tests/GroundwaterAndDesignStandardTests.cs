using DesignStandards;
using RFC;
using Slide3;
using Xunit;

namespace SlopeStability.Tests
{
    public class GroundwaterAndDesignStandardTests
    {
        [Fact]
        public void GroundwaterOptionsWrittenAsFileLabelsSurviveXml()
        {
            // The cast picks the IStagedProject overload; a round trip needs no project.
            var settings = new GroundwaterSettings((IStagedProject)null);
            // Each option here is written as a file label, so each must map back to the same enum
            // member on read.
            settings.Method = GroundwaterSettings.GroundwaterMethod.GRIDS;
            settings.AdvancedGWMethod = GroundwaterSettings.AdvancedGWOption.RAPID_DRAWDOWN_METHOD;
            settings.RapidDrawdownMethod = GroundwaterSettings.RapidDrawdownMethodOption.LOWE_KARAFIATH;
            settings.UndrainedStrengthInterpolationMethod = GroundwaterSettings.UndrainedStrengthInterpolation.VANDENBERGE_WRIGHT;
            var doc = new XDocumentWithMetadata();
            var xml = settings.toXML(new XObjectElement("GroundwaterSettings", typeof(GroundwaterSettings)), doc);

            var read = new GroundwaterSettings((IStagedProject)null);
            read.fromXML(xml, doc);

            // Equals compares every option at once, so a label that reads back as a different
            // member fails here.
            Assert.True(settings.Equals(read));
        }

        [Fact]
        public void ChosenBuiltInDesignStandardSurvivesXml()
        {
            var settings = new DesignStandardSettings();
            // This relies on the order of the built-in list: the entry at index 2 is expected to
            // be EUROCODE_G2.
            settings.SelectedDesignStandard = settings.DesignStandards[2];
            var doc = new XDocumentWithMetadata();
            var xml = settings.toXML(new XObjectElement("DesignStandardSettings", typeof(DesignStandardSettings)), doc);

            var read = new DesignStandardSettings();
            read.fromXML(xml, doc);

            Assert.Equal(DesignStandardType.EUROCODE_G2, read.SelectedDesignStandard.DesignType);
        }
    }
}
