/*
 * Models undrained strength with no friction, where shear strength comes from cohesion alone: a
 * constant value, a top value that changes with depth, or a datum value that changes with distance
 * from a datum elevation. One standard provider holds the cohesion number that Cohesion,
 * CohesionDepth and CohesionDatum all read and write. Each read of Cohesion rebinds it either to
 * block-model data or to that provider, depending on its metadata. restoreDefaults (or a Cohesion
 * assignment) must run before cloning or XML handling, because those dereference the cohesion
 * property and its metadata. Saving, loading and unit conversion act on the standard value and the
 * plain fields, not on block-model data.
 */
using RFC;
using RFC.BlockModel;
using RFC.PropertyDefinitions;
using Slide3.PropertyDefinitions;
using Slide3BlockModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Slide3
{
    public class UndrainedPhi0Strength : strength
    {
        #region Fields

        /// <summary>
        /// Holds the plain cohesion number. It is the backing value for CohesionDepth and
        /// CohesionDatum, and the provider Cohesion falls back to when block data is off.
        /// </summary>
        private StandardProvider<double> _cohesionStandardProvider = new StandardProvider<double>();

        #endregion Fields

        #region Constructors

        public UndrainedPhi0Strength(MaterialData m) : base(m)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Copies each setting onto a new instance bound to the given material. The clone gets its
        /// own cohesion property and standard provider, carrying this instance's values.
        /// </summary>
        public override strength internal_clone(MaterialData m)
        {
            var cloned = new UndrainedPhi0Strength(m);

            cloned.cohesionType = cohesionType;
            // Reading Cohesion here first rebinds the source's provider, and the clone then gets a
            // separate DynamicProperty built from it.
            cloned.Cohesion = new DynamicProperty<double>(Cohesion);
            cloned.IsCutoff = IsCutoff;
            cloned.Cutoff = Cutoff;
            cloned.CohesionChange = CohesionChange;
            cloned.Datum = Datum;

            // A fresh provider keeps the clone's standard cohesion independent, so editing one
            // instance does not change the other.
            cloned._cohesionStandardProvider = new StandardProvider<double>(_cohesionStandardProvider.Value);

            // First() requires a UseBlockModelParamMeta in both metadata lists, which
            // restoreDefaults supplies. This copies the block-model switch onto the clone.
            cloned.Cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = Cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;

            return cloned;
        }

        public override void restoreDefaults(RFC.Units units)
        {
            base.restoreDefaults(units);

            // Builds the cohesion property with four metadata entries: a description, a
            // block-model provider backed by hs, a check that the block-model parameter exists,
            // and the use-block-data switch, which starts off.
            Cohesion = new DynamicProperty<double>()
            {
                metaData = new List<MetaData>()
                {
                    new DescriptionMeta() { name = "Cohesion" },
                    new BlockModelProviderMeta(hs)
                    {
                    },
                    new BlockModelParamExistsMeta()
                    {
                        disabled = false,
                        blockModelParamExists = (disabled) => ((SlideProject)material.StagedProject).IsBlockModelParameterEnabled
                                                              (Slide3BlockModelDataTypeNamesSingleton.Instance.Cohesion, disabled)
                    },
                    new UseBlockModelParamMeta()
                    {
                        useBlockModelParam = false
                    }
                }
            };
            // The default cohesion of 0.001 is converted into the given units' pressure before it
            // is stored.
            _cohesionStandardProvider.SetUnderDefaultContext(units.convert_pressure(0.001, 4));
            // This binds the new property to the standard provider right away, before any read of
            // Cohesion rebinds it.
            Cohesion.UpdatedProvider(_cohesionStandardProvider);

            IsCutoff = false;
            // Cutoff gets the same converted default as cohesion, while IsCutoff is false, so it
            // is unused until switched on.
            Cutoff = units.convert_pressure(0.001, 4);
            CohesionChange = 0.0;
            Datum = 0.0;
            // cohesionType is set last, and its setter also raises a Formula change when the type
            // differs.
            cohesionType = MaterialData.CohesionType.CONSTANT;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.UNDRAINED));
            xStrength.Item("cohesionType", EnumViewConverter.GetEnumFileLabel(_cohesionType));
            // Only the standard value is saved, so a material reading from block data still stores
            // its plain cohesion number.
            xStrength.Item("Cohesion", _cohesionStandardProvider.Value);
            // This uses the field rather than the property, so saving does not trigger a provider
            // rebind.
            xStrength.Item("UseBlockModelCohesion", _cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            xStrength.Item("IsCutoff", _isCutoff);
            xStrength.Item("Cutoff", _cutoff);
            xStrength.Item("CohesionChange", _cohesionChange);
            xStrength.Item("Datum", _datum);
            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            // The current type's label is the fallback, so a missing item keeps the current type
            // once mapped back to the enum.
            var cohesionType = xStrength.Item("cohesionType", EnumViewConverter.GetEnumFileLabel(_cohesionType));
            _cohesionType = (MaterialData.CohesionType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(MaterialData.CohesionType), cohesionType);
            _cohesionStandardProvider.Value = xStrength.Item("Cohesion", _cohesionStandardProvider.Value);
            // The block-model switch is restored into the existing metadata, so _cohesion must
            // already have been built.
            _cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = xStrength.Item("UseBlockModelCohesion", _cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            // Fields are assigned directly, so loading raises no change events for these values.
            _isCutoff = xStrength.Item("IsCutoff", _isCutoff);
            _cutoff = xStrength.Item("Cutoff", _cutoff);
            _cohesionChange = xStrength.Item("CohesionChange", _cohesionChange);
            _datum = xStrength.Item("Datum", _datum);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject p = proj as SlideProject;
            RFCPropertyTree tree = new RFCPropertyTree(this);
            if (p != null)
            {
                //STRENGTH
                var strengthNode = tree.AddNodeToRoot("Strength");
                tree.AddNodeAsChild(strengthNode, "cohesionType", new RFCPropertyNotFilter(new eRFCPropertyTreeFilters[] { eRFCPropertyTreeFilters.ReadOnlyReadable }));

                // The cohesion type decides which nodes appear. For example, DEPTH with IsCutoff
                // false adds CohesionDepth, CohesionChange and IsCutoff, and Cutoff appears only
                // once IsCutoff is true. DATUM also adds Datum. Any other type adds no cohesion
                // nodes.
                switch (cohesionType)
                {
                    case MaterialData.CohesionType.CONSTANT:
                        tree.AddNodeAsChild(strengthNode, "Cohesion");
                        break;

                    case MaterialData.CohesionType.DEPTH:
                        tree.AddNodeAsChild(strengthNode, "CohesionDepth");
                        tree.AddNodeAsChild(strengthNode, "CohesionChange");
                        tree.AddNodeAsChild(strengthNode, "IsCutoff");
                        if (IsCutoff)
                        {
                            tree.AddNodeAsChild(strengthNode, "Cutoff");
                        }
                        break;

                    case MaterialData.CohesionType.DATUM:
                        tree.AddNodeAsChild(strengthNode, "Datum");
                        tree.AddNodeAsChild(strengthNode, "CohesionDatum");
                        tree.AddNodeAsChild(strengthNode, "CohesionChange");
                        tree.AddNodeAsChild(strengthNode, "IsCutoff");
                        if (IsCutoff)
                        {
                            tree.AddNodeAsChild(strengthNode, "Cutoff");
                        }
                        break;

                    default:
                        break;
                }
                tree.AddNodeAsChild(strengthNode, "isTensile", new RFCPropertyNotFilter(new eRFCPropertyTreeFilters[] { eRFCPropertyTreeFilters.ReadOnlyReadable }));
                if (isTensile)
                {
                    // TensileStrength is listed only when isTensile is true.
                    tree.AddNodeAsChild(strengthNode, "TensileStrength");
                }
            }
            return tree;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            // Writing the provider directly bypasses the property setters, so the change events
            // for the views of this value are raised by hand.
            _cohesionStandardProvider.Value = Units.SpecialConversions(_cohesionStandardProvider.Value, oldUnit, newUnit, Unit.UnitType.Pressure);
            RaisePropertyChanged("Cohesion");
            RaisePropertyChanged("CohesionChange");
            RaisePropertyChanged("CohesionDatum");
            // Each value is converted by its own unit type (pressure, length, pressure per length)
            // and assigned through its setter, so an event fires only if the value changes.
            Cutoff = Units.SpecialConversions(_cutoff, oldUnit, newUnit, Unit.UnitType.Pressure);
            Datum = Units.SpecialConversions(_datum, oldUnit, newUnit, Unit.UnitType.Length);
            CohesionChange = Units.SpecialConversions(_cohesionChange, oldUnit, newUnit, Unit.UnitType.Pressure_per_Length);
        }

        #endregion Methods

        #region Other

        private MaterialData.CohesionType _cohesionType;
        private double _cutoff;
        private bool _isCutoff;
        private double _datum;
        /// <summary>
        /// Stays null until restoreDefaults or the Cohesion setter assigns it. Clone, XML and the
        /// Cohesion getter dereference it.
        /// </summary>
        private DynamicProperty<double> _cohesion;
        private double _cohesionChange;

        [DisplayName("Cohesion Type")]
        [SearchableProperty]
        [ComboProperty(typeof(MaterialData.CohesionTypeLimited))]
        [ResettingProperty]
        [DisplayProperty("Cohesion Type", nameof(cohesionType))]
        public MaterialData.CohesionType cohesionType
        {
            get { return _cohesionType; }
            set
            {
                if (_cohesionType != value)
                {
                    var o = _cohesionType;
                    _cohesionType = value;
                    RaisePropertyChanged(nameof(cohesionType), o, value);
                    // The Formula text depends on the cohesion type, so a type change also signals
                    // a new formula.
                    RaisePropertyChanged(nameof(Formula));
                }
            }
        }

        [SearchableProperty]
        [DisplayProperty("Cutoff", "[0,inf)", Unit.UnitType.Pressure, nameof(Cutoff))]
        public double Cutoff
        {
            get { return _cutoff; }
            set
            {
                if (_cutoff != value)
                {
                    var o = _cutoff;
                    _cutoff = value;
                    RaisePropertyChanged(nameof(Cutoff), o, value);
                }
            }
        }

        [DisplayProperty("Use Cutoff", nameof(IsCutoff))]

        [ResettingProperty]
        public bool IsCutoff
        {
            // buildTree uses this to decide whether Cutoff is listed for DEPTH and DATUM.
            get { return _isCutoff; }
            set
            {
                if (_isCutoff != value)
                {
                    var o = _isCutoff;
                    _isCutoff = value;
                    RaisePropertyChanged(nameof(IsCutoff), o, value);
                }
            }
        }

        [SearchableProperty]
        [DisplayProperty("Datum", "(-inf,inf)", Unit.UnitType.Length, nameof(Datum))]
        public double Datum
        {
            get { return _datum; }
            set
            {
                if (_datum != value)
                {
                    var o = _datum;
                    _datum = value;
                    RaisePropertyChanged(nameof(Datum), o, value);
                }
            }
        }
        /// <summary>
        /// Returns the plain value even when Cohesion is currently reading block-model data.
        /// </summary>
        public double GetStandardCohesion()
        {
            return _cohesionStandardProvider.Value;
        }

        public void SetStandardCohesion(double val)
        {
            _cohesionStandardProvider.Value = val;
        }

        [SearchableProperty]
        [BlockModelProperty]
        [StatisticalProperty]
        [DisplayProperty("Cohesion", "[0,inf)", Unit.UnitType.Pressure, nameof(Cohesion))]
        public DynamicProperty<double> Cohesion
        {
            get
            {
                // Every read rebinds the provider. A provider built from the metadata is used when
                // UseBlockData says block data is active, otherwise the standard provider. A
                // change to the use-block switch therefore takes effect on the next read.
                if (BlockModelHelperFunctions.UseBlockData(_cohesion.metaData))
                {
                    _cohesion.UpdatedProvider(BlockModelHelperFunctions.BuildBlockModelDataProviderFromMeta(_cohesion.metaData));
                }
                else
                {
                    _cohesion.UpdatedProvider(_cohesionStandardProvider);
                }

                return _cohesion;
            }
            set
            {
                // The comparison is by reference, and all three cohesion views are notified
                // because they expose the same value.
                if (_cohesion != value)
                {
                    var o = _cohesion;
                    _cohesion = value;
                    RaisePropertyChanged(nameof(Cohesion), o, value);
                    RaisePropertyChanged(nameof(CohesionDepth), o, value);
                    RaisePropertyChanged(nameof(CohesionDatum), o, value);
                }
            }
        }

        [DisplayProperty("Cohesion Top", "[0,inf)", Unit.UnitType.Pressure, nameof(CohesionDepth))]
        [StatisticalProperty]
        public double CohesionDepth
        {
            // CohesionDepth and CohesionDatum are two labels for one stored number. For example,
            // setting CohesionDepth to 20 makes CohesionDatum read 20 as well.
            get { return GetStandardCohesion(); }
            set
            {
                if (GetStandardCohesion() != value)
                {
                    var o = GetStandardCohesion();
                    SetStandardCohesion(value);
                    RaisePropertyChanged(nameof(CohesionDepth), o, value);
                    RaisePropertyChanged(nameof(Cohesion), o, value);
                    RaisePropertyChanged(nameof(CohesionDatum), o, value);
                }
            }
        }

        [DisplayProperty("Cohesion Datum", "[0,inf)", Unit.UnitType.Pressure, nameof(CohesionDatum))]
        [StatisticalProperty]
        public double CohesionDatum
        {
            get { return GetStandardCohesion(); }
            set
            {
                if (GetStandardCohesion() != value)
                {
                    var o = GetStandardCohesion();
                    SetStandardCohesion(value);
                    RaisePropertyChanged(nameof(CohesionDatum), o, value);
                    RaisePropertyChanged(nameof(Cohesion), o, value);
                    RaisePropertyChanged(nameof(CohesionDepth), o, value);
                }
            }
        }

        [DisplayName("Cohesion Change")]
        [SearchableProperty]
        [StatisticalProperty]
        [DisplayProperty("Cohesion Change", "(-inf,inf)", Unit.UnitType.Pressure_per_Length, nameof(CohesionChange))]
        public double CohesionChange
        {
            get { return _cohesionChange; }
            set
            {
                if (_cohesionChange != value)
                {
                    var o = _cohesionChange;
                    _cohesionChange = value;
                    RaisePropertyChanged(nameof(CohesionChange), o, value);
                }
            }
        }

        public override string Formula
        {
            get
            {
                // For DEPTH with c_t = 10, δ_c = 2 and a point 3 units below y_t, the formula
                // gives τ = 10 + 3 × 2 = 16. DATUM works the same way, measured from y_d.
                switch (_cohesionType)
                {
                    case MaterialData.CohesionType.CONSTANT:
                        return @"\tau = c";

                    case MaterialData.CohesionType.DEPTH:
                        return @"\tau = c_{t} + \left(y_{t} - y\right)\delta_{c}";

                    case MaterialData.CohesionType.DATUM:
                        return @"\tau = c_{d} + \left(y_{d} - y\right)\delta_{c}";

                    default:
                        return "";
                }
            }
        }

        public override void UpdateBlockModelParametersDisabled()
        {
            // Without a Cohesion entry in the stats map, the parameter counts as not in use.
            bool isInUse = GetStatsMap().ContainsKey("Cohesion") ? GetStatsMap()["Cohesion"].isInUse : false;

            // The block-model option is disabled when the project has not enabled the cohesion
            // parameter, or when the statistics mark cohesion as in use.
            Cohesion.metaData.OfType<BlockModelParamExistsMeta>().First().disabled = !((SlideProject)material.StagedProject).IsBlockModelParameterEnabled
                                                              (Slide3BlockModelDataTypeNamesSingleton.Instance.Cohesion, false) | isInUse;
            Cohesion.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip = GetDisabledBlockModelTooltip((SlideProject)material.StagedProject,
                                                              Slide3BlockModelDataTypeNamesSingleton.Instance.Cohesion);
        }

        private BlockModelDataType<double> hs()
        {
            // This is a hard cast, so it throws if the material's project is not a SlideProject.
            SlideProject p = (SlideProject)material.StagedProject;

            // The result is null when the project has no temporary block-model strength function
            // or that function has no block model.
            var bm = p.TempBlockModelStrengthFunction?.BlockModelNew;

            return bm?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.Cohesion);
        }

        #endregion Other
    }
}
