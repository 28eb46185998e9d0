/*
 * Power-curve shear strength model with four coefficients, a waviness angle and the base class's
 * optional tensile strength. The five values are cloned, reset, written to and read from XML under
 * their own names, and shown in the property tree beneath a Strength group. Each setter raises a
 * notification with old and new values only on a real change, and fromXML bypasses the setters.
 */
using RFC;
using System.ComponentModel;

namespace Slide3
{
    public class PowerCurveStrength : strength
    {
        private double _pc_a;
        private double _pc_b;
        private double _pc_c;
        private double _pc_d;
        private double _waviness;

        public PowerCurveStrength(MaterialData m)
            : base(m)
        {
        }

        public override strength internal_clone(MaterialData m)
        {
            // All five values are copied through the setters onto a new instance bound to m.
            PowerCurveStrength clonedstrength = new PowerCurveStrength(m);

            clonedstrength.PC_a = PC_a;
            clonedstrength.PC_b = PC_b;
            clonedstrength.PC_c = PC_c;
            clonedstrength.PC_d = PC_d;
            clonedstrength.Waviness = Waviness;

            return clonedstrength;
        }

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            // With these defaults the formula reduces to tau = 3 + 0.7 sigma_n, since b is 1 and d
            // and the waviness are 0. For sigma_n 10 that gives tau = 10.
            PC_a = 0.7;
            PC_b = 1.0;
            PC_c = 3.0;
            PC_d = 0.0;
            Waviness = 0.0;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", RFC.EnumViewConverter.GetEnumFileLabel((MaterialStrengthType)MaterialStrengthType.POWER_CURVE));
            xStrength.Item("PC_a", _pc_a);
            xStrength.Item("PC_b", _pc_b);
            xStrength.Item("PC_c", _pc_c);
            xStrength.Item("PC_d", _pc_d);
            xStrength.Item("Waviness", _waviness);

            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);

            // Keys match those written by toXML, and each field's current value is passed as the
            // second argument.
            _pc_a = xStrength.Item("PC_a", _pc_a);
            _pc_b = xStrength.Item("PC_b", _pc_b);
            _pc_c = xStrength.Item("PC_c", _pc_c);
            _pc_d = xStrength.Item("PC_d", _pc_d);
            _waviness = xStrength.Item("Waviness", _waviness);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject _proj = proj as SlideProject;

            RFCPropertyTree tree = new RFCPropertyTree(this);
            if (_proj != null)
            {
                int strnode = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.STATISTICAL);
                tree.AddNodeAsChild(strnode, "PC_a", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "PC_b", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "PC_c", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "PC_d", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "Waviness", eRFCPropertyTreeFilters.NONE);
                // The tensile toggle is excluded from statistical filtering. TensileStrength
                // appears only if isTensile is true when this tree is built.
                tree.AddNodeAsChild(strnode, "isTensile", new RFCPropertyNotFilter(new eRFCPropertyTreeFilters[] { eRFCPropertyTreeFilters.STATISTICAL }));
                if (isTensile)
                    tree.AddNodeAsChild(strnode, "TensileStrength", eRFCPropertyTreeFilters.NONE);
            }
            return tree;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // The four coefficients are declared unitless and Waviness is an angle, so nothing
            // beyond the base conversion is done.
            base.ConvertToUnit(oldUnit, newUnit);
        }

        /// <summary>
        /// The range (-inf,inf) allows any sign; b, c and d declare the same range.
        /// </summary>
        [RFC.DisplayProperty("a", "(-inf,inf)", Unit.UnitType.NONE, "PC_a")]
        [SearchableProperty()]
        [DisplayName("a")]
        [StatisticalProperty()]
        public double PC_a
        {
            get { return _pc_a; }
            set
            {
                if (_pc_a != value)
                {
                    double oldval = _pc_a;
                    _pc_a = value;
                    RaisePropertyChanged("PC_a", oldval, value);
                }
            }
        }

        [RFC.DisplayProperty("b", "(-inf,inf)", Unit.UnitType.NONE, "PC_b")]
        [SearchableProperty()]
        [DisplayName("b")]
        [StatisticalProperty()]
        public double PC_b
        {
            get { return _pc_b; }
            set
            {
                if (_pc_b != value)
                {
                    double oldval = _pc_b;
                    _pc_b = value;
                    RaisePropertyChanged("PC_b", oldval, value);
                }
            }
        }

        [RFC.DisplayProperty("c", "(-inf,inf)", Unit.UnitType.NONE, "PC_c")]
        [SearchableProperty()]
        [DisplayName("c")]
        [StatisticalProperty()]
        public double PC_c
        {
            get { return _pc_c; }
            set
            {
                if (_pc_c != value)
                {
                    double oldval = _pc_c;
                    _pc_c = value;
                    RaisePropertyChanged("PC_c", oldval, value);
                }
            }
        }

        [RFC.DisplayProperty("d", "(-inf,inf)", Unit.UnitType.NONE, "PC_d")]
        [SearchableProperty()]
        [DisplayName("d")]
        [StatisticalProperty()]
        public double PC_d
        {
            get { return _pc_d; }
            set
            {
                if (_pc_d != value)
                {
                    double oldval = _pc_d;
                    _pc_d = value;
                    RaisePropertyChanged("PC_d", oldval, value);
                }
            }
        }

        [RFC.DisplayProperty("Waviness", "[0,90)", Unit.UnitType.ANGLE, "Waviness")]
        [SearchableProperty()]
        [StatisticalProperty()]
        public double Waviness
        {
            get { return _waviness; }
            set
            {
                if (_waviness != value)
                {
                    double oldval = _waviness;
                    _waviness = value;
                    RaisePropertyChanged("Waviness", oldval, value);
                }
            }
        }

        public override string Formula
        {
            // By their display names, a, b, c and d are PC_a, PC_b, PC_c and PC_d, and W is
            // Waviness. For example, a 2, b 0.5, c 1, d 0, W 0 and sigma_n 16 give tau = 1 + 2 * 4
            // = 9.
            get { return @"\tau = c + a\left(\sigma_{n} + d\right)^{b} + \sigma_{n}\tan\left(W\right)"; }
        }
    }
}
