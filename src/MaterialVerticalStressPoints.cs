/*
 * Pairs a material ID with a vertical stress factor and round-trips the pair through the project
 * file; SHANSEPStrength keeps a list of these and clones, saves and reloads each entry.
 */
using RFC;

namespace Slide3
{
    public class MaterialVerticalStressPoints : PropertyChangedRaiser, IXMLConvertible
    {
        public string MaterialID { get; set; }

        public double VerticalStressFactor { get; set; }

        /// <summary>
        /// Starts from an empty ID and a factor of 1.0.
        /// </summary>
        public MaterialVerticalStressPoints()
        {
            restoreDefault();
        }

        /// <summary>
        /// Takes both values as given, without calling restoreDefault.
        /// </summary>
        public MaterialVerticalStressPoints(string id, double factor)
        {
            MaterialID = id;
            VerticalStressFactor = factor;
        }

        public MaterialVerticalStressPoints clone()
        {
            return new MaterialVerticalStressPoints() { MaterialID = MaterialID, VerticalStressFactor = VerticalStressFactor };
        }

        public void restoreDefault()
        {
            MaterialID = "";
            VerticalStressFactor = 1.0;
        }

        public void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            // A missing item keeps the current value.
            MaterialID = xStageFactors.Item("MaterialID", MaterialID);
            VerticalStressFactor = xStageFactors.Item("VerticalStressFactor", VerticalStressFactor);
        }

        public XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            xStageFactors.Item("MaterialID", MaterialID);
            xStageFactors.Item("VerticalStressFactor", VerticalStressFactor);
            return xStageFactors;
        }

        /// <summary>
        /// Does nothing: neither value is converted between unit systems.
        /// </summary>
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
        }
    }
}
