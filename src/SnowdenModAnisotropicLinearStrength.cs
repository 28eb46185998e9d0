/*
 * Holds a modified anisotropic linear strength model made of four angle parameters, A1, A2, B1 and
 * B2, plus an orientation angle. internal_clone copies them through the setters, and toXML and
 * fromXML round-trip them after the base strength items. buildTree lists them under a Strength
 * node for a SlideProject. toXML writes no strength_type item here, and ConvertToUnit only runs
 * the base conversion, since all five values are declared as angles.
 */
using RFC;

namespace Slide3
{
    public class SnowdenModAnisotropicLinearStrength : strength
    {
        /// <summary>
        /// Backing fields, assigned directly only in fromXML, so loading raises no change events.
        /// </summary>
        private double _a1;
        private double _a2;
        private double _b1;
        private double _b2;
        private double _angle;
        
        public SnowdenModAnisotropicLinearStrength(MaterialData m)
            : base(m)
        {
        }

        public override strength internal_clone(MaterialData m)
        {
            // Copies all five values through the setters onto a new instance bound to the given
            // material.
            return new SnowdenModAnisotropicLinearStrength(m) { A1 = this.A1, A2 = this.A2, B1 = this.B1, B2 = this.B2, Angle = this.Angle };
        }

        public override void restoreDefaults(Units units)
        {
            // Adds nothing to the base reset; the five angles keep their current values.
            base.restoreDefaults(units);
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("A1", _a1);
            xStrength.Item("A2", _a2);
            xStrength.Item("B1", _b1);
            xStrength.Item("B2", _b2);
            xStrength.Item("Angle", _angle);
            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            // Each read passes the current value as the fallback, so a missing item leaves that
            // field unchanged.
            _a1 = xStrength.Item("A1", this._a1);
            _a2 = xStrength.Item("A2", this._a2);
            _b1 = xStrength.Item("B1", this._b1);
            _b2 = xStrength.Item("B2", this._b2);
            _angle = xStrength.Item("Angle", this._angle);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject proj2 = proj as SlideProject;
            RFCPropertyTree propTree = new RFCPropertyTree(this);
            // Nodes are added only for a SlideProject, and no tensile nodes are listed for this
            // model.
            if (proj2 != null)
            {
                int strengthNode = propTree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.StructuralIntegrity);
                propTree.AddNodeAsChild(strengthNode, "A1", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "A2", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "B1", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "B2", eRFCPropertyTreeFilters.None);
                propTree.AddNodeAsChild(strengthNode, "Angle", eRFCPropertyTreeFilters.None);
            }
            return propTree;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // The five values are not rescaled, because they are declared as angles.
            base.ConvertToUnit(oldUnit, newUnit);
        }

        /// <summary>
        /// The [0,90] range is declared on the attribute; the setter itself stores any value.
        /// </summary>
        [DisplayProperty("A1", "[0,90]", Unit.UnitType.ANGLE, "A1")]
        public double A1
        {
            get { return _a1; }
            set 
            {
                // Exact comparison: assigning the current value raises nothing; otherwise the
                // event reports the old and new values.
                if (_a1 != value)
                {
                    double tmp = _a1;
                    _a1 = value;

                    RaisePropertyChanged("A1", tmp, value);
                }
            }
        }

        [DisplayProperty("A2", "[0,90]", Unit.UnitType.ANGLE, "A2")]
        public double A2
        {
            get { return _a2; }
            set 
            {
                if (_a2 != value)
                {
                    double tmp = _a2;
                    _a2 = value;

                    RaisePropertyChanged("A2", tmp, value);
                }
            }
        }

        [DisplayProperty("B1", "[0,90]", Unit.UnitType.ANGLE, "B1")]
        public double B1
        {
            get { return _b1; }
            set 
            {
                if (_b1 != value)
                {
                    double tmp = _b1;
                    _b1 = value;

                    RaisePropertyChanged("B1", tmp, value);
                }
            }
        }

        [DisplayProperty("B2", "[0,90]", Unit.UnitType.ANGLE, "B2")]
        public double B2
        {
            get { return _b2; }
            set 
            {
                if (_b2 != value)
                {
                    double tmp = _b2;
                    _b2 = value;

                    RaisePropertyChanged("B2", tmp, value);
                }
            }
        }

        /// <summary>
        /// The orientation range, -90 to 90, is the only one in this class that allows negative
        /// values.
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
