/*
 * Advanced options for generalized anisotropic strength: how multiple joints are chosen and
 * whether base material strength is used. The options are read from and written to an XML element
 * by field name.
 */
using RFC;

namespace Slide3
{
   public class GeneralizedAnisotropicAdvancedOptions : IXMLConvertible
   {
      public enum eMultipleJointOption
      {
         /// <summary>
         /// Each value carries a display text and a file label; the file label is the text written
         /// to XML.
         /// </summary>
         [DescriptionWithFileLabel("Worst case", "WorstCase")]
         MJO_WORST_CASE = 0,

         [DescriptionWithFileLabel("Closest", "Closest")]
         MJO_CLOSEST =1
      };

      public eMultipleJointOption multiple_joint_option { get; set; }
      public bool use_base_material_strength { get; set; }

      public GeneralizedAnisotropicAdvancedOptions()
      {
         multiple_joint_option = eMultipleJointOption.MJO_WORST_CASE;
         use_base_material_strength = true;
      }

      #region IXMLConvertible Members

      public void fromXML(XObjectElement xElement, XDocumentWithMetadata xDoc)
      {
         if (xElement == null)
         {
            // With no element at all, the defaults differ from the constructor's: closest joint
            // and no base material strength.
            multiple_joint_option = eMultipleJointOption.MJO_CLOSEST;
            use_base_material_strength = false;
         }
         else
         {
            // The current value is the fallback when the item is absent, and the label string is
            // then converted back to the enum.
            string multiple_joint_option_str = xElement.Item("multiple_joint_option", EnumViewConverter.GetEnumFileLabel(this.multiple_joint_option));
            multiple_joint_option = (eMultipleJointOption)EnumViewConverter.GetEnumValueFromFileLabel(typeof(eMultipleJointOption), multiple_joint_option_str);
            use_base_material_strength = xElement.Item("use_base_material_strength", this.use_base_material_strength);
         }
      }

      public XObjectElement toXML(XObjectElement xElement, XDocumentWithMetadata xDoc)
      {
         xElement.Item("multiple_joint_option", EnumViewConverter.GetEnumFileLabel(multiple_joint_option));
         xElement.Item("use_base_material_strength", use_base_material_strength);
         return xElement;
      }

      #endregion
   }
}
