/*
 * Holds an anisotropic linear strength model made of two cohesions, two friction angles, two
 * angles A and B, and an orientation angle. internal_clone copies these values onto another
 * material. toXML and fromXML round-trip them through the project file after the base strength
 * items. buildTree lists them for the property editor. Each property setter raises a change event
 * carrying the old and new values, but fromXML writes the backing fields directly, so loading
 * raises no events.
 */
using RFC;

namespace Slide3
{
    public class AnisotropicLinearStrength : strength
    {
        /// <summary>
        /// Backing fields. fromXML assigns them directly, while every other write in this class
        /// goes through the properties.
        /// </summary>
        private double _c1;
        private double _c2;
        private double _phi1;
        private double _phi2;
        private double _al_a;
        private double _al_b;
        private double _angle;
        
        public AnisotropicLinearStrength(MaterialData m)
            : base(m)
        {
        }

        /// <summary>
        /// Copies all seven values through the property setters onto a new instance bound to the
        /// given material, so the copy can raise change events as the values arrive.
        /// </summary>
        public override strength internal_clone(MaterialData m)
        {
            return new AnisotropicLinearStrength(m) { C1 = this.C1, C2 = this.C2, Phi1 = this.Phi1, Phi2 = this.Phi2, AL_a = this.AL_a, AL_b = this.AL_b, Angle = this.Angle };
        }

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            // This runs after the base reset, so a reset always leaves isTensile false for this
            // model whatever the base sets.
            this.isTensile = false;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {

            base.toXML(xStrength, xDoc);
            // Tags the element with the anisotropic strength type's file label; fromXML in this
            // class does not read this item back.
            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.ANISOTROPIC_STRENGTH));
            xStrength.Item("C1", _c1);
            xStrength.Item("C2", _c2);
            xStrength.Item("Phi1", _phi1);
            xStrength.Item("Phi2", _phi2);
            xStrength.Item("AL_a", _al_a);
            xStrength.Item("AL_b", _al_b);
            xStrength.Item("Angle", _angle);
            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            // Each read passes the current value as the fallback, so an item missing from the file
            // leaves that field as it was.
            _c1 = xStrength.Item("C1", this._c1);
            _c2 = xStrength.Item("C2", this._c2);
            _phi1 = xStrength.Item("Phi1", this._phi1);
            _phi2 = xStrength.Item("Phi2", this._phi2);
            _al_a = xStrength.Item("AL_a", this._al_a);
            _al_b = xStrength.Item("AL_b", this._al_b);
            _angle = xStrength.Item("Angle", this._angle);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            // Nodes are added here only for a SlideProject; for any other project type the tree is
            // returned with nothing added.
            SlideProject proj2 = proj as SlideProject;
            RFCPropertyTree propTree = new RFCPropertyTree(this);
            if (proj2 != null)
            {
                int strengthNode = propTree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.StructuralIntegrity);
                propTree.AddNodeAsChild(strengthNode, "C1", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "C2", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "Phi1", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "Phi2", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "AL_a", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "AL_b", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "Angle", eRFCPropertyTreeFilters.None);
                // The inverted filter hides isTensile whenever the StructuralIntegrity filter is
                // active.
                propTree.AddNodeAsChild(strengthNode, "isTensile", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.StructuralIntegrity));
                // This is decided at build time, so the tree must be rebuilt after isTensile
                // changes for TensileStrength to appear or disappear.
                if (isTensile)
                    propTree.AddNodeAsChild(strengthNode, "TensileStrength", eRFCPropertyTreeFilters.None);
            }
            return propTree;
        }

        /// <summary>
        /// Only the cohesions C1 and C2 are converted; the angles have no unit.
        /// </summary>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            // The cohesions are assigned through the properties, so each converted value raises a
            // change event whenever it actually changes.
            C1 = Units.SpecialConversions(_c1, oldUnit, newUnit, Unit.UnitType.PRESSURE);
            C2 = Units.SpecialConversions(_c2, oldUnit, newUnit, Unit.UnitType.PRESSURE);
        }

        /// <summary>
        /// The range on the attribute describes the allowed input; the setter itself stores any
        /// value.
        /// </summary>
        [DisplayProperty("Phi1", "[0,90)", Unit.UnitType.ANGLE, "Phi1")]
        public double Phi1
        {
            get { return _phi1; }
            set 
            {
                // Exact comparison: assigning the current value raises nothing, and tmp keeps the
                // old value so the event reports both.
                if (_phi1 != value)
                {
                    double tmp = _phi1;
                    _phi1 = value;

                    RaisePropertyChanged("Phi1", tmp, value);
                }
            }
        }

        [DisplayProperty("Phi2", "[0,90)", Unit.UnitType.ANGLE, "Phi2")]
        public double Phi2
        {
            get { return _phi2; }
            set 
            {
                if (_phi2 != value)
                {
                    double tmp = _phi2;
                    _phi2 = value;

                    RaisePropertyChanged("Phi2", tmp, value);
                }
            }
        }

        [DisplayProperty("c1", "[0,inf)", Unit.UnitType.FORCE_PER_AREA, "C1")]
        public double C1
        {
            get { return _c1; }
            set 
            {
                if (_c1 != value)
                {
                    double tmp = _c1;
                    _c1 = value;

                    RaisePropertyChanged("C1", tmp, value);
                }
            }
        }

        [DisplayProperty("c2", "[0,inf)", Unit.UnitType.FORCE_PER_AREA, "C2")]
        public double C2
        {
            get { return _c2; }
            set 
            {
                if (_c2 != value)
                {
                    double tmp = _c2;
                    _c2 = value;

                    RaisePropertyChanged("C2", tmp, value);
                }
            }
        }

        [DisplayProperty("A", "[0,90]", Unit.UnitType.ANGLE, "AL_a")]
        public double AL_a
        {
            get { return _al_a; }
            set 
            {
                if (_al_a != value)
                {
                    double tmp = _al_a;
                    _al_a = value;

                    RaisePropertyChanged("AL_a", tmp, value);
                }
            }
        }

        [DisplayProperty("B", "[0,90]", Unit.UnitType.ANGLE, "AL_b")]
        public double AL_b
        {
            get { return _al_b; }
            set 
            {
                if (_al_b != value)
                {
                    double tmp = _al_b;
                    _al_b = value;

                    RaisePropertyChanged("AL_b", tmp, value);
                }
            }
        }

        /// <summary>
        /// Unlike the friction angles, the orientation may be negative, from -90 to 90.
        /// </summary>
        [DisplayProperty("Angle", "[-90,90]", Unit.UnitType.ANGLE, "Angle")]
        public double Angle
        {
            get { return _angle; }
            set 
            {
                if (_angle != value)
                {
                    double tmp = _angle;
                    _angle = value;

                    RaisePropertyChanged("Angle", tmp, value);
                }
            }
        }
    }
}
