/*
 * Hyperbolic shear strength model defined by a cohesion reached at infinite normal stress and a
 * friction angle at zero normal stress. The two values go through the shared strength operations:
 * clone, defaults, XML save and load, the property tree, and unit conversion of the cohesion.
 */
using RFC;

namespace Slide3
{
    public class HyperbolicStrength : strength
    {
        private double _cohesion;
        private double _phi;

        public HyperbolicStrength(MaterialData m)
            : base(m)
        {
        }

        public override strength internal_clone(MaterialData m)
        {
            HyperbolicStrength clonedstrength = new HyperbolicStrength(m);

            clonedstrength.Cohesion = Cohesion;
            clonedstrength.Phi = Phi;

            return clonedstrength;
        }

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            // The cohesion default is 0.15 in TSF passed through convert_pressure; Phi is set to
            // 20 unconverted.
            Cohesion = units.convert_pressure(0.15, (int)PressureUnitsConv.TSF);
            Phi = 20.0;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", RFC.EnumViewConverter.GetEnumFileLabel((MaterialStrengthType)MaterialStrengthType.HYPERBOLIC));
            xStrength.Item("Cohesion", _cohesion);
            xStrength.Item("Phi", _phi);

            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);

            // Fields are assigned directly, so loading raises no change notifications.
            _cohesion = xStrength.Item("Cohesion", _cohesion);
            _phi = xStrength.Item("Phi", _phi);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject _proj = proj as SlideProject;

            RFCPropertyTree tree = new RFCPropertyTree(this);
            if (_proj != null)
            {
                int strnode = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.STATISTICAL);
                tree.AddNodeAsChild(strnode, "Cohesion", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "Phi", eRFCPropertyTreeFilters.NONE);
            }
            return tree;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            // Only Cohesion is a pressure; Phi is an angle and stays as it is.
            Cohesion = Units.SpecialConversions(_cohesion, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
        }

        [RFC.DisplayProperty("Cohesion [at sigma N = inf]", "[0,inf)", Unit.UnitType.PRESSURE, "Cohesion")]
        [SearchableProperty()]
        [StatisticalProperty()]
        public double Cohesion
        {
            get { return _cohesion; }
            set
            {
                if (_cohesion != value)
                {
                    double oldval = _cohesion;
                    _cohesion = value;
                    RaisePropertyChanged("Cohesion", oldval, value);
                }
            }
        }

        [RFC.DisplayProperty("Phi [at sigma N = 0]", "[0,90)", Unit.UnitType.ANGLE, "Phi")]
        [SearchableProperty()]
        [StatisticalProperty()]
        public double Phi
        {
            get { return _phi; }
            set
            {
                if (_phi != value)
                {
                    double oldval = _phi;
                    _phi = value;
                    RaisePropertyChanged("Phi", oldval, value);
                }
            }
        }

        public override string Formula
        {
            // With c_inf 10, sigma_n 10 and phi_0 45 (tan 1), tau = 100 / 20 = 5. At sigma_n 0 tau
            // is 0, and as sigma_n grows tau approaches c_inf, matching the two display labels.
            get { return @"\tau = \left(c_{\infty}\sigma_{n}\tan\phi_{0}\right)/\left(c_{\infty} + \sigma_{n}\tan\phi_{0}\right) "; }
        }
    }
}
