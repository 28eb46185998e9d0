/*
 * Models a material whose strength combines drained and undrained parameters.
 * DrainedUndrainedStrength holds Cu, a c'/Cu ratio, Phi and a depth flag, and owns one
 * DrainedStrength and one UndrainedStrength that carry the depth- or datum-dependent variants.
 * Cloning, copying, defaults, XML and unit conversion each handle the outer fields first, after
 * the base class where they call it, and then pass the work on to both owned objects. buildTree
 * uses the depth flag to choose what the editor shows: the flat Cu, ratio and Phi trio, or the two
 * sub-objects' own trees. Property setters raise a change event only when the value actually
 * changes, while copyFrom and fromXML write backing fields and raise none.
 */
using System;
using System.ComponentModel;

using RFC;

namespace Slide3
{
    public class DrainedUndrainedStrength : strength
    {
        /// <summary>
        /// Backing fields for the public properties below. copyFrom and fromXML assign these
        /// directly, so those two paths bypass change notification.
        /// </summary>
        double _cu;
        double _c_cu_ratio;
        double _phi;
        bool is_cohesion_varies_with_depth;

        /// <summary>
        /// Owned sub-objects. initialize creates them, and only internal_clone or the property
        /// setters replace them. copyFrom and fromXML update them in place.
        /// </summary>
        DrainedStrength _drainedStrength;
        UndrainedStrength _undrainedStrength;


        /// <summary>
        /// The sub-objects are created only after the base constructor returns. Until then
        /// drainedStrength and undrainedStrength are null.
        /// </summary>
        public DrainedUndrainedStrength(MaterialData m) : base(m)
        {
            initialize();
        }

        private void initialize()
        {
            // Assigned through the setters, so each assignment raises a change event going from
            // null to the new instance.
            drainedStrength = new DrainedStrength();
            undrainedStrength = new UndrainedStrength();
        }

        /// <summary>
        /// Builds a deep copy for material m. The constructor makes fresh sub-objects, the
        /// initializer sets the scalars through their setters, and then it replaces both
        /// sub-objects with clones. The copy therefore shares no DrainedStrength or
        /// UndrainedStrength instance with this one.
        /// </summary>
        public override strength internal_clone(MaterialData m)
        {
            return new DrainedUndrainedStrength(m)
            {
                Cu = this.Cu,
                C_Cu_Ratio = this.C_Cu_Ratio,
                Phi = this.Phi,
                isCohesionVariesWithDepth = this.isCohesionVariesWithDepth,
                drainedStrength = this.drainedStrength.clone(),
                undrainedStrength = this.undrainedStrength.clone()
            };
        }
        /// <summary>
        /// Copies temp's values into this instance only when temp is a DrainedUndrainedStrength;
        /// any other strength type leaves this object untouched. The existing sub-objects keep
        /// their identity and take temp's values through their own copyFrom, so anything holding a
        /// reference to them sees the new values.
        /// </summary>
        public override void copyFrom(strength temp)
        {
            if (temp is DrainedUndrainedStrength t)
            {
                _cu = t._cu;
                _c_cu_ratio = t._c_cu_ratio;
                _phi = t._phi;
                is_cohesion_varies_with_depth = t.is_cohesion_varies_with_depth;

                drainedStrength.copyFrom(t.drainedStrength);
                undrainedStrength.copyFrom(t.undrainedStrength);

            }
        }

        /// <summary>
        /// Resets the base class first, then sets the outer values through their setters, which
        /// raises events for any that change. Last, it resets both sub-objects using the same
        /// units, so all three objects agree on the unit system.
        /// </summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);

            isCohesionVariesWithDepth = false;
            Cu = units.convert_pressure(0.01, 4);
            C_Cu_Ratio = 0.1;
            Phi = 30.0;
            drainedStrength.restoreDefaults(units);
            undrainedStrength.restoreDefaults(units);
        }

        #region serialization



