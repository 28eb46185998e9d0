using System.ComponentModel;
using RFC;

namespace Slide3
{
    /// <summary>
    /// What the SHANSEP stress history table gives: the overconsolidation ratio or the
    /// preconsolidation pressure.
    /// </summary>
    public enum eStressHistoryType
    {
        [DescriptionWithFileLabel("OCR", "OCR")]
        UNIFORM_OCR_RATIO = 0,
        [DescriptionWithFileLabel("Pc", "Pc")]
        PRECONSOLIDATION_PRESSURE = 1,
    }

    /// <summary>
    /// How the stress history table is located: not at all, by depth or by elevation.
    /// </summary>
    public enum eStressHistoryTypeMethod
    {
        [DescriptionWithFileLabel("None", "None")]
        NONE = 0,
        [DescriptionWithFileLabel("Depth", "Depth")]
        DEPTH = 1,
        [DescriptionWithFileLabel("Elevation", "Elevation")]
        EFFECTIVE_STRESS_AS_FUNCTION_OF_ELEV = 2,
    }

    /// <summary>
    /// One row of the SHANSEP stress history table. Depth or Elevation locates the row, and
    /// OverconsolidationRatio or Pc gives the stress history, as the strength's method and type
    /// select.
    /// </summary>
    public class SHANSEPPoints : PropertyChangedRaiser, IXMLConvertible
    {
        [DisplayName("shp : Depth (%u) : %length")]
        public double Depth { get; set; }

        [DisplayName("shp : Elevation (%u) : %length")]
        public double Elevation { get; set; }

        [DisplayName("shp : OCR")]
        public double OverconsolidationRatio { get; set; }

        [DisplayName("shp : Pc (%u) : %pressure")]
        public double Pc { get; set; }

        public SHANSEPPoints()
        {
            restoreDefault();
        }

        public SHANSEPPoints clone()
        {
            return new SHANSEPPoints
            {
                Depth = Depth,
                Elevation = Elevation,
                OverconsolidationRatio = OverconsolidationRatio,
                Pc = Pc
            };
        }

        /// <summary>
        /// Every value starts at 0, so the seeded rows of a new table are blank.
        /// </summary>
        public void restoreDefault()
        {
            Depth = 0.0;
            Elevation = 0.0;
            OverconsolidationRatio = 0.0;
            Pc = 0.0;
        }

        public void fromXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            Depth = xPoint.Item("Depth", Depth);
            Elevation = xPoint.Item("Elevation", Elevation);
            OverconsolidationRatio = xPoint.Item("OverconsolidationRatio", OverconsolidationRatio);
            Pc = xPoint.Item("Pc", Pc);
        }

        public XObjectElement toXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            xPoint.Item("Depth", Depth);
            xPoint.Item("Elevation", Elevation);
            xPoint.Item("OverconsolidationRatio", OverconsolidationRatio);
            xPoint.Item("Pc", Pc);
            return xPoint;
        }

        /// <summary>
        /// Depth and elevation are lengths and Pc is a pressure; the ratio has no unit.
        /// </summary>
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            Depth = Units.SpecialConversions(Depth, oldUnit, newUnit, Unit.UnitType.LENGTH);
            Elevation = Units.SpecialConversions(Elevation, oldUnit, newUnit, Unit.UnitType.LENGTH);
            Pc = Units.SpecialConversions(Pc, oldUnit, newUnit, Unit.UnitType.PRESSURE);
        }
    }
}
