/*
 * Holds a SHANSEP strength model, tau = A + sigma'_v S (OCR)^m, with an optional maximum shear cap
 * and a stress history choice. It also keeps a table of SHANSEPPoints rows and a list of
 * per-material vertical stress factors. restoreDefaults fills in the starting values and ten blank
 * rows, and toXML and fromXML round-trip the scalars and then both lists as child elements.
 * internal_clone deep-copies the two lists, while copyFrom shares their items with the source.
 * AllowedEntries reads stressHistoryTypeMethod and stressHistoryType to decide which SHANSEPPoints
 * columns apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using RFC;

namespace Slide3
{
    public class SHANSEPStrength : strength
    {
        private eStressHistoryType _stressHistoryType;
        /// <summary>
        /// Index of the chosen stress history definition. It is set, copied and saved independently
        /// of _stressHistoryType, and nothing in this class keeps the two in step.
        /// </summary>
        private int _stressHistoryTypeSelectedIndex;
        private double _shansep_a;
        private double _shansep_s;
        private double _shansep_m;
        private double _maxShear;
        private bool _isMaxShear;
        private bool _isMaterialDependentVerticalStress;
        private eStressHistoryTypeMethod _stressHistoryTypeMethod;
        /// <summary>
        /// Stored, copied, saved and defaulted to 1.0, but not part of the Formula string.
        /// </summary>
        private double _constant;
        /// <summary>
        /// Per-material vertical stress factors, written under the MaterialStressDataPoints child
        /// element.
        /// </summary>
        private ObservableCollection<MaterialVerticalStressPoints> _materialStressDataPoints;
        /// <summary>
        /// Rows whose usable columns are named by AllowedEntries; restoreDefaults seeds ten blank
        /// rows.
        /// </summary>
        private DelayedObservableCollection<SHANSEPPoints> _dataPoints;
        /// <summary>
        /// Reused buffer that the AllowedEntries getter clears and refills on every read.
        /// </summary>
        private List<string> _allowedEntries;

        public SHANSEPStrength(MaterialData m)
            : base(m)
        {
            // All three lists start empty rather than null, so fromXML can clear them and
            // internal_clone can enumerate them even before restoreDefaults has run.
            _allowedEntries = new List<string>();
            _dataPoints = new DelayedObservableCollection<SHANSEPPoints>();
            _materialStressDataPoints = new ObservableCollection<MaterialVerticalStressPoints>();
        }

        public override strength internal_clone(MaterialData m)
        {
            // The copy is filled through its setters, so change events may fire on the new object
            // while it is being built.
            SHANSEPStrength n = new SHANSEPStrength(m);

            n.SHANSEP_a = this.SHANSEP_a;
            n.SHANSEP_s = this.SHANSEP_s;
            n.SHANSEP_m = this.SHANSEP_m;
            n.Constant = this.Constant;
            n.stressHistoryType = this.stressHistoryType;
            n.stressHistoryTypeMethod = this.stressHistoryTypeMethod;
            n.stressHistoryTypeSelectedIndex = this.stressHistoryTypeSelectedIndex;
            n.isMaxShear = this.isMaxShear;
            n.MaxShear = this.MaxShear;
            n.isMaterialDependentVerticalStress = this.isMaterialDependentVerticalStress;
            // New lists replace the ones the constructor made, and each row is cloned, so the copy
            // holds its own row objects.
            n.DataPoints = new DelayedObservableCollection<SHANSEPPoints>();
            foreach (var p in this.DataPoints)
            {
                n.DataPoints.Add(p.clone());
            }
            n.MaterialStressDataPoints = new ObservableCollection<MaterialVerticalStressPoints>();
            foreach (var m2 in this.MaterialStressDataPoints)
            {
                n.MaterialStressDataPoints.Add(m2.clone());
            }

            return n;
        }

        /// <summary>
        /// Makes this instance match temp. Scalar values go through the setters and raise their
        /// events, and the tensile settings are copied too. Both lists are rebuilt but hold the
        /// very same item objects as temp's lists, so a later edit to one row shows in both.
        /// </summary>
        public void copyFrom(SHANSEPStrength temp)
        {
            this.SHANSEP_a = temp.SHANSEP_a;
            this.SHANSEP_s = temp.SHANSEP_s;
            this.SHANSEP_m = temp.SHANSEP_m;
            this.Constant = temp.Constant;
            this.stressHistoryType = temp.stressHistoryType;
            this.stressHistoryTypeMethod = temp.stressHistoryTypeMethod;
            this.stressHistoryTypeSelectedIndex = temp.stressHistoryTypeSelectedIndex;
            this.isMaxShear = temp.isMaxShear;
            this.MaxShear = temp.MaxShear;
            this.isMaterialDependentVerticalStress = temp.isMaterialDependentVerticalStress;
            // The private fields are assigned directly, so no DataPoints or
            // MaterialStressDataPoints change event is raised.
            this._dataPoints = new DelayedObservableCollection<SHANSEPPoints>();
            foreach (var v in temp.DataPoints)
            {
                // Added by reference, not cloned.
                this._dataPoints.Add(v);
            }
            this._materialStressDataPoints = new ObservableCollection<MaterialVerticalStressPoints>();
            foreach (var m in temp.MaterialStressDataPoints)
            {
                this._materialStressDataPoints.Add(m);
            }
            this.isTensile = temp.isTensile;
            this.TensileStrength = temp.TensileStrength;
        }

        public override void restoreDefaults(Units units)
        {
            // The base reset runs first. Then come the SHANSEP defaults: A 0, S 0.4, m 0.8,
            // Constant 1, uniform OCR ratio, no stress history method, max shear off at 0, and ten
            // blank data rows.
            base.restoreDefaults(units);
            isMaxShear = false;
            isMaterialDependentVerticalStress = false;
            MaxShear = 0.0;
            SHANSEP_a = 0.0;
            SHANSEP_s = 0.4;
            SHANSEP_m = 0.8;
            Constant = 1.0;
            stressHistoryType = eStressHistoryType.UNIFORM_OCR_RATIO;
            stressHistoryTypeMethod = eStressHistoryTypeMethod.NONE;
            // The factor list goes through its setter and raises a change event, whereas the data
            // rows are written to the field and raise none.
            MaterialStressDataPoints = new ObservableCollection<MaterialVerticalStressPoints>();
            _dataPoints = new DelayedObservableCollection<SHANSEPPoints>();
            for (int i = 0; i < 10; i++)
            {
                _dataPoints.Add(new SHANSEPPoints());
            }
            _allowedEntries = new List<string>();
        }

        #region From Slide
        [DisplayProperty("Stress History Type", "stressHistoryType"), ComboProperty(typeof(eStressHistoryType)), SubDialogProperty]
        [SearchableProperty]
        [DisplayName("Stress History Type")]
        public eStressHistoryType stressHistoryType
        {
            get { return _stressHistoryType; }
            set
            {
                if (_stressHistoryType != value)
                {
                    // The old value is passed as a double made from the enum's integer value,
                    // while the new value is passed as the enum itself.
                    double tmp = (int)_stressHistoryType;
                    _stressHistoryType = value;
                    RaisePropertyChanged("stressHistoryType", tmp, value);
                }
            }
        }

        [DisplayProperty("Stress History Definition", "stressHistoryTypeSelectedIndex")]
        public int stressHistoryTypeSelectedIndex
        {
            get { return _stressHistoryTypeSelectedIndex; }
            set
            {
                if (_stressHistoryTypeSelectedIndex != value)
                {
                    int _temp = _stressHistoryTypeSelectedIndex;
                    _stressHistoryTypeSelectedIndex = value;
                    RaisePropertyChanged("stressHistoryTypeSelectedIndex", _temp, value);
                }
            }
        }

        [DisplayProperty("A", "[0,inf)", Unit.UnitType.FORCE_PER_AREA, "SHANSEP_a")]
        [StatisticalProperty]
        [SearchableProperty]
        [DisplayName("A")]
        public double SHANSEP_a
        {
            get { return _shansep_a; }
            set
            {
                if (_shansep_a != value)
                {
                    double tmp = _shansep_a;
                    _shansep_a = value;

                    RaisePropertyChanged("SHANSEP_a", tmp, value);
                }
            }
        }

        [DisplayProperty("S", "[0,inf)", Unit.UnitType.UNITLESS, "SHANSEP_s")]
        [StatisticalProperty]
        [SearchableProperty]
        [DisplayName("S")]
        public double SHANSEP_s
        {
            get { return _shansep_s; }
            set
            {
                if (_shansep_s != value)
                {
                    double tmp = _shansep_s;
                    _shansep_s = value;

                    RaisePropertyChanged("SHANSEP_s", tmp, value);
                }
            }
        }


        [DisplayProperty("m", "[0,inf)", Unit.UnitType.UNITLESS, "SHANSEP_m")]
        [StatisticalProperty]
        [SearchableProperty]
        [DisplayName("m")]
        public double SHANSEP_m
        {
            get { return _shansep_m; }
            set
            {
                if (_shansep_m != value)
                {
                    double tmp = _shansep_m;
                    _shansep_m = value;

                    RaisePropertyChanged("SHANSEP_m", tmp, value);
                }
            }
        }

        [DisplayProperty("Max Shear Strength", "[0,inf)", Unit.UnitType.FORCE_PER_AREA, "MaxShear")]
        [SearchableProperty]
        [DisplayName("Max Shear")]
        public double MaxShear
        {
            get { return _maxShear; }
            set
            {
                if (_maxShear != value)
                {
                    double tmp = _maxShear;
                    _maxShear = value;

                    RaisePropertyChanged("MaxShear", tmp, value);
                }
            }
        }

        /// <summary>
        /// Controls whether buildTree shows the MaxShear node.
        /// </summary>
        [DisplayProperty("Use Max Shear Strength", "isMaxShear"), ResettingProperty]
        public bool isMaxShear
        {
            get { return _isMaxShear; }
            set
            {
                if (_isMaxShear != value)
                {
                    bool tmp = _isMaxShear;
                    _isMaxShear = value;

                    RaisePropertyChanged("isMaxShear", tmp, value);
                }
            }
        }

        [DisplayProperty("Use material dependent vertical stress", "isMaterialDependentVerticalStress"), SubDialogProperty, ResettingProperty]
        public bool isMaterialDependentVerticalStress
        {
            get { return _isMaterialDependentVerticalStress; }
            set
            {
                if (_isMaterialDependentVerticalStress != value)
                {
                    bool tmp = _isMaterialDependentVerticalStress;
                    _isMaterialDependentVerticalStress = value;

                    RaisePropertyChanged("isMaterialDependentVerticalStress", tmp, value);

                }
            }
        }

        public override string Formula
        {
            // LaTeX text for display. Worked example with the defaults A = 0, S = 0.4 and m = 0.8,
            // and with OCR = 4: tau = 0.4 x 4^0.8 x sigma'_v, which is about 0.4 x 3.03 x
            // sigma'_v, or about 1.21 sigma'_v.
            get { return @"\tau = A + \sigma'_{v}S\left(OCR\right)^{m}"; }
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            // Nodes are added only for a SlideProject.
            if (proj is SlideProject)
            {
                // The Strength node carries the STATISTICAL filter, and the inverted filter on
                // isTensile below hides it under that same filter.
                int strnode = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.STATISTICAL);
                tree.AddNodeAsChild(strnode, "stressHistoryType", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "SHANSEP_a", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "SHANSEP_s", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "SHANSEP_m", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "isMaxShear", eRFCPropertyTreeFilters.NONE);
                // The MaxShear and TensileStrength nodes depend on flags read at build time, so
                // the tree must be rebuilt when those flags change.
                if (isMaxShear)
                    tree.AddNodeAsChild(strnode, "MaxShear", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "isMaterialDependentVerticalStress", eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(strnode, "isTensile", new RFCPropertyNotFilter(new eRFCPropertyTreeFilters[] { eRFCPropertyTreeFilters.STATISTICAL }));
                if (isTensile)
                    tree.AddNodeAsChild(strnode, "TensileStrength", eRFCPropertyTreeFilters.NONE);
            }
            return tree;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            //add from base then add child nodes
            base.toXML(xStrength, xDoc);
            // Tags the element with the SHANSEP type label.
            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.SHANSEP));
            xStrength.Item("SHANSEP_a", this._shansep_a);
            xStrength.Item("SHANSEP_s", this._shansep_s);
            xStrength.Item("SHANSEP_m", this._shansep_m);
            // Enums are stored as their file labels rather than as numbers, and fromXML maps the
            // labels back.
            xStrength.Item("stressHistoryType", EnumViewConverter.GetEnumFileLabel(this._stressHistoryType));
            xStrength.Item("stressHistoryTypeMethod", EnumViewConverter.GetEnumFileLabel(this._stressHistoryTypeMethod));
            xStrength.Item("stressHistoryTypeSelectedIndex", this.stressHistoryTypeSelectedIndex);
            xStrength.Item("isMaxShear", this._isMaxShear);
            xStrength.Item("MaxShear", this._maxShear);
            xStrength.Item("Constant", this._constant);
            xStrength.Item("isMaterialDependentVerticalStress", this._isMaterialDependentVerticalStress);

            // Each row becomes a one_data_point child under DataPoints; the material factors
            // follow under their own node with the same child name.
            XObjectElement dataPointsNode = new XObjectElement("DataPoints", typeof(ObservableCollection<SHANSEPPoints>));
            foreach (var c in this.DataPoints)
            {
                dataPointsNode.Add(c.toXML(new XObjectElement("one_data_point", c.GetType()), xDoc));
            }
            xStrength.Add(dataPointsNode);

            XObjectElement vertStressNode = new XObjectElement("MaterialStressDataPoints", typeof(ObservableCollection<MaterialVerticalStressPoints>));
            foreach (var vs in this.MaterialStressDataPoints)
            {
                vertStressNode.Add(vs.toXML(new XObjectElement("one_data_point", vs.GetType()), xDoc));
            }
            xStrength.Add(vertStressNode);
            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            //do from the base class, then handle child nodes
            base.fromXML(xStrength, xDoc);
            // Scalars load straight into the fields, so no change events fire; each missing item
            // keeps the value it had.
            _shansep_a = xStrength.Item("SHANSEP_a", _shansep_a);
            _shansep_s = xStrength.Item("SHANSEP_s", _shansep_s);
            _shansep_m = xStrength.Item("SHANSEP_m", _shansep_m);
            // A missing label falls back to the current value's label, so the enum is left
            // unchanged.
            string stressHistTypeString = xStrength.Item("stressHistoryType", EnumViewConverter.GetEnumFileLabel(_stressHistoryType));
            _stressHistoryType = (eStressHistoryType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(eStressHistoryType), stressHistTypeString);
            stressHistTypeString = xStrength.Item("stressHistoryTypeMethod", EnumViewConverter.GetEnumFileLabel(this._stressHistoryTypeMethod));
            this._stressHistoryTypeMethod = (eStressHistoryTypeMethod)EnumViewConverter.GetEnumValueFromFileLabel(typeof(eStressHistoryTypeMethod), stressHistTypeString);
            this._stressHistoryTypeSelectedIndex = xStrength.Item("stressHistoryTypeSelectedIndex", this._stressHistoryTypeSelectedIndex);
            this._isMaxShear = xStrength.Item("isMaxShear", this._isMaxShear);
            this._maxShear = xStrength.Item("MaxShear", this._maxShear);
            this._constant = xStrength.Item("Constant", this._constant);
            this._isMaterialDependentVerticalStress = xStrength.Item("isMaterialDependentVerticalStress", this._isMaterialDependentVerticalStress);
            // The result of ObjectElement is checked against null and against xStrength itself,
            // and either case counts as having no DataPoints node.
            XObjectElement c1_node = xStrength.ObjectElement("DataPoints");
            // Cleared before reading, so a file without rows leaves the list empty rather than
            // holding the ten rows that restoreDefaults adds.
            _dataPoints.Clear();
            if ((c1_node != null) && (!c1_node.Equals(xStrength)))
            {
                foreach (var c in c1_node.ObjectElements())
                {
                    var point = new SHANSEPPoints();
                    point.fromXML(c, xDoc);
                    _dataPoints.Add(point);
                }
            }

            // Same pattern for the material factors: the list is emptied first and refilled only
            // from a real child node.
            _materialStressDataPoints.Clear();
            XObjectElement c2_node = xStrength.ObjectElement("MaterialStressDataPoints");
            if ((c2_node != null) && (!c2_node.Equals(xStrength)))
            {
                foreach (var c in c2_node.ObjectElements())
                {
                    var point = new MaterialVerticalStressPoints();
                    point.fromXML(c, xDoc);
                    _materialStressDataPoints.Add(point);
                }
            }
            
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // A and MaxShear are rescaled through their setters. Then every row and every material
            // entry converts itself, and the material entries' ConvertToUnit does nothing.
            base.ConvertToUnit(oldUnit, newUnit);
            SHANSEP_a = Units.SpecialConversions(_shansep_a, oldUnit, newUnit, Unit.UnitType.STRESS, 3);
            MaxShear = Units.SpecialConversions(_maxShear, oldUnit, newUnit, Unit.UnitType.FORCE_PER_AREA, 3);
            foreach (var v in _dataPoints)
            {
                v.ConvertToUnit(oldUnit, newUnit);
            }
            foreach (var m in _materialStressDataPoints)
            {
                m.ConvertToUnit(oldUnit, newUnit);
            }
        }
        #endregion

        /// <summary>
        /// True once any method other than NONE is chosen; restoreDefaults sets NONE, so a freshly
        /// reset model returns false.
        /// </summary>
        public bool IsStressHistoryFunctionDefined()
        {
            return (stressHistoryTypeMethod != eStressHistoryTypeMethod.NONE);
        }

        /// <summary>
        /// Also picks the first AllowedEntries column: Elevation for
        /// EFFECTIVE_STRESS_AS_FUNCTION_OF_ELEV, and Depth for every other value.
        /// </summary>
        public eStressHistoryTypeMethod stressHistoryTypeMethod
        {
            get { return _stressHistoryTypeMethod; }
            set
            {
                if (_stressHistoryTypeMethod != value)
                {
                    // Same event shape as stressHistoryType: the old value as a double of its
                    // integer value, and the new value as the enum.
                    double tmp = (int)_stressHistoryTypeMethod;
                    _stressHistoryTypeMethod = value;

                    RaisePropertyChanged("stressHistoryTypeMethod", tmp, value);
                }
            }
        }

        public double Constant
        {
            get { return _constant; }
            set
            {
                if (_constant != value)
                {
                    double tmp = _constant;
                    _constant = value;

                    RaisePropertyChanged("Constant", tmp, value);
                }
            }
        }

        /// <summary>
        /// Replaces the whole collection without an equality check, so even reassigning the same
        /// list raises a change event, and that event carries no old or new value.
        /// </summary>
        public ObservableCollection<MaterialVerticalStressPoints> MaterialStressDataPoints
        {
            get { return _materialStressDataPoints; }
            set
            {
                _materialStressDataPoints = value;
                RaisePropertyChanged("MaterialStressDataPoints");
            }
        }

        /// <summary>
        /// Same replacement and event behaviour as MaterialStressDataPoints.
        /// </summary>
        public DelayedObservableCollection<SHANSEPPoints> DataPoints
        {
            get { return _dataPoints; }
            set
            {
                _dataPoints = value;
                RaisePropertyChanged("DataPoints");
            }
        }

        public List<string> AllowedEntries
        {
            // Rebuilds the column list on each read from the two settings. Worked example:
            // EFFECTIVE_STRESS_AS_FUNCTION_OF_ELEV with UNIFORM_OCR_RATIO adds the Elevation and
            // OverconsolidationRatio entries, while NONE with any other history type adds Depth
            // and Pc.
            get
            {
                // The same list object is cleared and returned each time, so a list obtained
                // earlier changes on the next read.
                _allowedEntries.Clear();
                string str;
                if (_stressHistoryTypeMethod == eStressHistoryTypeMethod.EFFECTIVE_STRESS_AS_FUNCTION_OF_ELEV)
                {
                    str = "Elevation";
                    _allowedEntries.AddDisplayNameToList(typeof(SHANSEPPoints), str);
                }
                else
                {
                    str = "Depth";
                    _allowedEntries.AddDisplayNameToList(typeof(SHANSEPPoints), str);
                }

                if (_stressHistoryType == eStressHistoryType.UNIFORM_OCR_RATIO)
                {
                    str = "OverconsolidationRatio";
                    _allowedEntries.AddDisplayNameToList(typeof(SHANSEPPoints), str);
                }
                else
                {
                    str = "Pc";
                    _allowedEntries.AddDisplayNameToList(typeof(SHANSEPPoints), str);
                }

                return _allowedEntries;
            }
            set
            {
                // A list assigned here becomes the buffer, but the next get clears it and refills
                // it from the settings.
                _allowedEntries = value;
            }
        }
    }
}
