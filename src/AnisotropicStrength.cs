/*
 * Holds the parameters of an anisotropic material strength model: two cohesion and friction-angle
 * pairs plus the dip and dip direction of plane 1. It keeps these in step with the property
 * editor, XML project files, unit changes and the block model. Cohesions and friction angles are
 * plain fields behind change-notifying properties. Dip and dip direction are DynamicProperty
 * objects whose provider is swapped on every read, between a constant StandardProvider and a
 * block-model provider, according to the UseBlockModelParamMeta flag in their metadata.
 * restoreDefaults builds that metadata; clone, toXML, fromXML and
 * UpdateBlockModelParametersDisabled fetch entries from it with First() and rely on it being
 * there.
 */
using EntityOperators;
using RFC;
using RFC.PropertyDefinitions;
using Slide3BlockModel;
using System.ComponentModel;
using System.Linq;

namespace Slide3
{
    public class AnisotropicStrength : strength
    {
        #region fields

        /// <summary>
        /// Backing values for the two strength pairs. The cohesions are in project pressure units
        /// and are the only values that ConvertToUnit rescales.
        /// </summary>
        private double _cohesion1;
        private double _phi1;
        private double _cohesion2;
        private double _phi2;
        /// <summary>
        /// Dip and dip direction wrappers. Their metadata decides which provider they expose, and
        /// the setters compare them by reference.
        /// </summary>
        private DynamicProperty<double> _dip;
        private DynamicProperty<double> _dipDirection;

        #endregion fields

        #region providers

        /// <summary>
        /// Constant-value providers that hold the user-entered dip and dip direction. toXML writes
        /// these values, not values read from the block model.
        /// </summary>
        private StandardProvider<double> _dipStandardProvider = new StandardProvider<double>();
        private StandardProvider<double> _dipDirectionStandardProvider = new StandardProvider<double>();

        #endregion providers

        #region constructor / copy

        public AnisotropicStrength(MaterialData m)
            : base(m)
        {
        }

        public override strength internal_clone(MaterialData m)
        {
            // Reading Dip first re-points the source's provider; the copy is then assigned through
            // the Dip setter. _dipStandardProvider is replaced by one holding the same constant,
            // so later edits to either object's standard dip stay separate.
            var str = new AnisotropicStrength(m)
            {
                Cohesion1 = Cohesion1,
                Cohesion2 = Cohesion2,
                Phi1 = Phi1,
                Phi2 = Phi2,
                Dip = new DynamicProperty<double>(Dip),
                _dipStandardProvider = new StandardProvider<double>(this._dipStandardProvider.Value)
            };
            // The clone gets its own dip and dip direction properties and providers; the
            // block-model switch lives in the metadata of the cloned property rather than in the
            // provider.
            str._dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = _dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
            // Same steps as for dip, done outside the initializer: copy the property, give the
            // clone its own constant provider, then copy the block-model flag so the clone starts
            // in the same mode as the source.
            str.DipDirection = new DynamicProperty<double>(DipDirection);
            str._dipDirectionStandardProvider = new StandardProvider<double>(this._dipDirectionStandardProvider.Value);
            str._dipDirection.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = _dipDirection.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;

            return str;
        }

        #endregion constructor / copy

