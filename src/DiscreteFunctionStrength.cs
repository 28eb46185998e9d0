/*
 * Strength whose shear strength comes from a discrete function in the project's function library,
 * of which only an identifier is stored here. The identifier is cloned, reset, saved and loaded.
 * The property tree offers the project's discrete functions and the optional tensile strength. The
 * class has no unit-bearing values of its own, so unit conversion does nothing beyond the base.
 */
using System.Collections.Generic;
using System.Linq;
using RFC;

namespace Slide3
{
    public class DiscreteFunctionStrength : strength
    {
        private string _selectedFunctionID;

        public DiscreteFunctionStrength(MaterialData m)
            : base(m)
        {
            _selectedFunctionID = string.Empty;
        }

        /// <summary>
        /// Copies the identifier and the tensile flag and value from temp. The identifier field is
        /// written directly, so no notification is raised for it, unlike internal_clone, which goes
        /// through the setter.
        /// </summary>
        public void copyFrom(DiscreteFunctionStrength temp)
        {
            _selectedFunctionID = temp._selectedFunctionID;
            this.isTensile = temp.isTensile;
            this.TensileStrength = temp.TensileStrength;
        }
        public override strength internal_clone(MaterialData m)
        {
            DiscreteFunctionStrength clonedstrength = new DiscreteFunctionStrength(m);

            // Only the function identifier is copied onto the new instance.
            clonedstrength.SelectedFunctionID = SelectedFunctionID;

            return clonedstrength;
        }

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            _selectedFunctionID = string.Empty;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", RFC.EnumViewConverter.GetEnumFileLabel((MaterialStrengthType)MaterialStrengthType.DISCRETE_FUNCTION));
            xStrength.Item("SelectedFunctionID", SelectedFunctionID);

            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);

            _selectedFunctionID = xStrength.Item("SelectedFunctionID", _selectedFunctionID);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject _proj = proj as SlideProject;

            RFCPropertyTree tree = new RFCPropertyTree(this);
            if (_proj != null)
            {
                int strnode = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.STATISTICAL);
                // The function list and tensile flag carry a not-STATISTICAL filter under a
                // STATISTICAL group. TensileStrength is added only if isTensile is true when the
                // tree is built, so changing the flag later does not alter an existing tree.
                tree.AddNodeAsChild(strnode, "ProjDiscreteFunctions", new RFCPropertyNotFilter(new eRFCPropertyTreeFilters[] { eRFCPropertyTreeFilters.STATISTICAL }));
                tree.AddNodeAsChild(strnode, "isTensile", new RFCPropertyNotFilter(new eRFCPropertyTreeFilters[] { eRFCPropertyTreeFilters.STATISTICAL }));
                if (isTensile)
                    tree.AddNodeAsChild(strnode, "TensileStrength", eRFCPropertyTreeFilters.NONE);
            }
            return tree;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
        }

        [ResettingProperty()]
        public string SelectedFunctionID
        {
            get
            {
                return _selectedFunctionID;
            }
            set
            {
                if (_selectedFunctionID != value)
                {
                    _selectedFunctionID = value;
                    // Raised with just the property name, without the old and new values the
                    // numeric strength properties pass.
                    RaisePropertyChanged("SelectedFunctionID");
                }
            }
        }

        /// <summary>
        /// The attribute names SelectedFunctionID and UUID, tying the listed functions to the
        /// stored identifier.
        /// </summary>
        [DisplayProperty("Discrete Function", "ProjDiscreteFunctions")]
        [ListComboProperty(typeof(DiscreteFunctionStrengthFunction), "Name", "SelectedFunctionID", "UUID")]
        [SubDialogProperty()]
        public List<DiscreteFunctionStrengthFunction> ProjDiscreteFunctions
        {
            get
            {
                // Builds a new list on every read, so edits to the returned list never reach the
                // library, and the setter discards assignments. If the material's project is not a
                // SlideProject, the as-cast yields null and the member access throws
                // NullReferenceException.
                return ((material.StagedProject as SlideProject).functionLibrary.DiscreteFunctions).ToList();
            }
            set
            {

            }
        }

        public override string Formula
        {
            // Tau is given as a function of listed point coordinates rather than a closed-form
            // expression.
            get { return @"\tau = f\left(x_{1},y_{1},x_{2},y_{2},x_{3},y_{3}...\right)"; }
        }
    }
}
