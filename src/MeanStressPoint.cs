/*
 * Holds one point pairing volumetric plastic strain with a mean stress, with defaults, copying, an
 * XML round-trip under the names PlasticStrain and MeanStress, and pressure conversion of the
 * stress.
 */
using RFC;
using System.ComponentModel;

namespace Slide3
{
    public class MeanStressPoint : IXMLConvertible
    {
        [DisplayName("Vol. Plastic Strain")]
        public double PlasticStrain { get; set; }
        [DisplayName("msp : Mean Stress (%u) : %pressure")]
        public double MeanStress { get; set; }

        /// <summary>
        /// Construction sets both values to 1 through restoreDefault.
        /// </summary>
        public MeanStressPoint()
        {
            this.restoreDefault();
        }
        public MeanStressPoint clone()
        {
            // Copies both doubles into a new point that is independent of this one.
            return new MeanStressPoint()
            {
                MeanStress = MeanStress,
                PlasticStrain = PlasticStrain
            };
        }
        public void restoreDefault()
        {
            this.PlasticStrain = 1D;
            this.MeanStress = 1D;
        }

        public void fromXML(XObjectElement xMeanStress, XDocumentWithMetadata xDoc)
        {
            // Each value falls back to its current one when its element is missing, so a fresh
            // point reads missing data as 1.
            this.PlasticStrain = xMeanStress.Item("PlasticStrain", this.PlasticStrain);
            this.MeanStress = xMeanStress.Item("MeanStress", this.MeanStress);
        }

        public XObjectElement toXML(XObjectElement xMeanStress, XDocumentWithMetadata xDoc)
        {
            xMeanStress.Item("PlasticStrain", this.PlasticStrain);
            xMeanStress.Item("MeanStress", this.MeanStress);
            return xMeanStress;
        }
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // The strain is dimensionless; only the mean stress is converted, rounded to 3 places.
            this.MeanStress = Units.SpecialConversions(this.MeanStress, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
        }
    }
}
