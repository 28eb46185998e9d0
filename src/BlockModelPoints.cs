/*
 * Holds one point of a block model (X, Y, Z coordinates and a material ID string) as an editable
 * object that can be copied and written to or read back from an XML element. The parameterless
 * constructor resets all four values through restoreDefault. clone copies them into a fresh
 * instance. fromXML passes each current value as the second argument to Item, using the same four
 * item names that toXML writes.
 */
using devDept.Geometry;
using RFC;
using System.ComponentModel;
using System.Linq;

namespace Slide3
{
    public class BlockModelPoints : PropertyChangedRaiser, IXMLConvertible
    {
        #region Variables and Properties

        [DisplayName("X")]
        public double X { get; set; }
        [DisplayName("Y")]
        public double Y { get; set; }
        [DisplayName("Z")]
        public double Z { get; set; }
        [DisplayName("Material ID")]
        public string MaterialID { get; set; }

        #endregion

        public BlockModelPoints() 
        {
            restoreDefault();
        }
        public BlockModelPoints(double x, double y, double z, string id)
        {
            X = x;
            Y = y;
            Z = z;
            MaterialID = id;
        }

        public BlockModelPoints clone()
        {
            return new BlockModelPoints()
            {
                X = X,
                Y = Y,
                Z = Z,
                MaterialID = MaterialID
            };
        }

        /// <summary>
        /// Resets to the origin with an empty material ID rather than null, so string users of
        /// MaterialID get a value after default construction.
        /// </summary>
        public void restoreDefault()
        {
            X = 0;
            Y = 0;
            Z = 0;
            MaterialID = "";
        }

        #region XML

        public void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            // Read internal variables from Xml
            X = xStageFactors.Item("X", X);
            Y = xStageFactors.Item("Y", Y);
            Z = xStageFactors.Item("Z", Z);
            MaterialID = xStageFactors.Item("MaterialID", MaterialID);
        }

        /// <summary>
        /// Writes into the element it is given and returns that same element, using the item names
        /// fromXML reads, so a written element reads back into the same fields.
        /// </summary>
        public XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            xStageFactors.Item("X", X);
            xStageFactors.Item("Y", Y);
            xStageFactors.Item("Z", Z);
            xStageFactors.Item("MaterialID", MaterialID);
            return xStageFactors;
        }
        #endregion
    }

}
