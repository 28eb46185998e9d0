/*
 * Holds one point of a cohesion curve against deviatoric plastic strain, with defaults, copying,
 * XML round-trip and pressure conversion of the cohesion.
 */
using RFC;
using System.ComponentModel;

namespace Slide3
{
    public class CohesionPoint : IXMLConvertible
    {
        [DisplayName("dev. Plastic Strain")]
        public double PlasticStrain { get; set; }
        [DisplayName("cp : Cohesion (%u) : %pressure")]
        public double Cohesion { get; set; }

        /// <summary>
        /// Every new point starts with both values at 1 through restoreDefault.
        /// </summary>
        public CohesionPoint()
        {
            this.restoreDefault();
        }
        public CohesionPoint clone()
        {
            // Both fields are doubles, so the copy is fully independent of this point.
            return new CohesionPoint() { Cohesion = this.Cohesion, PlasticStrain = this.PlasticStrain };
        }
        public void restoreDefault()
        {
            this.PlasticStrain = 1D;
            this.Cohesion = 1D;
        }

        public void fromXML(XObjectElement xCohesion, XDocumentWithMetadata xDoc)
        {
            // An element missing from the XML keeps the current value, which for a freshly built
            // point is the default of 1.
            this.PlasticStrain = xCohesion.Item("PlasticStrain", this.PlasticStrain);
            this.Cohesion = xCohesion.Item("Cohesion", this.Cohesion);
        }

        public XObjectElement toXML(XObjectElement xCohesion, XDocumentWithMetadata xDoc)
        {
            xCohesion.Item("PlasticStrain", this.PlasticStrain);
            xCohesion.Item("Cohesion", this.Cohesion);
            return xCohesion;
        }
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // The strain is dimensionless; only the cohesion is converted, rounded to 3 places.
            this.Cohesion = Units.SpecialConversions(this.Cohesion, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);

        }
    }
}