        /// <summary>
        /// Writes the base fields, a strength_type label marking the drained/undrained model, the
        /// four scalars, and then two child elements: UndrainedStrength followed by
        /// DrainedStrength. It returns the same element it was given.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);

            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.DRAINED_UNDRAINED));

            xStrength.Item("Cu", _cu);
            xStrength.Item("C_Cu_Ratio", _c_cu_ratio);
            xStrength.Item("Phi", _phi);

            xStrength.Item("isCohesionVariesWithDepth", is_cohesion_varies_with_depth);

            // Each child element is created here and filled with flat items by the sub-object's
            // toXML. fromXML finds these children again by the same names, so renaming one side
            // breaks loading.
            xStrength.Add(_undrainedStrength.toXML(new XObjectElement("UndrainedStrength", typeof(UndrainedStrength)), xDoc));
            xStrength.Add(_drainedStrength.toXML(new XObjectElement("DrainedStrength", typeof(DrainedStrength)), xDoc));

            return xStrength;
        }
        /// <summary>
        /// Reads each scalar by key, passing the current value as the default. Children are looked
        /// up by name, so their order in the file doesn't matter. If a child element is missing,
        /// the matching sub-object keeps its current values.
        /// </summary>
        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);

            _cu = xStrength.Item("Cu", _cu);
            _c_cu_ratio = xStrength.Item("C_Cu_Ratio", _c_cu_ratio);
            _phi = xStrength.Item("Phi", _phi);
            is_cohesion_varies_with_depth = xStrength.Item("isCohesionVariesWithDepth", is_cohesion_varies_with_depth);

            XObjectElement xundrained = xStrength.ObjectElement("UndrainedStrength");
            if (xundrained != null)
            {
                _undrainedStrength.fromXML(xundrained, xDoc);
            }
            XObjectElement xdrained = xStrength.ObjectElement("DrainedStrength");
            if (xdrained != null)
            {
                _drainedStrength.fromXML(xdrained, xDoc);
            }

        }
        #endregion

        #region tree building
        /// <summary>
        /// Adds nodes only when proj is a SlideProject; for any other project the returned tree
        /// holds this object but no nodes. Everything except the sub-object trees goes under one
        /// Strength section node.
        /// </summary>
        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject p = proj as SlideProject;
            RFCPropertyTree result = new RFCPropertyTree(this);

            if (p != null)
            {
                int sidStrength = result.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.is_section);

                result.AddNodeAsChild(sidStrength, "isCohesionVariesWithDepth", eRFCPropertyTreeFilters.none);
                
                // With the flag on, Cu, C_Cu_Ratio and Phi are hidden, and the Undrained Strength
                // and Drained Strength trees are attached to the root rather than to the Strength
                // section. For example, flag on with isTensile false gives a section with only
                // isCohesionVariesWithDepth and isTensile, plus the two subtrees.
                if (isCohesionVariesWithDepth)
                {
                    result.AddSubTreeToRoot(undrainedStrength.buildTree(proj));
                    result.AddSubTreeToRoot(drainedStrength.buildTree(proj));
                }
                else
                {
                    // Flat parameters are shown only while the flag is off. Their values are still
                    // stored and saved while hidden.
                    result.AddNodeAsChild(sidStrength, "Cu", eRFCPropertyTreeFilters.none);
                    result.AddNodeAsChild(sidStrength, "C_Cu_Ratio", eRFCPropertyTreeFilters.none);
                    result.AddNodeAsChild(sidStrength, "Phi", eRFCPropertyTreeFilters.none);
                }

                // The isTensile node always appears; TensileStrength is added only while isTensile
                // is true.
                result.AddNodeAsChild(sidStrength, "isTensile", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.read_only));
                if (isTensile)
                {
                    result.AddNodeAsChild(sidStrength, "TensileStrength", eRFCPropertyTreeFilters.none);
                }

            }

            return result;
        }
        #endregion

        #region unit conversion
        /// <summary>
        /// Runs the base conversion first. At this level only Cu is rescaled, as an F_PER_L2
        /// quantity; C_Cu_Ratio is dimensionless and Phi is left as it is. Each sub-object then
        /// converts its own fields.
        /// </summary>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);

            // Assigned through the setter, so a change in value raises a Cu event.
            this.Cu = Units.SpecialConversions(_cu, oldUnit, newUnit, Unit.QUANTITY.F_PER_L2, 3);
            this.drainedStrength.ConvertToUnit(oldUnit, newUnit);
            this.undrainedStrength.ConvertToUnit(oldUnit, newUnit);
        }
        #endregion

        #region properties

        /// <summary>
        /// The [0,inf) range is editor metadata only and the setter accepts any value. Like every
        /// setter in this file, it raises RaisePropertyChanged with the old and new values only
        /// when they differ. Because NaN never equals itself, assigning NaN always raises.
        /// </summary>
        [SearchableProperty(true,true)]
        [StatisticalProperty]
        [DisplayProperty("Cu", "[0,inf)", Unit.QUANTITY.PRES, "Cu")]
        public double Cu
        {
            get { return _cu; }
            set
            {
                if (_cu != value)
                {
                    var old = _cu;
                    _cu = value;
                    RaisePropertyChanged("Cu", old, value);
                }
            }
        }

        /// <summary>
        /// Dimensionless, so ConvertToUnit never touches it.
        /// </summary>
        [DisplayName("c'/Cu Ratio")]
        [SearchableProperty(true, true)]
        [StatisticalProperty]
        [DisplayProperty("c'/Cu Ratio", "[0,inf)", Unit.QUANTITY.DIMENSIONLESS, "C_Cu_Ratio")]
        public double C_Cu_Ratio
        {
            get { return _c_cu_ratio; }
            set
            {
                if (_c_cu_ratio != value)
                {
                    var old = _c_cu_ratio;
                    _c_cu_ratio = value;
                    RaisePropertyChanged("C_Cu_Ratio", old, value);
                }
            }
        }

        /// <summary>
        /// The [0,90) range is not enforced here, and unit conversion at this level leaves the
        /// value unchanged.
        /// </summary>
        [SearchableProperty(true, true)]
        [StatisticalProperty]
        [DisplayProperty("Phi", "[0,90)", Unit.QUANTITY.SLIDE_ANGLE, "Phi")]
        public double Phi
        {
            get { return _phi; }
            set
            {
                if (_phi != value)
                {
                    var old = _phi;
                    _phi = value;
                    RaisePropertyChanged("Phi", old, value);
                }
            }
        }

        /// <summary>
        /// Switches buildTree between the flat Cu/C_Cu_Ratio/Phi nodes and the two sub-object
        /// trees. Changing it clears nothing, so values on the hidden side survive a round trip of
        /// the flag.
        /// </summary>
        [DisplayProperty("Cohesion varies with depth", "isCohesionVariesWithDepth")]
        [ResettingProperty()]
        public bool isCohesionVariesWithDepth
        {
            get { return is_cohesion_varies_with_depth; }
            set
            {
                if (is_cohesion_varies_with_depth != value)
                {
                    var old = is_cohesion_varies_with_depth;
                    is_cohesion_varies_with_depth = value;
                    RaisePropertyChanged("isCohesionVariesWithDepth", old, value);
                }
            }
        }

        /// <summary>
        /// The setter compares references: assigning the same instance raises nothing, while an
        /// equal but distinct clone raises an event.
        /// </summary>
        public DrainedStrength drainedStrength
        {
            get { return _drainedStrength; }
            set
            {
                if (_drainedStrength != value)
                {
                    var old = _drainedStrength;
                    _drainedStrength = value;
                    RaisePropertyChanged("drainedStrength", old, value);
                }
            }
        }
        public UndrainedStrength undrainedStrength
        {
            get { return _undrainedStrength; }
            set
            {
                if (_undrainedStrength != value)
                {
                    var old = _undrainedStrength;
                    _undrainedStrength = value;
                    RaisePropertyChanged("undrainedStrength", old, value);
                }
            }
        }

        /// <summary>
        /// LaTeX expression for this model, with shear strength as a function of c', phi' and Cu.
        /// </summary>
        public override string Formula
        {
            get { return "\\tau = f\\left(c',\\phi',Cu\\right)"; }
        }

        #endregion
    }

    /// <summary>
    /// Drained parameters shown when the outer depth flag is on. cohesionType decides which of c',
    /// the c'/Cu ratio, the c' change and the datum buildTree shows. Phi is always shown.
    /// </summary>
    public class DrainedStrength : PropertyChangedRaiser, IXMLConvertible, IRFCProperty
    {
        MaterialData.CohesionType _cohesionType;
        double _cPrime;
        double _cPrimeCuRatio;
        double _cPrimeChange;
        double _datum;
        double _phi;

        /// <summary>
        /// Leaves every field at its default: zeros, and the enum's zero value for cohesionType,
        /// until restoreDefaults, copyFrom or fromXML runs.
        /// </summary>
        public DrainedStrength()
        {
        }
        /// <summary>
        /// Copies all six values into a fresh instance through the setters. The result is fully
        /// independent because every field is a value type.
        /// </summary>
        public DrainedStrength clone()
        {
            return new DrainedStrength()
            {
                cohesionType = this.cohesionType,
                CPrime = this.CPrime,
                CPrimeCuRatio = this.CPrimeCuRatio,
                CPrimeChange = this.CPrimeChange,
                Datum = this.Datum,
                Phi = this.Phi
            };
        }
        /// <summary>
        /// Copies all six fields directly and raises no change events. temp must not be null.
        /// </summary>
        public void copyFrom(DrainedStrength temp)
        {
            _cohesionType = temp._cohesionType;
            _cPrime = temp._cPrime;
            _cPrimeChange = temp._cPrimeChange;
            _cPrimeCuRatio = temp._cPrimeCuRatio;
            _datum = temp._datum;
            _phi = temp._phi;
        }

        /// <summary>
        /// Sets cohesionType last, to UNDRAINED, so a fresh tree shows the c'/Cu ratio and Phi
        /// rather than c'. CPrime and CPrimeChange still get values for when the type is switched.
        /// </summary>
        public void restoreDefaults(Units units)
        {
            CPrime = units.convert_pressure(0.001, 4);
            CPrimeChange = units.convert_pressure(0.001, 4);
            Datum = 0.0;
            CPrimeCuRatio = 0.1;
            Phi = 30.0;
            cohesionType = MaterialData.CohesionType.UNDRAINED;
        }

        #region serialization


        /// <summary>
        /// Writes flat items into whatever element the caller created, so the element's name is
        /// chosen outside. cohesionType is stored as its file label, not its numeric value.
        /// </summary>
        public virtual XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            xStrength.Item("cohesionType", EnumViewConverter.GetEnumFileLabel(_cohesionType));
            xStrength.Item("CPrime", _cPrime);
            xStrength.Item("CPrimeChange", _cPrimeChange);
            xStrength.Item("Datum", _datum);
            xStrength.Item("CPrimeCuRatio", _cPrimeCuRatio);
            xStrength.Item("Phi", _phi);
            return xStrength;
        }

        /// <summary>
        /// The cohesion label defaults to the current value's label, so a missing entry maps back
        /// to the current type. The label is then turned back into the enum.
        /// </summary>
        public virtual void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            string cohesionString = xStrength.Item("cohesionType", EnumViewConverter.GetEnumFileLabel(_cohesionType));
            _cohesionType = (MaterialData.CohesionType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(MaterialData.CohesionType), cohesionString);
            _cPrime = xStrength.Item("CPrime", _cPrime);
            _cPrimeChange = xStrength.Item("CPrimeChange", _cPrimeChange);
            _datum = xStrength.Item("Datum", _datum);
            _cPrimeCuRatio = xStrength.Item("CPrimeCuRatio", _cPrimeCuRatio);
            _phi = xStrength.Item("Phi", _phi);

        }
        #endregion

        #region unit conversion
        /// <summary>
        /// Converts c' as a pressure, c' change as pressure per length, and Datum as a length.
        /// CPrimeCuRatio, Phi and cohesionType are left unchanged.
        /// </summary>
        public virtual void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            this.CPrime = Units.SpecialConversions(_cPrime, oldUnit, newUnit, Unit.QUANTITY.F_PER_L2, 3);
            this.CPrimeChange = Units.SpecialConversions(_cPrimeChange, oldUnit, newUnit, Unit.QUANTITY.F_DIV_L2_div_L, 3);
            this.Datum = Units.SpecialConversions(_datum, oldUnit, newUnit, Unit.QUANTITY.L, 3);
        }
        #endregion

        #region tree building
        /// <summary>
        /// proj is not used, and the tree is built for any project type. cohesionType always
        /// appears under the Drained Strength node. For example, DATUM yields cohesionType, CPrime,
        /// Phi, CPrimeChange and Datum, while UNDRAINED yields cohesionType, CPrimeCuRatio and Phi.
        /// </summary>
        public RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree result = new RFCPropertyTree(this);

            int tid = result.AddNodeToRoot("Drained Strength",
                new RFCPropertyNotFilter(eRFCPropertyTreeFilters.read_only));

            result.AddNodeAsChild(tid, "cohesionType",
              new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));

            if (cohesionType == MaterialData.CohesionType.UNDRAINED)
            {
                result.AddNodeAsChild(tid, "CPrimeCuRatio",
                 new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                result.AddNodeAsChild(tid, "Phi",
                 new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
            }
            else
            {
                result.AddNodeAsChild(tid, "CPrime",
                 new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                result.AddNodeAsChild(tid, "Phi",
                 new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));

                // Any type other than DEPTH or DATUM matches no case, so it shows only CPrime and
                // Phi.
                switch (cohesionType)
                {
                    case MaterialData.CohesionType.DEPTH:
                        result.AddNodeAsChild(tid, "CPrimeChange",
                      new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                        break;
                    case MaterialData.CohesionType.DATUM:
                        result.AddNodeAsChild(tid, "CPrimeChange",
                      new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                        result.AddNodeAsChild(tid, "Datum",
                      new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                        break;
                }
            }
            return result;
        }
        #endregion

        #region properties

        /// <summary>
        /// The combo offers every CohesionType value here, unlike UndrainedStrength, which offers
        /// CohesionTypeLimited.
        /// </summary>
        [DisplayProperty("Cohesion Type", "cohesionType")]
        [ComboProperty(typeof(MaterialData.CohesionType))]
        [ResettingProperty()]
        public MaterialData.CohesionType cohesionType
        {
            get { return _cohesionType; }
            set
            {
                if (_cohesionType != value)
                {
                    var old = _cohesionType;
                    _cohesionType = value;
                    RaisePropertyChanged("cohesionType", old, value);
                }
            }
        }

        [DisplayProperty("c'", "[0,inf)", Unit.QUANTITY.PRES, "CPrime")]
        public double CPrime
        {
            get { return _cPrime; }
            set
            {
                if (_cPrime != value)
                {
                    var old = _cPrime;
                    _cPrime = value;
                    RaisePropertyChanged("CPrime", old, value);
                }
            }
        }
        [DisplayProperty("c'/Cu Ratio", "[0,inf)", Unit.QUANTITY.DIMENSIONLESS, "CPrimeCuRatio")]
        public double CPrimeCuRatio
        {
            get { return _cPrimeCuRatio; }
            set
            {
                if (_cPrimeCuRatio != value)
                {
                    var old = _cPrimeCuRatio;
                    _cPrimeCuRatio = value;
                    RaisePropertyChanged("CPrimeCuRatio", old, value);
                }
            }
        }

        /// <summary>
        /// Unlike c', its range allows negative values.
        /// </summary>
        [DisplayProperty("c' Change", "(-inf,inf)", Unit.QUANTITY.PRES_PER_L, "CPrimeChange")]
        public double CPrimeChange
        {
            get { return _cPrimeChange; }
            set
            {
                if (_cPrimeChange != value)
                {
                    var old = _cPrimeChange;
                    _cPrimeChange = value;
                    RaisePropertyChanged("CPrimeChange", old, value);
                }
            }
        }

        [DisplayProperty("Datum", "(-inf,inf)", Unit.QUANTITY.L, "Datum")]
        public double Datum
        {
            get { return _datum; }
            set
            {
                if (_datum != value)
                {
                    var old = _datum;
                    _datum = value;
                    RaisePropertyChanged("Datum", old, value);
                }
            }
        }

        [DisplayProperty("Phi", "[0,90)", Unit.QUANTITY.SLIDE_ANGLE, "Phi")]
        public double Phi
        {
            get { return _phi; }
            set
            {
                if (_phi != value)
                {
                    var old = _phi;
                    _phi = value;
                    RaisePropertyChanged("Phi", old, value);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Undrained parameters shown when the outer depth flag is on: a base Cu, its rate of change,
    /// an optional cutoff and a datum. cohesionType and IsCutoff decide which of these the editor
    /// shows.
    /// </summary>
    public class UndrainedStrength : PropertyChangedRaiser, IXMLConvertible, IRFCProperty
    {
        MaterialData.CohesionType _cohesionType;
        double _cu;
        double _cuChange;
        bool _isCutoff;
        double _cutoff;
        double _datum;


        public UndrainedStrength()
        {
        }
        /// <summary>
        /// Copies all six values through the setters into a fresh, fully independent instance.
        /// </summary>
        public UndrainedStrength clone()
        {
            return new UndrainedStrength()
            {
                cohesionType = this.cohesionType,
                Cu = this.Cu,
                CuChange = this.CuChange,
                IsCutoff = this.IsCutoff,
                Cutoff = this.Cutoff,
                Datum = this.Datum
            };
        }

        /// <summary>
        /// Copies all six fields directly, raising no events. temp must not be null.
        /// </summary>
        public void copyFrom(UndrainedStrength temp)
        {
            _cohesionType = temp._cohesionType;
            _cu = temp._cu;
            _cuChange = temp._cuChange;
            _isCutoff = temp._isCutoff;
            _cutoff = temp._cutoff;
            _datum = temp._datum;
        }

        /// <summary>
        /// Defaults to DEPTH with the cutoff off, so a fresh tree shows cohesionType, Cu, CuChange
        /// and IsCutoff. Cutoff still gets a value but stays hidden until IsCutoff is set.
        /// </summary>
        public void restoreDefaults(Units units)
        {
            Cu = units.convert_pressure(0.01, 4);
            CuChange = units.convert_pressure(0.001, 4);
            Cutoff = units.convert_pressure(0.01, 4);
            Datum = 0.0;
            IsCutoff = false;
            cohesionType = MaterialData.CohesionType.DEPTH;
        }

        #region serialization


        /// <summary>
        /// Writes flat items into the caller's element, storing cohesionType as its file label.
        /// </summary>
        public virtual XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            xStrength.Item("cohesionType", EnumViewConverter.GetEnumFileLabel(_cohesionType));
            xStrength.Item("Cu", _cu);
            xStrength.Item("CuChange", _cuChange);
            xStrength.Item("IsCutoff", _isCutoff);
            xStrength.Item("Cutoff", _cutoff);
            xStrength.Item("Datum", _datum);
            return xStrength;
        }

        /// <summary>
        /// Each value, including the cohesion label, is read with its current value as the default.
        /// </summary>
        public virtual void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            string cohesionString = xStrength.Item("cohesionType", EnumViewConverter.GetEnumFileLabel(_cohesionType));
            _cohesionType = (MaterialData.CohesionType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(MaterialData.CohesionType), cohesionString);
            _cu = xStrength.Item("Cu", _cu);
            _cuChange = xStrength.Item("CuChange", _cuChange);
            _isCutoff = xStrength.Item("IsCutoff", _isCutoff);
            _cutoff = xStrength.Item("Cutoff", _cutoff);
            _datum = xStrength.Item("Datum", _datum);

        }
        #endregion

        #region unit conversion
        /// <summary>
        /// Converts Cu and Cutoff as pressures, CuChange as pressure per length, and Datum as a
        /// length. IsCutoff and cohesionType are unit-free.
        /// </summary>
        public virtual void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            this.Cu = Units.SpecialConversions(_cu, oldUnit, newUnit, Unit.QUANTITY.F_PER_L2, 3);
            this.Cutoff = Units.SpecialConversions(_cutoff, oldUnit, newUnit, Unit.QUANTITY.F_PER_L2, 3);
            this.CuChange = Units.SpecialConversions(_cuChange, oldUnit, newUnit, Unit.QUANTITY.F_DIV_L2_div_L, 3);
            this.Datum = Units.SpecialConversions(_datum, oldUnit, newUnit, Unit.QUANTITY.L, 3);
        }
        #endregion

        #region tree building
        /// <summary>
        /// cohesionType and Cu always appear. DEPTH adds CuChange, IsCutoff and, when IsCutoff is
        /// set, Cutoff; DATUM adds the same nodes plus Datum. For example, DATUM with IsCutoff
        /// false yields cohesionType, Cu, CuChange, IsCutoff and Datum. Any other type shows only
        /// cohesionType and Cu.
        /// </summary>
        public RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree result = new RFCPropertyTree(this);

            int tid = result.AddNodeToRoot("Undrained Strength",
                new RFCPropertyNotFilter(eRFCPropertyTreeFilters.read_only));

            result.AddNodeAsChild(tid, "cohesionType",
              new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
            result.AddNodeAsChild(tid, "Cu",
              new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));

            switch (cohesionType)
            {
                case MaterialData.CohesionType.DEPTH:
                    result.AddNodeAsChild(tid, "CuChange",
                  new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                    result.AddNodeAsChild(tid, "IsCutoff",
                      new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                    if (IsCutoff)
                    {
                        result.AddNodeAsChild(tid, "Cutoff",
                        new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                    }
                    break;
                case MaterialData.CohesionType.DATUM:
                    result.AddNodeAsChild(tid, "CuChange",
                  new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                    result.AddNodeAsChild(tid, "IsCutoff",
                      new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                    if (IsCutoff)
                    {
                        result.AddNodeAsChild(tid, "Cutoff",
                       new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                    }
                    result.AddNodeAsChild(tid, "Datum",
                      new RFCPropertyFilter(eRFCPropertyTreeFilters.lib_editable, eRFCPropertyTreeFilters.user_editable));
                    break;
            }
            return result;
        }
        #endregion

        #region properties

        /// <summary>
        /// The editor combo lists CohesionTypeLimited, but the property stores a CohesionType, so
        /// code can still assign any value. buildTree handles only DEPTH and DATUM specially.
        /// </summary>
        [DisplayProperty("Cohesion Type", "cohesionType")]
        [ComboProperty(typeof(MaterialData.CohesionTypeLimited))]
        [ResettingProperty()]
        public MaterialData.CohesionType cohesionType
        {
            get { return _cohesionType; }
            set
            {
                if (_cohesionType != value)
                {
                    var old = _cohesionType;
                    _cohesionType = value;
                    RaisePropertyChanged("cohesionType", old, value);
                }
            }
        }

        [DisplayProperty("Cu", "[0,inf)", Unit.QUANTITY.PRES, "Cu")]
        public double Cu
        {
            get { return _cu; }
            set
            {
                if (_cu != value)
                {
                    var old = _cu;
                    _cu = value;
                    RaisePropertyChanged("Cu", old, value);
                }
            }
        }
        [DisplayProperty("Cu Change", "(-inf,inf)", Unit.QUANTITY.PRES_PER_L, "CuChange")]
        public double CuChange
        {
            get { return _cuChange; }
            set
            {
                if (_cuChange != value)
                {
                    var old = _cuChange;
                    _cuChange = value;
                    RaisePropertyChanged("CuChange", old, value);
                }
            }
        }

        /// <summary>
        /// Only controls whether Cutoff appears in the tree. Turning it off keeps the stored Cutoff
        /// value.
        /// </summary>
        [DisplayProperty("Use Cutoff", "IsCutoff")]
        [ResettingProperty()]
        public bool IsCutoff
        {
            get { return _isCutoff; }
            set
            {
                if (_isCutoff != value)
                {
                    var old = _isCutoff;
                    _isCutoff = value;
                    RaisePropertyChanged("IsCutoff", old, value);
                }
            }
        }
        /// <summary>
        /// The [0,inf) range is editor metadata and the setter does not check it.
        /// </summary>
        [DisplayProperty("Cutoff", "[0,inf)", Unit.QUANTITY.PRES, "Cutoff")]
        public double Cutoff
        {
            get { return _cutoff; }
            set
            {
                if (_cutoff != value)
                {
                    var old = _cutoff;
                    _cutoff = value;
                    RaisePropertyChanged("Cutoff", old, value);
                }
            }
        }

        [DisplayProperty("Datum", "(-inf,inf)", Unit.QUANTITY.L, "Datum")]
        public double Datum
        {
            get { return _datum; }
            set
            {
                if (_datum != value)
                {
                    var old = _datum;
                    _datum = value;
                    RaisePropertyChanged("Datum", old, value);
                }
            }
        }
        #endregion
    }
}
