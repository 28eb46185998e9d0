/*
 * Stores a material's generalized anisotropic strength as the ID of one function from the
 * project's function library, on top of the base strength settings. The editor picks the function
 * through ProjGeneralizedAnisotropicFunctions, a list read live from the owning SlideProject that
 * the ListComboProperty attribute ties to SelectedFunctionID. Only the ID itself is cloned, saved
 * and loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RFC;

namespace Slide3
{
    public class GeneralizedAnisotropicStrength : strength
    {
        /// <summary>
        /// Empty until a function is chosen, and empty again after restoreDefaults.
        /// </summary>
        string _selectedFunctionID;

        public GeneralizedAnisotropicStrength(MaterialData m) : base(m)
        {
            _selectedFunctionID = String.Empty;
        }

        /// <summary>
        /// Not an override, so it is reached only through a GeneralizedAnisotropicStrength
        /// reference. It assigns through the setter, raising an event if the ID differs.
        /// </summary>
        public void copyFrom(GeneralizedAnisotropicStrength temp)
        {
            SelectedFunctionID = temp.SelectedFunctionID;
        }

        public override strength internal_clone(MaterialData m)
        {
            return new GeneralizedAnisotropicStrength(m)
            {
                SelectedFunctionID = this.SelectedFunctionID
            };
        }


        /// <summary>
        /// Clears the ID directly, so no change event is raised.
        /// </summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);

            _selectedFunctionID = String.Empty;
        }

        #region serialization


        /// <summary>
        /// Writes the base fields, a strength_type label for this model, and the selected ID, which
        /// may be empty.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);

            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.GENERALIZED_ANISOTROPIC));

            xStrength.Item("SelectedFunctionID", SelectedFunctionID);

            return xStrength;
        }
        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);

            // Uses the current ID as the default and assigns it directly without an event.
            _selectedFunctionID = xStrength.Item("SelectedFunctionID", _selectedFunctionID);
        }
        #endregion

        #region tree building
        /// <summary>
        /// As with the other strength types, nodes are added only for a SlideProject.
        /// </summary>
        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject p = proj as SlideProject;
            RFCPropertyTree result = new RFCPropertyTree(this);

            if (p != null)
            {
                int sidStrength = result.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.is_section);

                result.AddNodeAsChild(sidStrength, "ProjGeneralizedAnisotropicFunctions", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.is_section));
   
                result.AddNodeAsChild(sidStrength, "isTensile", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.read_only));
                if (this.isTensile)
                {
                    result.AddNodeAsChild(sidStrength, "TensileStrength", eRFCPropertyTreeFilters.none);
                }
            }

            return result;
        }
        #endregion

        #region properties
        [ResettingProperty()]
        public string SelectedFunctionID
        {
            get { return _selectedFunctionID; }
            set
            {
                if (_selectedFunctionID != value)
                {
                    _selectedFunctionID = value;
                    // Raises the event without old and new values, unlike the setters in
                    // DrainedUndrainedStrength.
                    RaisePropertyChanged("SelectedFunctionID");
                }
            }
        }

        [DisplayProperty("Generalized Anisotropic Function", "ProjGeneralizedAnisotropicFunctions")]
        [ListComboProperty(typeof(GeneralizedAnisotropicStrengthFunction), "Name", "SelectedFunctionID", "UUID")]
        [SubDialogProperty]
        public List<GeneralizedAnisotropicStrengthFunction> ProjGeneralizedAnisotropicFunctions
        {
            // Builds a new list from the library on every read, so changes to the returned list
            // never reach the library, and the setter discards assignments. material.StagedProject
            // must be a SlideProject, or the cast yields null and the read throws.
            get { return (material.StagedProject as SlideProject).functionLibrary.GeneralizedAnisotropicFunctions.ToList(); }
            set { }
        }
        #endregion
    }
}
