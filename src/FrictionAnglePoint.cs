/*
 * Holds one point of a friction angle curve against deviatoric plastic strain, with defaults,
 * copying and XML round-trip; unit conversion leaves both values as they are.
 */
using RFC;
using System.ComponentModel;

namespace Slide3
{
    public class FrictionAnglePoint : IXMLConvertible
    {
        [DisplayName("dev. Plastic Strain")]
        public double PlasticStrain { get; set; }
        [DisplayName("Friction Angle (°)")]
        public double FrictionAngle { get; set; }

        /// <summary>
        /// Construction always applies the defaults of 1 for both strain and angle.
        /// </summary>
        public FrictionAnglePoint() { restoreDefault(); }
        public FrictionAnglePoint clone()
        {
            // Both fields are doubles, so the copy shares nothing with the source point.
            return new FrictionAnglePoint() { FrictionAngle = this.FrictionAngle, PlasticStrain = this.PlasticStrain };
        }
        public void restoreDefault()
        {
            this.PlasticStrain = 1D;
            this.FrictionAngle = 1D;
        }

        public void fromXML(XObjectElement xFrictionAngle, XDocumentWithMetadata xDoc)
        {
            // Absent elements keep the current values, which for a newly built point are the
            // defaults.
            this.PlasticStrain = xFrictionAngle.Item("PlasticStrain", this.PlasticStrain);
            this.FrictionAngle = xFrictionAngle.Item("FrictionAngle", this.FrictionAngle);
        }

        public XObjectElement toXML(XObjectElement xFrictionAngle, XDocumentWithMetadata xDoc)
        {
            xFrictionAngle.Item("PlasticStrain", this.PlasticStrain);
            xFrictionAngle.Item("FrictionAngle", this.FrictionAngle);
            return xFrictionAngle;
        }
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // The strain is dimensionless and the friction angle is in degrees, so neither
            // changes across unit systems.
            
            
        }
    }
}
