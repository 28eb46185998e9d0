/*
 * Shear strength set as a ratio of effective vertical stress. It adds a minimum shear strength, an
 * optional maximum shear strength enabled by isMaxShear, and the base class's optional tensile
 * strength. The values go through the shared strength operations: clone, defaults, XML save and
 * load, the property tree and unit conversion of the two shear limits. The flag only decides
 * whether MaxShear is shown in the tree; MaxShear is cloned, saved, loaded and converted whatever
 * the flag holds.
 */
using RFC;
using System.ComponentModel;

namespace Slide3
{
    public class VerticalStressRatioStrength : strength
    {
        private double _verticalStressRatio;
        private double _minShear;
        private double _maxShear;
        private bool _isMaxShear;

        public VerticalStressRatioStrength(MaterialData m)
            : base(m)
        {
        }

        public override strength internal_clone(MaterialData m)
        {
            // All four values are copied through the setters onto a new instance bound to m, each
            // raising a notification on the clone if it changes.
            VerticalStressRatioStrength clonedstrength = new VerticalStressRatioStrength(m);

            clonedstrength.VericalStressRatio = VericalStressRatio;
            clonedstrength.MinShear = MinShear;
            clonedstrength.MaxShear = MaxShear;
            clonedstrength.isMaxShear = isMaxShear;

            return clonedstrength;
        }

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            // MaxShear is reset to 0 even though the flag turns it off, so switching the flag on
            // later starts from 0 rather than from an older value.
            isMaxShear = false;
            MaxShear = 0.0;
            MinShear = 0.0;
            VericalStressRatio = 0.4;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", RFC.EnumViewConverter.GetEnumFileLabel((MaterialStrengthType)MaterialStrengthType.VERTICAL_STRESS_RATIO));
            // The key and the property share the spelling VericalStressRatio, and fromXML reads
            // the same key.
            xStrength.Item("VericalStressRatio", _verticalStressRatio);
            xStrength.Item("MinShear", _minShear);
            xStrength.Item("isMaxShear", _isMaxShear);
            xStrength.Item("MaxShear", _maxShear);

            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);

            _verticalStressRatio = xStrength.Item("VericalStressRatio", _verticalStressRatio);
            _minShear = xStrength.Item("MinShear", _minShear);
            // Fields are assigned directly, so loading raises no notifications, including for
            // isMaxShear.
            _isMaxShear = xStrength.Item("isMaxShear", _isMaxShear);
            _maxShear = xStrength.Item("MaxShear", _maxShear);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject _proj = proj as SlideProject;

            RFCPropertyTree tree = new RFCPropertyTree(this);
            if (_proj != null)
            {
                int strnode = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.STATISTICAL);
                tree.AddNodeAsChild(strnode, "VericalStressRatio", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "MinShear", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "isMaxShear", eRFCPropertyTreeFilters.NONE);
                // isMaxShear itself is always listed, but MaxShear only while the flag is true at
                // build time.
                if (isMaxShear)
                {
                    tree.AddNodeAsChild(strnode, "MaxShear", eRFCPropertyTreeFilters.NONE);
                }
                tree.AddNodeAsChild(strnode, "isTensile", new RFCPropertyNotFilter(new eRFCPropertyTreeFilters[] { eRFCPropertyTreeFilters.STATISTICAL }));
                if (isTensile)
                    tree.AddNodeAsChild(strnode, "TensileStrength", eRFCPropertyTreeFilters.NONE);
            }
            return tree;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            // Both limits are pressures and are converted whatever isMaxShear holds; the ratio is
            // unitless and left alone. Each assignment goes through the setter and raises a
            // notification if the value changes.
            MaxShear = Units.SpecialConversions(_maxShear, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
            MinShear = Units.SpecialConversions(_minShear, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
        }

        [RFC.DisplayProperty("Vertical Stress Ratio", "[0,inf)", Unit.UnitType.NONE, "VericalStressRatio")]
        [SearchableProperty()]
        [DisplayName("Vertical Stress Ratio")]
        [StatisticalProperty()]
        public double VericalStressRatio
        {
            get { return _verticalStressRatio; }
            set
            {
                if (_verticalStressRatio != value)
                {
                    double oldval = _verticalStressRatio;
                    _verticalStressRatio = value;
                    RaisePropertyChanged("VericalStressRatio", oldval, value);
                }
            }
        }

        [RFC.DisplayProperty("Minimum Shear Strength", "[0,inf)", Unit.UnitType.PRESSURE, "MinShear")]
        [SearchableProperty()]
        [DisplayName("Minimum Shear Strength")]
        [StatisticalProperty()]
        public double MinShear
        {
            get { return _minShear; }
            set
            {
                if (_minShear != value)
                {
                    double oldval = _minShear;
                    _minShear = value;
                    RaisePropertyChanged("MinShear", oldval, value);
                }
            }
        }

        /// <summary>
        /// Unlike the ratio and the minimum, MaxShear has no StatisticalProperty attribute.
        /// </summary>
        [RFC.DisplayProperty("Maximum Shear Strength", "[0,inf)", Unit.UnitType.PRESSURE, "MaxShear")]
        [SearchableProperty()]
        [DisplayName("Maximum Shear Strength")]
        public double MaxShear
        {
            get { return _maxShear; }
            set
            {
                if (_maxShear != value)
                {
                    double oldval = _maxShear;
                    _maxShear = value;
                    RaisePropertyChanged("MaxShear", oldval, value);
                }
            }
        }

        /// <summary>
        /// Carries ResettingProperty, and buildTree reads it to decide whether MaxShear is shown.
        /// </summary>
        [RFC.DisplayProperty("Use Maximum Shear Strength", "isMaxShear")]
        [ResettingProperty()]
        public bool isMaxShear
        {
            get { return _isMaxShear; }
            set
            {
                if (_isMaxShear != value)
                {
                    bool oldval = _isMaxShear;
                    _isMaxShear = value;
                    RaisePropertyChanged("isMaxShear", oldval, value);
                }
            }
        }

        public override string Formula
        {
            // Kappa is VericalStressRatio. With the default 0.4 and an effective vertical stress
            // of 100, tau is 40.
            get { return @"\tau = \kappa\sigma'_{v}"; }
        }
    }
}
