/*
 * Holds the Barton-Bandis shear strength parameters Jrc, Jcs and Phir for a material. It carries
 * them through the operations the strength base class defines: cloning onto another material,
 * resetting defaults, writing and reading XML, building a property tree and converting units.
 * Setters raise change notifications with old and new values, but fromXML writes the backing
 * fields directly and raises none.
 */
using RFC;
using System.ComponentModel;

namespace Slide3
{
    public class BartonBandisStrength : strength
    {
        private double _jrc;
        private double _jcs;
        private double _phir;

        public BartonBandisStrength(MaterialData m)
            : base(m)
        {
        }

        /// <summary>
        /// The values are copied through the setters onto a new instance bound to m, so the clone
        /// raises a notification for each value that differs from what it held.
        /// </summary>
        public override strength internal_clone(MaterialData m)
        {
            BartonBandisStrength clonedstrength = new BartonBandisStrength(m);

            clonedstrength.Jrc = Jrc;
            clonedstrength.Jcs = Jcs;
            clonedstrength.Phir = Phir;

            return clonedstrength;
        }

        public override void restoreDefaults(Units units)
        {
            // Base defaults are restored first. Only Jcs goes through convert_pressure, as 100 in
            // TSF, because it is the only pressure value; Jrc and Phir are stored as given.
            base.restoreDefaults(units);
            Jrc = 10;
            Jcs = units.convert_pressure(100.0, (int)PressureUnitsConv.TSF);
            Phir = 30;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", RFC.EnumViewConverter.GetEnumFileLabel((MaterialStrengthType)MaterialStrengthType.BARTON_BANDIS));
            xStrength.Item("Jrc", _jrc);
            xStrength.Item("Jcs", _jcs);
            xStrength.Item("Phir", _phir);

            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);

            // Reads back the same keys toXML writes, passing each field's current value as the
            // second argument, and assigns the fields directly.
            _jrc = xStrength.Item("Jrc", _jrc);
            _jcs = xStrength.Item("Jcs", _jcs);
            _phir = xStrength.Item("Phir", _phir);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject _proj = proj as SlideProject;

            RFCPropertyTree tree = new RFCPropertyTree(this);
            // Only a SlideProject gets the Strength group; any other project, or null, returns a
            // tree holding just this object.
            if (_proj != null)
            {
                int strnode = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.STATISTICAL);
                tree.AddNodeAsChild(strnode, "Jrc", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "Jcs", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "Phir", eRFCPropertyTreeFilters.NONE);
            }
            return tree;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            // Jrc is unitless and Phir is an angle, so only Jcs is converted.
            Jcs = Units.SpecialConversions(_jcs, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
        }

        [RFC.DisplayProperty("JRC", "[0,inf)", Unit.UnitType.NONE, "Jrc")]
        [SearchableProperty()]
        [DisplayName("JRC")]
        [StatisticalProperty()]
        public double Jrc
        {
            get { return _jrc; }
            set
            {
                // Assigning the value already held is silent; only a real change is reported, with
                // the old and new values.
                if (_jrc != value)
                {
                    double oldval = _jrc;
                    _jrc = value;
                    RaisePropertyChanged("Jrc", oldval, value);
                }
            }
        }

        [RFC.DisplayProperty("JCS", "[0,inf)", Unit.UnitType.PRESSURE, "Jcs")]
        [SearchableProperty()]
        [DisplayName("JCS")]
        [StatisticalProperty()]
        public double Jcs
        {
            get { return _jcs; }
            set
            {
                if (_jcs != value)
                {
                    double oldval = _jcs;
                    _jcs = value;
                    RaisePropertyChanged("Jcs", oldval, value);
                }
            }
        }

        [RFC.DisplayProperty("Phir", "[0,90)", Unit.UnitType.ANGLE, "Phir")]
        [SearchableProperty()]
        [StatisticalProperty()]
        public double Phir
        {
            get { return _phir; }
            set
            {
                if (_phir != value)
                {
                    double oldval = _phir;
                    _phir = value;
                    RaisePropertyChanged("Phir", oldval, value);
                }
            }
        }

        public override string Formula
        {
            // With Jrc 10, Jcs 100, Phir 30 and an effective normal stress of 10, log10(100/10) is
            // 1, so the angle is 10 + 30 = 40 and tau is 10 tan 40, about 8.39. When the normal
            // stress equals JCS the log term is zero and tau is sigma'n tan phi_r.
            get { return @"\tau = \sigma'_{n}\tan\left[JRC\log_{10}\left(JCS/\sigma'_{n}\right) + \phi_{r}\right]"; }
        }
    }
}