        #region interface implement

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            // Default cohesions start from 0.001 converted into the project's pressure units by
            // convert_pressure; both friction angles default to 35.
            Cohesion1 = units.convert_pressure(0.001, 4);
            Cohesion2 = units.convert_pressure(0.001, 4);
            Phi1 = 35;
            Phi2 = 35;
            // Each dip property gets four metadata entries: a display name, a provider factory
            // that looks up the Dip block-model data type, a check whose lambda asks the project
            // whether the block-model Dip parameter is enabled, and the use-block-model flag,
            // which starts off.
            DynamicProperty<double> dip = new();
            dip.metaData = new(){
                new DescriptionMeta{name = "Dip"},
                new PropertyDefinitions.BlockModelProviderMeta(GetDipBlockModelDataType),
                new BlockModelParamExistsMeta(){disabled = false,
                 blockModelParamExists = disabled =>((material.StagedProject as SlideProject)!).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.Dip, disabled)},
                new UseBlockModelParamMeta(){useBlockModelParam = false}
                
            };
            this.Dip = dip;
            // The constant dip defaults to 0 and is attached as the active provider, so reads
            // return this constant until the flag is switched on.
            _dipStandardProvider.SetUnderDefaultContext(0);
            Dip.UpdatedProvider(_dipStandardProvider);
            // Dip direction is set up the same way with its own data-type name and a default of 0.
            DynamicProperty<double> dipDirection = new();
            dipDirection.metaData = new() {
                new DescriptionMeta{name = "Dip Direction"},
                new PropertyDefinitions.BlockModelProviderMeta(GetDipDirectionBlockModelDataType),
                new BlockModelParamExistsMeta(){disabled = false,
                 blockModelParamExists = disabled =>((material.StagedProject as SlideProject)!).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.DipDirection, disabled)},
                new UseBlockModelParamMeta(){useBlockModelParam = false}
            };
            this.DipDirection = dipDirection;
            _dipDirectionStandardProvider.SetUnderDefaultContext(0);
            DipDirection.UpdatedProvider(_dipDirectionStandardProvider);
        }

        /// <summary>
        /// Only the constant dip values and the use-block-model flags are stored; values taken from
        /// the block model are not written.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.ANISOTROPIC_STRENGTH));
            xStrength.Item("Cohesion1", _cohesion1);
            xStrength.Item("Cohesion2", _cohesion2);
            xStrength.Item("Phi1", _phi1);
            xStrength.Item("Phi2", _phi2);
            xStrength.Item("Dip", _dipStandardProvider.Value);
            xStrength.Item("UseBlockModelDip", _dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            xStrength.Item("DipDirection", _dipDirectionStandardProvider.Value);
            xStrength.Item("UseBlockModelDipDirection", _dipDirection.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            return xStrength;
        }

        /// <summary>
        /// Each read passes the current value as the fallback, so a key missing from the file
        /// leaves that value as it was. Fields are assigned directly and raise no change
        /// notifications, and the dip flags are written into existing metadata, which
        /// restoreDefaults must already have built.
        /// </summary>
        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            _cohesion1 = xStrength.Item("Cohesion1", _cohesion1);
            _cohesion2 = xStrength.Item("Cohesion2", _cohesion2);
            _phi1 = xStrength.Item("Phi1", _phi1);
            _phi2 = xStrength.Item("Phi2", _phi2);
            _dipStandardProvider.Value = xStrength.Item("Dip", _dipStandardProvider.Value);
            _dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = xStrength.Item("UseBlockModelDip", _dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            _dipDirectionStandardProvider.Value = xStrength.Item("DipDirection", _dipDirectionStandardProvider.Value);
            _dipDirection.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = xStrength.Item("UseBlockModelDipDirection", _dipDirection.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
        }

        /// <summary>
        /// Node names are property names of this object. For a project that is not a SlideProject
        /// the tree is returned with no nodes added.
        /// </summary>
        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject slideProj = proj as SlideProject;
            RFCPropertyTree tree = new RFCPropertyTree(this);
            if (slideProj != null)
            {
                // The Strength group carries the READONLY filter, while isTensile gets a
                // not-READONLY filter. TensileStrength is added only if isTensile is true when the
                // tree is built.
                int tenProp = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.READONLY);
                tree.AddNodeAsChild(tenProp, "Cohesion1" );
                tree.AddNodeAsChild(tenProp, "Phi1" );
                tree.AddNodeAsChild(tenProp, "Cohesion2" );
                tree.AddNodeAsChild(tenProp, "Phi2" );
                tree.AddNodeAsChild(tenProp, "Dip" );
                tree.AddNodeAsChild(tenProp, "DipDirection" );
                int isTensile = tree.AddNodeAsChild(tenProp, "isTensile", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.READONLY));
                if (this.isTensile)
                    tree.AddNodeAsChild(tenProp, "TensileStrength");
            }
            return tree;
        }

        /// <summary>
        /// Only the two cohesions are pressures; friction angles and dip angles keep their values.
        /// Assigning through the properties raises change events for values that change.
        /// </summary>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            Cohesion1 = Units.SpecialConversions(_cohesion1, oldUnit, newUnit, Unit.UnitType.PRESSURE);
            Cohesion2 = Units.SpecialConversions(_cohesion2, oldUnit, newUnit, Unit.UnitType.PRESSURE);
        }

        #endregion interface implement

        #region Properties

        /// <summary>
        /// The c1 parameter for this Strength.
        /// </summary>
        [DisplayName("Cohesion 1"),
         SearchableProperty(true),
         StatisticalProperty,
         DisplayProperty("Cohesion 1", "[0,inf)", Unit.UnitType.PRESSURE, "Cohesion1")]
        public double Cohesion1
        {
            get { return _cohesion1; }
            set
            {
                // A change is raised with the old and new value only when they differ by exact
                // comparison; for example, setting Cohesion1 from 5.0 to 5.0 raises nothing.
                if (_cohesion1 != value)
                {
                    double temp = _cohesion1;
                    _cohesion1 = value;
                    RaisePropertyChanged("Cohesion1", temp, value);
                }
            }
        }

        /// <summary>
        /// The phi1 parameter for this Strength.
        /// </summary>
        [DisplayName("Phi 1"),
         SearchableProperty(true),
         StatisticalProperty,
         DisplayProperty("Phi 1", "[0,90)", Unit.UnitType.ANGLE, "Phi1")]
        public double Phi1
        {
            get { return _phi1; }
            set
            {
                if (_phi1 != value)
                {
                    double temp = _phi1;
                    _phi1 = value;
                    RaisePropertyChanged("Phi1", temp, value);
                }
            }
        }

        /// <summary>
        /// The c2 parameter for this Strength.
        /// </summary>
        [DisplayName("Cohesion 2"),
         SearchableProperty(true),
         StatisticalProperty,
         DisplayProperty("Cohesion 2", "[0,inf)", Unit.UnitType.PRESSURE, "Cohesion2")]
        public double Cohesion2
        {
            get { return _cohesion2; }
            set
            {
                if (_cohesion2 != value)
                {
                    double temp = _cohesion2;
                    _cohesion2 = value;
                    RaisePropertyChanged("Cohesion2", temp, value);
                }
            }
        }

        /// <summary>
        /// The phi2 parameter for this Strength.
        /// </summary>
        [DisplayName("Phi 2"),
         SearchableProperty(true),
         StatisticalProperty,
         DisplayProperty("Phi 2", "[0,90)", Unit.UnitType.ANGLE, "Phi2")]
        public double Phi2
        {
            get { return _phi2; }
            set
            {
                if (_phi2 != value)
                {
                    double temp = _phi2;
                    _phi2 = value;
                    RaisePropertyChanged("Phi2", temp, value);
                }
            }
        }

        /// <summary>
        /// True when the project has a block-model strength function; the material's project is
        /// taken to be a SlideProject.
        /// </summary>
        public bool BlockModelExists => (material.StagedProject as SlideProject)!.TempBlockModelStrengthFunction != null;



        #region Dip

        /// <summary>
        /// GetStandardDip and SetStandardDip read and write the constant provider directly,
        /// ignoring the block-model flag and raising no property change.
        /// </summary>
        public double GetStandardDip()
        {
            return _dipStandardProvider.Value;
        }

        public void SetStandardDip(double val)
        {
            _dipStandardProvider.Value = val;
        }

        [
         SearchableProperty(true),
         StatisticalProperty,
         BlockModelProperty,
         DisplayProperty("Dip of Plane 1", "[-90,90]", Unit.UnitType.ANGLE, "Dip")
        ]
        public DynamicProperty<double> Dip
        {
            get
            {
                // Every read chooses the provider again from the metadata flag, so switching
                // UseBlockModelParam takes effect on the next read. In block-model mode a new
                // provider is built from the metadata on each read.
                if (PropertyDefinitions.BlockModelHelperFunctions.UseBlockData(_dip.metaData))
                {
                    _dip.UpdatedProvider(PropertyDefinitions.BlockModelHelperFunctions.BuildBlockModelDataProviderFromMeta(_dip.metaData));
                }
                else
                {
                    _dip.UpdatedProvider(_dipStandardProvider);
                }
                return _dip;
            }
            set
            {
                // Compared by reference: assigning the same wrapper raises nothing, while a new
                // wrapper with equal contents still raises a change.
                if (_dip != value)
                {
                    DynamicProperty<double> temp = _dip;
                    _dip = value;
                    RaisePropertyChanged("Dip", temp, value);
                }
            }
        }

        #endregion Dip

        #region DipDirection

        public double GetStandardDipDirection()
        {
            return _dipDirectionStandardProvider.Value;
        }

        public void SetStandardDipDirection(double val)
        {
            _dipDirectionStandardProvider.Value = val;
        }

        [DisplayName("Dip Direction"),
         SearchableProperty(true),
         StatisticalProperty,
         BlockModelProperty,
         DisplayProperty("Dip Direction of Plane 1", "[-360,360]", Unit.UnitType.ANGLE, "DipDirection")
        ]
        public DynamicProperty<double> DipDirection
        {
            get
            {
                // Same provider choice as Dip, driven by the dip direction metadata.
                if (PropertyDefinitions.BlockModelHelperFunctions.UseBlockData(_dipDirection.metaData))
                {
                    _dipDirection.UpdatedProvider(PropertyDefinitions.BlockModelHelperFunctions.BuildBlockModelDataProviderFromMeta(_dipDirection.metaData));
                }
                else
                {
                    _dipDirection.UpdatedProvider(_dipDirectionStandardProvider);
                }
                return _dipDirection;
            }
            set
            {
                if (_dipDirection != value)
                {
                    var temp = _dipDirection;
                    _dipDirection = value;
                    RaisePropertyChanged("DipDirection", temp, value);
                }
            }
        }
        #endregion DipDirection

        #endregion Properties

        #region misc

        /// <summary>
        /// LaTeX for the plane 1 shear strength: c1 plus effective normal stress times tan of phi1.
        /// </summary>
        public override string Formula => """
            \tau_{1} = c_{1} + \sigma'_{n}\tan\left({\phi_{1}}\right)
            """;

        /// <summary>
        /// A dip parameter is disabled when the project does not enable its block-model data or
        /// when a statistical entry for it is in use. For example, Dip enabled in the block model
        /// but statistics on Dip active gives disabled = true. A key absent from the stats map
        /// counts as not in use.
        /// </summary>
        public override void UpdateBlockModelParametersDisabled()
        {
            var statFactorDip = GetStatsMap().ContainsKey("Dip") ? GetStatsMap()["Dip"].isInUse : false;
            Dip.metaData.OfType<BlockModelParamExistsMeta>().First().disabled = !(material.StagedProject as SlideProject)!.IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.Dip, false) || statFactorDip;
            // The tooltip is refreshed on each call, whatever the disabled result is.
            Dip.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip = strength.GetDisabledBlockModelTooltip(material.StagedProject as SlideProject, Slide3BlockModelDataTypeNamesSingleton.Instance.Dip);
            var statFactorDipDirection = GetStatsMap().ContainsKey("DipDirection") ? GetStatsMap()["DipDirection"].isInUse : false;
            DipDirection.metaData.OfType<BlockModelParamExistsMeta>().First().disabled = !(material.StagedProject as SlideProject)!.IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.DipDirection, false) || statFactorDipDirection;
            DipDirection.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip = strength.GetDisabledBlockModelTooltip(material.StagedProject as SlideProject, Slide3BlockModelDataTypeNamesSingleton.Instance.DipDirection);
        }

        #endregion misc

        /// <summary>
        /// Returns null when the project has no block-model strength function or that function has
        /// no BlockModelNew. restoreDefaults passes this method itself, not its result, to
        /// BlockModelProviderMeta.
        /// </summary>
        private RFC.BlockModel.BlockModelDataType<double> GetDipBlockModelDataType()
        {
            return (material.StagedProject as SlideProject)!.TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.Dip);
        }
        private RFC.BlockModel.BlockModelDataType<double> GetDipDirectionBlockModelDataType()
        {
            return (material.StagedProject as SlideProject)!.TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.DipDirection);
        }
    }
}
