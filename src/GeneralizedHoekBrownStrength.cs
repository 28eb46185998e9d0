/*
 * Models a rock strength whose mb, s and a values are either entered directly or derived from GSI,
 * mi and D, together with an intact compressive strength that can come from a fixed value or from
 * a block model. Each block-model-capable value is a DynamicProperty. Its getter rebinds it on
 * every read, either to a StandardProvider holding the fixed value or to a provider built from its
 * metadata, depending on the UseBlockModelParamMeta flag in that metadata. restoreDefaults builds
 * those metadata lists, and clone, copyFrom, the XML methods and the getters all look entries up
 * with First(), so that setup has to come first. Switching the define type from GSI to mb, and
 * reading a GSI-defined project, both recompute mb, s and a from the fixed GSI, mi and D values.
 * The nested GSIParameters holds the GSI-side inputs and the rock mass modulus settings, and it
 * follows the outer class's clone, copy, XML and unit steps.
 */
using RFC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using RFC.PropertyDefinitions;
using RFC.BlockModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using System.Reflection;
using Slide3.PropertyDefinitions;
using Slide3BlockModel;

namespace Slide3
{
    /// <summary>
    /// Extends the strength base class, which owns the shared tensile flag and tensile strength.
    /// restoreDefaults, toXML, fromXML and ConvertToUnit each call their base version before adding
    /// the GHB values.
    /// </summary>
    public class GeneralizedHoekBrownStrength : strength
    {
        // ================================== GHB Specific Functions ==================================
        #region GHB Functions

        // CONSTRUCTOR
        public GeneralizedHoekBrownStrength(MaterialData m) : base(m)
        {
            // The GSIParameters created here is kept only by freshly constructed materials,
            // because internal_clone replaces it with a clone of the source's object.
            this.initialize();
        }

        // SPECIAL - This function initializes any GSI parameters that need a project passed in (like ghd special
        // correlations.  These cannot be passed in on clone.
        private void initialize()
        {
            // The as-cast gives null when the staged project is not a SlideProject. GSIParameters
            // stores whatever it receives for its block-model lookups and for BlockModelExists.
            _gsiParameters = new GSIParameters((material.StagedProject as SlideProject));
        }

        // This function is used to create a clone of the material from the base class so we can avoid virtual calls in the copy constructor.
        public override strength internal_clone(MaterialData m)
        {
            // The object-initializer assignments run the public setters on the new instance, so
            // they raise change events there. Reading IntactCompressiveStrength on this rebinds
            // its provider before the value is wrapped in a new DynamicProperty. The clone gets
            // its own StandardProvider holding the current fixed UCS instead of sharing this one.
            GeneralizedHoekBrownStrength res = new GeneralizedHoekBrownStrength(m)
            {
                IntactCompressiveStrength = new DynamicProperty<double>(IntactCompressiveStrength),
                defineType = defineType,
                MbParameter = MbParameter,
                AParameter = AParameter,
                SParameter = SParameter,
                _ucsStandardProvider = new StandardProvider<double>(_ucsStandardProvider.Value)
            };
            // The block-model flag lives in the metadata list rather than on the property, so it
            // is set explicitly on the clone's own list. First() requires the metadata to contain
            // a UseBlockModelParamMeta.
            res._intactCompressiveStrength.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam =
                this._intactCompressiveStrength.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
            // Keeps the same project reference as the source, together with its values, its
            // block-model flags and a new stats dictionary.
            res._gsiParameters = this._gsiParameters.clone();
            return res;
        }

        // This function is ONLY used during the undo commands.  DO NOT DO ANY VIRTUAL CALLS IN HERE. 
        public void copyFrom(GeneralizedHoekBrownStrength temp)
        {
            // Goes through temp's getter and this instance's setter. Afterwards both instances
            // hold the same DynamicProperty object, and a change event fires here if the reference
            // differed.
            IntactCompressiveStrength = temp.IntactCompressiveStrength;
            defineType = temp.defineType;
            MbParameter = temp.MbParameter;
            AParameter = temp.AParameter;
            SParameter = temp.SParameter;
            isTensile = temp.isTensile;
            TensileStrength = temp.TensileStrength;
            // Takes temp's StandardProvider object itself, not its value, so a later
            // SetStandardUCS on either instance is seen by both.
            _ucsStandardProvider = temp._ucsStandardProvider;
            _intactCompressiveStrength.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                = temp._intactCompressiveStrength.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
            // GSIParameters.copyFrom takes over temp's GSI, mi and D property and provider objects
            // in the same by-reference way.
            _gsiParameters.copyFrom(temp._gsiParameters);
        }

        // This function is used to restore to default values.  This is used for when a new material is created.
        // Any values that we want to be default, should be done here.
        public override void restoreDefaults(Units units)
        {
            //Calls the base class restore defaults command
            base.restoreDefaults(units);

            // A fresh DynamicProperty is built so that its metadata list starts with the UCS
            // block-model hooks and with the block-model flag cleared.
            DynamicProperty<Double> intCs = new DynamicProperty<Double>();

            // BlockModelParamExistsMeta and UseBlockModelParamMeta are later found by type with
            // OfType().First(), which throws if either is missing from this list.
            // BlockModelProviderMeta wraps blockModelFunction in a lambda, so the block model is
            // looked up only when a provider is built.
            intCs.metaData = new List<MetaData>{
                new DescriptionMeta {name="Intact Compressive Strength" },
                new BlockModelProviderMeta ( () => blockModelFunction() ),
                new BlockModelParamExistsMeta { disabled=false,
                    blockModelParamExists = (bool disabled) => (material.StagedProject as SlideProject).IsBlockModelParameterEnabled( Slide3BlockModelDataTypeNamesSingleton.Instance.UCS, disabled) },
                new UseBlockModelParamMeta { useBlockModelParam=false }
            };
            // The property is assigned before the default is stored. The getter call on the line
            // after next then binds this new object to _ucsStandardProvider.
            IntactCompressiveStrength = intCs;
            // The default fixed UCS is 50, passed through units.convert_pressure so it fits the
            // project's unit system.
            _ucsStandardProvider.SetUnderDefaultContext(units.convert_pressure(50, 4));
            IntactCompressiveStrength.UpdatedProvider(_ucsStandardProvider);

            // The defineType setter recomputes only when moving from GSI to mb, so setting GSI
            // mode here does not recompute anything. The explicit CalcMBSA call below does.
            defineType = eGHBDefineType.DEFINE_USING_GSI;

            // This must run before CalcMBSA, which reads the fixed GSI, mi and D. With the
            // defaults 50, 10 and 0 it yields mb ≈ 1.677, s ≈ 0.00387 and a ≈ 0.5057.
            _gsiParameters.restoreDefaults(units);
            CalcMBSA();
        }

        // This function is used to save material specific properties to XML for project serialization.
        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            // Call the strength class function first so that it can create the element with the strength type and isTension Flag
            base.toXML(xStrength, xDoc);
            // Add any special parameters below

            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.GENERALIZED_HOEK_BROWN));
            // Only the fixed UCS is written. Values drawn from a block model are not stored; only
            // the UseBlockModelUCS flag on the next line, which selects them again on reload.
            xStrength.Item("IntactCompressiveStrength", _ucsStandardProvider.Value);
            xStrength.Item("UseBlockModelUCS", _intactCompressiveStrength.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            // mb, s and a are written from their fields in both define modes, so a GSI-defined
            // material also stores its derived values.
            xStrength.Item("MbParameter", _mbParameter);
            xStrength.Item("AParameter", _aParameter);
            xStrength.Item("SParameter", _sParameter);
            xStrength.Item("defineType", _defineType);
            // The nested parameters go into a child element named GSIParameters, which fromXML
            // looks up by that same name.
            xStrength.Add(_gsiParameters.toXML(new XObjectElement("GSIParameters", typeof(GeneralizedHoekBrownStrength.GSIParameters)), xDoc));
            
            return xStrength;
        }

        // This function will be called after an element is constructed via default constructor in the serialization routine above.  
        // Each material is responsible for deserializing any material specific stuff in the element to the right spot.
        // We also need to initialize all the values that should be non-default.
        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            // Each Item call below passes the current value as its fallback, so a missing entry
            // keeps that value. The UCS metadata must already contain a UseBlockModelParamMeta, as
            // restoreDefaults builds it, or First() throws.
            base.fromXML(xStrength, xDoc);
            _ucsStandardProvider.Value = xStrength.Item("IntactCompressiveStrength", _ucsStandardProvider.Value);
            _intactCompressiveStrength.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                = xStrength.Item("UseBlockModelUCS", _intactCompressiveStrength.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            // Fields are written directly, bypassing the setters. No change events fire and the
            // defineType setter's recomputation is skipped.
            _mbParameter = xStrength.Item("MbParameter", _mbParameter);
            _aParameter = xStrength.Item("AParameter", _aParameter);
            _sParameter = xStrength.Item("SParameter", _sParameter);
            // Unlike the other items, a missing defineType falls back to mb mode rather than to
            // the current value.
            _defineType = xStrength.Item("defineType", eGHBDefineType.DEFINE_USING_MB);

            XObjectElement xGsiParams = xStrength.ObjectElement("GSIParameters");
            // A file without this element keeps the GSI-side values already in place.
            if (xGsiParams != null)
            {
                _gsiParameters.fromXML(xGsiParams, xDoc);
            }

            // This exists because we didn't save m and s for old GSI define projects but we did save a.
            if (_defineType == eGHBDefineType.DEFINE_USING_GSI)
            {
                // Runs only after the nested GSIParameters has been read, so mb, s and a come from
                // the loaded GSI, mi and D. In GSI mode this overwrites whatever mb, s and a the
                // file held.
                CalcMBSA();
            }
        }

        /// <summary>
        /// Determines the properties of a GeneralizedHoekBrownStrength material that will appear in a material's properties tree,
        /// which is used for global parameter editing and parameter studies.
        /// </summary>
        /// <param name="proj">The project tied to this GeneralizedHoekBrownStrength instance</param>
        /// <returns>The material's property tree</returns>
        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            // The as-cast gives null for any other project type, and then the returned tree holds
            // only its root.
            SlideProject projAsSl = proj as SlideProject;

            RFCPropertyTree tree = new RFCPropertyTree(this);
            if (projAsSl != null)
            {
                // Child nodes are named by property-name strings, so renaming a property means
                // changing the matching string here.
                int strengthID = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.peakAndResidual);

                tree.AddNodeAsChild(strengthID, "IntactCompressiveStrength");

                tree.AddNodeAsChild(strengthID, "TensionCutoff", eRFCPropertyTreeFilters.peakAndResidual);
                tree.AddNodeAsChild(strengthID, "defineType", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.peakAndResidual));
                // Only the inputs of the active define mode are listed: mb, s and a themselves, or
                // the subtree from GSIParameters.buildTree.
                if (defineType == eGHBDefineType.DEFINE_USING_MB)
                {
                    tree.AddNodeAsChild(strengthID, "MbParameter");
                    tree.AddNodeAsChild(strengthID, "SParameter");
                    tree.AddNodeAsChild(strengthID, "AParameter");
                }
                else if (defineType == eGHBDefineType.DEFINE_USING_GSI)
                {
                    tree.AddSubTreeAsChild(strengthID, GsiParameters.buildTree(proj));
                }

                tree.AddNodeAsChild(strengthID, "isTensile", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.peakAndResidual));

                if (TensionCutoff == TensionCutoffOption.USER_DEFINED || TensionCutoff == TensionCutoffOption.HOEK_MARTIN)
                {
                    tree.AddNodeAsChild(strengthID, "TensileStrength", eRFCPropertyTreeFilters.peakAndResidual);
                }

                // When the base tensile flag is set, TensileStrength is added under the negated
                // peak-and-residual filter.
                if (isTensile)
                {
                    tree.AddNodeAsChild(strengthID, "TensileStrength", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.peakAndResidual));
                }
            }

            return tree;
        }

        /// <summary>
        /// This function is used to change units when the user changes preferences.
        /// </summary>
        /// <param name="oldUnit">The old unit</param>
        /// <param name="newUnit">The new unit</param>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            
            // Only pressures are converted here: the fixed UCS, and Ei inside GsiParameters. mb,
            // s, a, GSI, mi and D carry no unit type.
            base.ConvertToUnit(oldUnit, newUnit);
            _ucsStandardProvider.Value = Units.SpecialConversions(_ucsStandardProvider.Value, oldUnit, newUnit, RFC.Unit.UnitType.PRESSURE,
   3);
            GsiParameters.ConvertToUnit(oldUnit, newUnit);
        }

        public override bool GetAnyBlockModelParameterUsed()
        {
            // Reflection covers the public properties of the runtime type and checks each one
            // marked with BlockModelPropertyAttribute. In this file that is
            // IntactCompressiveStrength here, and GSI, IntactRockConstantMI and DisturbanceFactorD
            // on GsiParameters.
            PropertyInfo[] properties = this.GetType().GetProperties();
            if (GetAnyBlockModelParameterUsed_Helper(this, properties))
            {
                return true;
            }

            // The nested parameters are inspected only when no outer property already uses
            // block-model data.
            properties = GsiParameters.GetType().GetProperties();
            if (GetAnyBlockModelParameterUsed_Helper(GsiParameters, properties))
            {
                return true;
            }

            return false;
        }

        private bool GetAnyBlockModelParameterUsed_Helper(System.Object propertyOwner, PropertyInfo[] properties)
        {
            foreach (PropertyInfo property in properties)
            {
                BlockModelPropertyAttribute blckAttrb = property.GetCustomAttribute<BlockModelPropertyAttribute>();
                if (blckAttrb != null)
                {
                    // GetValue runs the property getter. For the DynamicProperty properties here,
                    // that also rebinds their provider as a side effect.
                    object p_val = property.GetValue(propertyOwner);
                    // The metaData property is found by name on the property's declared type, and
                    // its list is searched for a UseBlockModelParamMeta. The first property whose
                    // flag is set ends the scan with true.
                    PropertyInfo p_metaData = property.PropertyType.GetProperty("metaData");
                    Object metaData = p_metaData?.GetValue(p_val);
                    List<MetaData> foo = metaData as List<MetaData>;
                    var bar = foo.OfType<UseBlockModelParamMeta>();
                    UseBlockModelParamMeta baz = bar.FirstOrDefault();
                    if (baz.useBlockModelParam)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For UCS, GSI, mi and D, this sets whether the block-model option is disabled and
        /// refreshes its tooltip. An option is disabled when the project does not enable that
        /// block-model data type or when the parameter's stats-map entry is in use. Example: UCS is
        /// enabled in the project but its stats entry is in use, so false | true gives disabled =
        /// true.
        /// </summary>
        public override void UpdateBlockModelParametersDisabled()
        {
            // IntactCompressiveStrength
            bool uscIsDisabled = GetStatsMap().ContainsKey("IntactCompressiveStrength")
                ? GetStatsMap()["IntactCompressiveStrength"].isInUse
                : false;
            // Stats-map keys must match the property names exactly, and a missing key counts as
            // not in use. The project check is called with false as its disabled argument.
            IntactCompressiveStrength.metaData.OfType<BlockModelParamExistsMeta>().First().disabled
                = !(material.StagedProject as SlideProject).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.UCS, false) | uscIsDisabled;
            // The tooltip is refreshed on every call, whether or not the option ends up disabled.
            IntactCompressiveStrength.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip =
                strength.GetDisabledBlockModelTooltip(material.StagedProject as SlideProject, Slide3BlockModelDataTypeNamesSingleton.Instance.UCS);

            // GSI
            bool gsiIsDisabled = _gsiParameters.GetStatsMap().ContainsKey("GSI")
                ? _gsiParameters.GetStatsMap()["GSI"].isInUse
                : false;
            // GSI, mi and D consult the nested object's own stats map, not the outer one.
            GsiParameters.GSI.metaData.OfType<BlockModelParamExistsMeta>().First().disabled
                = !(material.StagedProject as SlideProject).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.GSI, false) | gsiIsDisabled;
            GsiParameters.GSI.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip =
                strength.GetDisabledBlockModelTooltip(material.StagedProject as SlideProject, Slide3BlockModelDataTypeNamesSingleton.Instance.GSI);

            // Mi
            bool miIsDisabled = _gsiParameters.GetStatsMap().ContainsKey("IntactRockConstantMI")
                ? _gsiParameters.GetStatsMap()["IntactRockConstantMI"].isInUse
                : false;
            GsiParameters.IntactRockConstantMI.metaData.OfType<BlockModelParamExistsMeta>().First().disabled
                = !(material.StagedProject as SlideProject).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.MI, false) | miIsDisabled;
            GsiParameters.IntactRockConstantMI.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip =
                strength.GetDisabledBlockModelTooltip(material.StagedProject as SlideProject, Slide3BlockModelDataTypeNamesSingleton.Instance.MI);

            // D
            bool dIsDisabled = _gsiParameters.GetStatsMap().ContainsKey("DisturbanceFactorD")
                ? _gsiParameters.GetStatsMap()["DisturbanceFactorD"].isInUse
                : false;
            GsiParameters.DisturbanceFactorD.metaData.OfType<BlockModelParamExistsMeta>().First().disabled
                = !(material.StagedProject as SlideProject).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.D, false) | dIsDisabled;
            GsiParameters.DisturbanceFactorD.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip =
                strength.GetDisabledBlockModelTooltip(material.StagedProject as SlideProject, Slide3BlockModelDataTypeNamesSingleton.Instance.D);
        }
        #endregion

        // ================================== GHB Specific Properties ==================================
        #region GHB Properties

        public enum eGHBDefineType
        {
            /// <summary>
            /// Chooses which inputs buildTree lists, and whether mb, s and a are recomputed by the
            /// defineType setter and by fromXML.
            /// </summary>
            [DescriptionWithFileLabel("GSI, mi, d", "GSIMiD")]
            DEFINE_USING_GSI,
            [DescriptionWithFileLabel("mb, s, a", "MBSA")]
            DEFINE_USING_MB
        }

        /// <summary>
        /// fromXML writes this field directly, skipping the setter's recomputation.
        /// </summary>
        private eGHBDefineType _defineType;

        [DisplayName("Define by")]
        [ComboProperty(typeof(eGHBDefineType), "mb, s, a")]
        [ResettingProperty]
        [SubDialogProperty("GSICalculator")]
        [DisplayProperty("Define by", "defineType")]
        public eGHBDefineType defineType
        {
            get { return _defineType; }
            set
            {
                if (_defineType != value)
                {
                    eGHBDefineType valold = _defineType;
                    _defineType = value;
                    // Moving from GSI to mb seeds mb, s and a from the current GSI, mi and D
                    // before the change event is raised. Moving the other way leaves them
                    // untouched.
                    if (_defineType == eGHBDefineType.DEFINE_USING_MB &&
                        valold == eGHBDefineType.DEFINE_USING_GSI)
                    {
                        CalcMBSA();
                    }

                    RaisePropertyChanged("defineType", valold, value);
                }
            }
        }

        /// <summary>
        /// Uses the fixed GSI, mi and D, not block-model values, and writes through the public
        /// setters so each parameter that changes raises its own event.
        /// </summary>
        private void CalcMBSA()
        {
            MbParameter = computeMB(_gsiParameters.GetStandardMi(), _gsiParameters.GetStandardGSI(), _gsiParameters.GetStandardD());
            AParameter = computeA(_gsiParameters.GetStandardMi(), _gsiParameters.GetStandardGSI(), _gsiParameters.GetStandardD());
            SParameter = computeS(_gsiParameters.GetStandardMi(), _gsiParameters.GetStandardGSI(), _gsiParameters.GetStandardD());
        }


        // ========================================================================
        public Boolean BlockModelExists
        {
            get
            {
                // True once the project has a block-model strength function. The cast assumes the
                // staged project is a SlideProject.
                return (material.StagedProject as SlideProject).TempBlockModelStrengthFunction != null;
            }
        }

        // This is overriden from the base class
        public override string Formula
        {
            // LaTeX for σ'1 = σ'3 + σci(mb·σ'3/σci + s)^a, where σci is the intact compressive
            // strength; the doubled backslashes become single ones in the string.
            get { return "\\sigma'_{1} = \\sigma'_{3} + \\sigma_{ci}\\left(m_{b}*\\left(\\sigma'_{3}/\\sigma_{ci}\\right) + s\\right)^{a}"; }
        }

        /// <summary>
        /// Holds the fixed UCS used whenever the block-model flag is off. GetStandardUCS and
        /// SetStandardUCS read and write it directly, bypassing the DynamicProperty and its change
        /// events.
        /// </summary>
        private StandardProvider<double> _ucsStandardProvider = new StandardProvider<double>();
        public Double GetStandardUCS()
        {
            return _ucsStandardProvider.Value;
        }

        public void SetStandardUCS(Double val)
        {
            _ucsStandardProvider.Value = val;
        }

        private RFC.BlockModel.BlockModelDataType<double> blockModelFunction()
        {
            // Null-conditional chain: it yields null when the project has no block-model strength
            // function or that function has no BlockModelNew.
            return (material.StagedProject as SlideProject).TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.UCS);
        }

        private DynamicProperty<double> _intactCompressiveStrength;
        [DisplayName("Intact Compressive Strength")]
        [SearchableProperty(true, true)]
        [StatisticalProperty]
        [BlockModelProperty]
        [DisplayProperty("UCS of intact rock", "(0,inf)", Unit.UnitType.PRESSURE, "IntactCompressiveStrength")]
        public DynamicProperty<double> IntactCompressiveStrength
        {
            get
            {
                // Each read rebinds the provider, so toggling the block-model flag takes effect on
                // the next get with no separate refresh. A new block-model provider is built from
                // the metadata on each such read, and the same DynamicProperty object is returned
                // either way.
                if (BlockModelHelperFunctions.UseBlockData(_intactCompressiveStrength.metaData))
                {
                    _intactCompressiveStrength.UpdatedProvider((DataProvider<double>)BlockModelHelperFunctions.BuildBlockModelDataProviderFromMeta(_intactCompressiveStrength.metaData));
                }
                else
                {
                    _intactCompressiveStrength.UpdatedProvider(_ucsStandardProvider);
                }
                
                return _intactCompressiveStrength;
            }
            set
            {
                // Only a different object is stored, and it raises a change event carrying the old
                // and new values.
                if (_intactCompressiveStrength != value)
                {
                    DynamicProperty<double> valold = _intactCompressiveStrength;
                    _intactCompressiveStrength = value;
                    RaisePropertyChanged("IntactCompressiveStrength", valold, value);
                }
            }

        }




        /// <summary>
        /// Stored mb. In GSI mode CalcMBSA overwrites it; in mb mode it is the value the user
        /// entered.
        /// </summary>
        private Double _mbParameter;
        [DisplayName("mb")]
        [SearchableProperty(true, true)]
        [DisplayProperty("mb Parameter", "(0,inf)", Unit.UnitType.NONE, "MbParameter")]
        public Double MbParameter
        {
            get { return _mbParameter; }
            set
            {
                if (_mbParameter != value)
                {
                    Double valold = _mbParameter;
                    _mbParameter = value;
                    RaisePropertyChanged("MbParameter", valold, value);
                }
            }

        }


        /// <summary>
        /// Shown with range (0,1). computeA gives 0.5 at GSI 100 and rises toward about 0.666 as
        /// GSI falls toward 0.
        /// </summary>
        private Double _aParameter;
        [DisplayName("a")]
        [SearchableProperty(true, true)]
        [DisplayProperty("a Parameter", "(0,1)", Unit.UnitType.NONE, "AParameter")]
        public Double AParameter
        {
            get { return _aParameter; }
            set
            {
                if (_aParameter != value)
                {
                    Double valold = _aParameter;
                    _aParameter = value;
                    RaisePropertyChanged("AParameter", valold, value);
                }
            }

        }

        /// <summary>
        /// Shown with range [0,1]. computeS gives exactly 1 at GSI 100 for any D.
        /// </summary>
        private Double _sParameter;
        [DisplayName("s")]
        [SearchableProperty(true, true)]
        [DisplayProperty("s Parameter", "[0,1]", Unit.UnitType.NONE, "SParameter")]
        public Double SParameter
        {
            get { return _sParameter; }
            set
            {
                if (_sParameter != value)
                {
                    Double valold = _sParameter;
                    _sParameter = value;
                    RaisePropertyChanged("SParameter", valold, value);
                }
            }
        }

        /// <summary>
        /// mb = mi·exp((GSI−100)/(28−14D)). Example: mi 10, GSI 50 and D 0 give 10·exp(−1.786) ≈
        /// 1.677. With D 1 the divisor falls to 14 and mb ≈ 0.281. At GSI 100, mb equals mi.
        /// </summary>
        public static Double computeMB(Double mi, Double gsi, Double d)
        {
            return mi * Math.Exp((gsi - 100) / (28.0 - 14.0 * d));
        }

        /// <summary>
        /// s = exp((GSI−100)/(9−3D)). Example: GSI 50 with D 0 gives exp(−5.556) ≈ 0.00387, and
        /// with D 1 gives exp(−8.333) ≈ 0.00024. GSI 100 gives 1.
        /// </summary>
        public static Double computeS(Double mi, Double gsi, Double d)
        {
            return Math.Exp((gsi - 100) / (9.0 - 3.0 * d));
        }

        /// <summary>
        /// a = 0.5 + (exp(−GSI/15) − exp(−20/3))/6. Example: GSI 50 gives 0.5 + (0.0357 − 0.0013)/6
        /// ≈ 0.5057. At GSI 100 the two exponentials are equal, so a = 0.5.
        /// </summary>
        public static Double computeA(Double mi, Double gsi, Double d)
        {
            return 0.5 + (1.0 / 6.0) * (Math.Exp(-gsi / 15.0) - Math.Exp(-20.0 / 3.0));
        }

        /// <summary>
        /// Holds GSI, mi and D as block-model-capable DynamicProperty values backed by fixed
        /// providers, plus residual values, rock mass modulus settings and a stats map. It clones,
        /// copies, serializes and converts units alongside the outer strength.
        /// </summary>
        public class GSIParameters : PropertyChangedRaiser, IRFCProperty, IRFCStatsProperty, IXMLConvertible
        {
            /// <summary>
            /// Project used by the block-model lookup lambdas and by BlockModelExists; clone passes
            /// the same reference on.
            /// </summary>
            private SlideProject _proj;

            /// <summary>
            /// Statistics entries keyed by property name, as UpdateBlockModelParametersDisabled
            /// looks them up. Saved to XML in a GSIStatsMap element with the tag "ghd".
            /// </summary>
            private RFC.StatsDictionary propStatsMap = new RFC.StatsDictionary();


            /// <summary>
            /// Has no initializer, so restoreDefaults, clone or copyFrom must set it before the GSI
            /// getter, toXML or fromXML touch its metadata.
            /// </summary>
            private DynamicProperty<double> _gsi;

            public GSIParameters(SlideProject proj)
            {
                this._proj = proj;
            }

            /// <summary>
            /// Returns the live dictionary, so changes made by callers land in this object's stats.
            /// </summary>
            public RFC.StatsDictionary GetStatsMap()
            {
                return propStatsMap;
            }

            public enum RockMassElasticModulusMethod
            {
                /// <summary>
                /// The second attribute argument is the file label that toXML writes through
                /// EnumViewConverter and that fromXML maps back to the enum value.
                /// </summary>
                [DescriptionWithFileLabel("Generalized Hoek Diederichs", "GeneralizedHoekDiederichs")]
                GENERALIZED_HOEK_DIEDERICHS,
                [DescriptionWithFileLabel("Simplified Hoek Diederichs", "SimplifiedHoekDiederichs")]
                SIMPLIFIED_HOEK_DIEDERICHS,
                [DescriptionWithFileLabel("Hoek, Carranza-Torres, Corkum", "HoekCarranzaTorresCorkum")]
                HOEK_CARRANZA_TORRES_CORKUM
            }

            /// <summary>
            /// Lists only the three strength inputs, by property-name strings. Residuals and
            /// modulus settings are not part of the tree.
            /// </summary>
            public RFC.RFCPropertyTree buildTree(IStagedProject proj)
            {
                RFCPropertyTree tree = new RFCPropertyTree(this);

                int parameters = tree.AddNodeToRoot("GSI Parameters", eRFCPropertyTreeFilters.peakAndResidual);
                tree.AddNodeAsChild(parameters, "GSI");
                tree.AddNodeAsChild(parameters, "IntactRockConstantMI");
                tree.AddNodeAsChild(parameters, "DisturbanceFactorD");

                return tree;
            }

            /// <summary>
            /// Rebuilds all three DynamicProperty objects with fresh metadata whose lambdas query
            /// _proj. Each one is assigned, given its default fixed value, then bound to its
            /// provider, and each residual starts equal to its peak default.
            /// </summary>
            public void restoreDefaults(Units units)
            {
                DynamicProperty<Double> gsi = new DynamicProperty<Double>();

                gsi.metaData = new List<MetaData>{
                new DescriptionMeta {name="GSI" },
                new BlockModelProviderMeta ( () => blockModelFunction() ),
                new BlockModelParamExistsMeta { disabled=false,
                    blockModelParamExists = (bool disabled) => _proj.IsBlockModelParameterEnabled( Slide3BlockModelDataTypeNamesSingleton.Instance.GSI, disabled) },
                new UseBlockModelParamMeta { useBlockModelParam=false }
            };
                GSI = gsi;
                // Defaults GSI 50, mi 10 and D 0 are the values the outer restoreDefaults then
                // passes to CalcMBSA.
                _gsiStandardProvider.SetUnderDefaultContext(50);
                GSI.UpdatedProvider(_gsiStandardProvider);
                GSIResidual = 50;

                DynamicProperty<Double> intactRockMi = new DynamicProperty<Double>();

                intactRockMi.metaData = new List<MetaData>{
                new DescriptionMeta {name="mi" },
                new BlockModelProviderMeta ( () => miBlockModelFunction() ),
                new BlockModelParamExistsMeta { disabled=false,
                    blockModelParamExists = (bool disabled) => _proj.IsBlockModelParameterEnabled( Slide3BlockModelDataTypeNamesSingleton.Instance.MI, disabled) },
                new UseBlockModelParamMeta { useBlockModelParam=false }
            };
                IntactRockConstantMI = intactRockMi;
                _miStandardProvider.SetUnderDefaultContext(10);
                IntactRockConstantMI.UpdatedProvider(_miStandardProvider);
                IntactRockConstantMIResidual = 10;

                DynamicProperty<Double> disturbanceD = new DynamicProperty<Double>();

                disturbanceD.metaData = new List<MetaData>{
                new DescriptionMeta {name="D" },
                new BlockModelProviderMeta ( () => dBlockModelFunction() ),
                new BlockModelParamExistsMeta { disabled=false,
                    blockModelParamExists = (bool disabled) => _proj.IsBlockModelParameterEnabled( Slide3BlockModelDataTypeNamesSingleton.Instance.D, disabled) },
                new UseBlockModelParamMeta { useBlockModelParam=false }
            };
                DisturbanceFactorD = disturbanceD;
                _dStandardProvider.SetUnderDefaultContext(0);
                DisturbanceFactorD.UpdatedProvider(_dStandardProvider);
                DisturbanceFactorDResidual = 0;

                // Modulus defaults: computed, generalized Hoek-Diederichs, Ei used directly. Ei
                // 20000 goes through units.convert_pressure, while MR 400 is a plain ratio because
                // computeERM multiplies it by the compressive strength.
                ComputeRockMassElasticModulus = true;
                ERMMethod = RockMassElasticModulusMethod.GENERALIZED_HOEK_DIEDERICHS;

                GHD_UseEiNotMR = true;
                GHD_Ei = units.convert_pressure(20000, 0);
                GHD_MR = 400;
            }

            public GSIParameters clone()
            {
                // The clone gets its own DynamicProperty objects and standard providers, carrying
                // the source values, and the block-model flag lines below write to its own lists.
                GSIParameters res = new GSIParameters(this._proj)
                {
                    _gsi = new DynamicProperty<double>(this._gsi),
                    _gsiResidual = this._gsiResidual,
                    _gsiStandardProvider = new StandardProvider<Double>(this._gsiStandardProvider.Value)
                };
                res._gsi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = this._gsi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
                res._intactRockConstantMI = new DynamicProperty<double>(this._intactRockConstantMI);
                res._intactRockConstantMIResidual = this._intactRockConstantMIResidual;
                res._miStandardProvider = new StandardProvider<Double>(this._miStandardProvider.Value);
                res._intactRockConstantMI.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = this._intactRockConstantMI.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
                res._disturbanceFactorD = new DynamicProperty<double>(this._disturbanceFactorD);
                res._disturbanceFactorDResidual = this._disturbanceFactorDResidual;
                res._dStandardProvider = new StandardProvider<Double>(this._dStandardProvider.Value);
                res._disturbanceFactorD.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = this._disturbanceFactorD.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
                res._computeRockMassElasticModulus = this._computeRockMassElasticModulus;
                res._erm = this._erm;
                res._ghd_Ei = this._ghd_Ei;
                res._ghd_MR = this._ghd_MR;
                res._ghd_UseEiNotMR = this._ghd_UseEiNotMR;
                res._ermMethod = this._ermMethod;
                // The clone gets a new StatsDictionary built from this one rather than sharing the
                // same instance.
                res.propStatsMap = new RFC.StatsDictionary(this.propStatsMap);
                return res;
            }

            /// <summary>
            /// Takes over temp's DynamicProperty, StandardProvider and stats-map objects by
            /// reference, so afterwards both instances share them. Scalar settings are copied by
            /// value. Only fields are assigned, so no change events fire.
            /// </summary>
            public void copyFrom(GSIParameters temp)
            {
                this._gsi = temp._gsi;
                this._gsiResidual = temp._gsiResidual;
                this._gsiStandardProvider = temp._gsiStandardProvider;
                this._gsi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = temp._gsi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
                this._intactRockConstantMI = temp._intactRockConstantMI;
                this._intactRockConstantMIResidual = temp._intactRockConstantMIResidual;
                this._miStandardProvider = temp._miStandardProvider;
                this._intactRockConstantMI.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = temp._intactRockConstantMI.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
                this._disturbanceFactorD = temp._disturbanceFactorD;
                this._disturbanceFactorDResidual = temp._disturbanceFactorDResidual;
                this._dStandardProvider = temp._dStandardProvider;
                this._disturbanceFactorD.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = temp._disturbanceFactorD.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
                this._computeRockMassElasticModulus = temp._computeRockMassElasticModulus;
                this._erm = temp._erm;
                this._ghd_Ei = temp._ghd_Ei;
                this._ghd_MR = temp._ghd_MR;
                this._ghd_UseEiNotMR = temp._ghd_UseEiNotMR;
                this._ermMethod = temp._ermMethod;
                this.propStatsMap = temp.propStatsMap;
            }

            /// <summary>
            /// Writes only the fixed GSI, mi and D values, along with the flags that select
            /// block-model data. ERMMethod is written as its file label and the stats map as a
            /// child element.
            /// </summary>
            public virtual XObjectElement toXML(XObjectElement xGSI, XDocumentWithMetadata xDoc)
            {
                xGSI.Item("GSI", _gsiStandardProvider.Value);
                xGSI.Item("GSIResidual", GSIResidual);
                xGSI.Item("UseBlockModelGSI", _gsi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
                xGSI.Item("IntactRockConstantMI", _miStandardProvider.Value);
                xGSI.Item("IntactRockConstantMIResidual", IntactRockConstantMIResidual);
                xGSI.Item("UseBlockModelMi", _intactRockConstantMI.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
                xGSI.Item("DisturbanceFactorD", _dStandardProvider.Value);
                xGSI.Item("DisturbanceFactorDResidual", DisturbanceFactorDResidual);
                xGSI.Item("UseBlockModelD", _disturbanceFactorD.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
                xGSI.Item("ComputeRockMassElasticModulus", ComputeRockMassElasticModulus);
                xGSI.Item("ERMMethod", EnumViewConverter.GetEnumFileLabel(ERMMethod));
                xGSI.Item("GHD_UseEiNotMR", GHD_UseEiNotMR);
                xGSI.Item("GHD_Ei", GHD_Ei);
                xGSI.Item("GHD_MR", GHD_MR);
                xGSI.Add(propStatsMap.toXML(new XObjectElement("GSIStatsMap", this.propStatsMap.GetType()), xDoc, "ghd"));
                return xGSI;
            }

            /// <summary>
            /// Every Item call falls back to the current value. Fixed values go straight into the
            /// providers, while residuals and modulus settings go through their setters and may
            /// raise change events.
            /// </summary>
            public virtual void fromXML(XObjectElement xGSI, XDocumentWithMetadata xDoc)
            {
                _gsiStandardProvider.Value = xGSI.Item("GSI", _gsiStandardProvider.Value);
                GSIResidual = xGSI.Item("GSIResidual", GSIResidual);
                _gsi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = xGSI.Item("UseBlockModelGSI", _gsi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
                _miStandardProvider.Value = xGSI.Item("IntactRockConstantMI", _miStandardProvider.Value);
                IntactRockConstantMIResidual = xGSI.Item("IntactRockConstantMIResidual", IntactRockConstantMIResidual);
                _intactRockConstantMI.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = xGSI.Item("UseBlockModelMi", _intactRockConstantMI.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
                _dStandardProvider.Value = xGSI.Item("DisturbanceFactorD", _dStandardProvider.Value);
                DisturbanceFactorDResidual = xGSI.Item("DisturbanceFactorDResidual", DisturbanceFactorDResidual);
                _disturbanceFactorD.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam
                    = xGSI.Item("UseBlockModelD", _disturbanceFactorD.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);

                ComputeRockMassElasticModulus = xGSI.Item("ComputeRockMassElasticModulus", ComputeRockMassElasticModulus);
                string ermMethod = xGSI.Item("ERMMethod", EnumViewConverter.GetEnumFileLabel(ERMMethod));
                // Converts the stored label back using the same file labels that toXML wrote.
                ERMMethod = (RockMassElasticModulusMethod)EnumViewConverter.GetEnumValueFromFileLabel(typeof(RockMassElasticModulusMethod), ermMethod);
                GHD_UseEiNotMR = xGSI.Item("GHD_UseEiNotMR", GHD_UseEiNotMR);
                GHD_Ei = xGSI.Item("GHD_Ei", GHD_Ei);
                GHD_MR = xGSI.Item("GHD_MR", GHD_MR);
                XObjectElement e = xGSI.ObjectElement("GSIStatsMap");
                if (e != null)
                {
                    propStatsMap.fromXML(e, xDoc, "ghd");
                }
            }

            public virtual void ConvertToUnit(Units oldUnit, Units newUnit)
            {
                // Goes through the GHD_Ei setter, so a change event fires when the converted value
                // differs. MR needs no conversion because it is a ratio.
                GHD_Ei = Units.SpecialConversions(_ghd_Ei, oldUnit, newUnit, Unit.UnitType.PRESSURE,
    3);
            }

            /// <summary>
            /// Fixed GSI used when the block-model flag is off and read by CalcMBSA. Reading and
            /// writing it raises no events.
            /// </summary>
            public Double GetStandardGSI()
            {
                return _gsiStandardProvider.Value;
            }

            public void SetStandardGSI(Double val)
            {
                _gsiStandardProvider.Value = val;
            }
            [DisplayName("GSI")]
            [DisplayProperty("GSI", "(0,100]", Unit.UnitType.NONE, "GSI")]
            [StatisticalProperty]
            [SubDialogProperty("PickList")]
            [BlockModelProperty]
            public DynamicProperty<Double> GSI
            {
                get
                {
                    // Same per-read rebinding as the outer UCS getter, driven by _gsi's own
                    // metadata.
                    if (BlockModelHelperFunctions.UseBlockData(_gsi.metaData))
                    {
                        _gsi.UpdatedProvider((DataProvider<double>)BlockModelHelperFunctions.BuildBlockModelDataProviderFromMeta(_gsi.metaData));
                    }
                    else
                    {
                        _gsi.UpdatedProvider(_gsiStandardProvider);
                    }

                    return _gsi;
                }
                set
                {
                    if (_gsi != value)
                    {
                        DynamicProperty<Double> valold = _gsi;
                        _gsi = value;
                        RaisePropertyChanged("GSI", valold, value);
                        // The extra GsiParameters notification lets listeners on the grouped
                        // object refresh, as most setters in this class also do.
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }
            private StandardProvider<Double> _gsiStandardProvider = new StandardProvider<Double>();

            public Boolean BlockModelExists
            {
                get
                {
                    // Reads the project stored at construction; true only once that project has a
                    // block-model strength function.
                    return _proj.TempBlockModelStrengthFunction != null;
                }
            }


            /// <summary>
            /// Separate from GeneralizedHoekBrownStrength.MbParameter; CalcMBSA writes the outer
            /// property, not this one.
            /// </summary>
            private Double _mbParameter;
            [DisplayName("mb")]
            [SearchableProperty(true, true)]
            [DisplayProperty("mb Parameter", "(0,inf)", Unit.UnitType.NONE, "MbParameter")]
            public Double MbParameter
            {
                get { return _mbParameter; }
                set
                {
                    if (_mbParameter != value)
                    {
                        Double valold = _mbParameter;
                        _mbParameter = value;
                        RaisePropertyChanged("MbParameter", valold, value);
                    }
                }
            }




            private Double _gsiResidual;
            /// <summary>
            /// Plain residual value with no block-model or statistical support; restoreDefaults
            /// sets it to the peak default of 50.
            /// </summary>
            public Double GSIResidual
            {
                get { return _gsiResidual; }
                set
                {
                    if (_gsiResidual != value)
                    {
                        Double valold = _gsiResidual;
                        _gsiResidual = value;
                        RaisePropertyChanged("GSIResidual", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }
            public Double GetStandardMi()
            {
                return _miStandardProvider.Value;
            }

            public void SetStandardMi(Double val)
            {
                _miStandardProvider.Value = val;
            }
            private StandardProvider<Double> _miStandardProvider = new StandardProvider<Double>();
            private DynamicProperty<double> _intactRockConstantMI;
            [DisplayName("mi")]
            [DisplayProperty("mi", "(0,50]", Unit.UnitType.NONE, "IntactRockConstantMI")]
            [StatisticalProperty]
            [SubDialogProperty("PickList")]
            [BlockModelProperty]
            public DynamicProperty<double> IntactRockConstantMI
            {
                get
                {
                    if (BlockModelHelperFunctions.UseBlockData(_intactRockConstantMI.metaData))
                    {
                        _intactRockConstantMI.UpdatedProvider((DataProvider<double>)BlockModelHelperFunctions.BuildBlockModelDataProviderFromMeta(_intactRockConstantMI.metaData));
                    }
                    else
                    {
                        _intactRockConstantMI.UpdatedProvider(_miStandardProvider);
                    }
                    return _intactRockConstantMI;
                }
                set
                {
                    if (_intactRockConstantMI != value)
                    {
                        DynamicProperty<double> valold = _intactRockConstantMI;
                        _intactRockConstantMI = value;
                        RaisePropertyChanged("IntactRockConstantMI", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }

            private Double _intactRockConstantMIResidual;
            /// <summary>
            /// Residual mi, a plain value that restoreDefaults starts at 10, matching the peak
            /// default.
            /// </summary>
            public Double IntactRockConstantMIResidual
            {
                get { return _intactRockConstantMIResidual; }
                set
                {
                    if (_intactRockConstantMIResidual != value)
                    {
                        Double valold = _intactRockConstantMIResidual;
                        _intactRockConstantMIResidual = value;
                        RaisePropertyChanged("IntactRockConstantMIResidual", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }
            public Double GetStandardD()
            {
                return _dStandardProvider.Value;
            }

            public void SetStandardD(Double val)
            {
                _dStandardProvider.Value = val;
            }
            private StandardProvider<Double> _dStandardProvider = new StandardProvider<Double>();
            private DynamicProperty<double> _disturbanceFactorD;
            [DisplayName("D")]
            [DisplayProperty("D", "[0,1]", Unit.UnitType.NONE, "DisturbanceFactorD")]
            [StatisticalProperty]
            [SubDialogProperty("PickList")]
            [BlockModelProperty]
            public DynamicProperty<double> DisturbanceFactorD
            {
                get
                {
                    if (BlockModelHelperFunctions.UseBlockData(_disturbanceFactorD.metaData))
                    {
                        _disturbanceFactorD.UpdatedProvider((DataProvider<double>)BlockModelHelperFunctions.BuildBlockModelDataProviderFromMeta(_disturbanceFactorD.metaData));
                    }
                    else
                    {
                        _disturbanceFactorD.UpdatedProvider(_dStandardProvider);
                    }
                    return _disturbanceFactorD;
                }
                set
                {
                    if (_disturbanceFactorD != value)
                    {
                        DynamicProperty<double> valold = _disturbanceFactorD;
                        _disturbanceFactorD = value;
                        RaisePropertyChanged("DisturbanceFactorD", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }


            private Double _disturbanceFactorDResidual;
            /// <summary>
            /// Residual D, a plain value that restoreDefaults starts at 0.
            /// </summary>
            public Double DisturbanceFactorDResidual
            {
                get { return _disturbanceFactorDResidual; }
                set
                {
                    if (_disturbanceFactorDResidual != value)
                    {
                        Double valold = _disturbanceFactorDResidual;
                        _disturbanceFactorDResidual = value;
                        RaisePropertyChanged("DisturbanceFactorDResidual", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }


            private Boolean _computeRockMassElasticModulus;
            /// <summary>
            /// Stored and serialized flag; computeERM does the calculation when a caller invokes
            /// it.
            /// </summary>
            public Boolean ComputeRockMassElasticModulus
            {
                get { return _computeRockMassElasticModulus; }
                set
                {
                    if (_computeRockMassElasticModulus != value)
                    {
                        Boolean valold = _computeRockMassElasticModulus;
                        _computeRockMassElasticModulus = value;
                        RaisePropertyChanged("ComputeRockMassElasticModulus", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }



            private Double _erm;
            public Double ERM
            {
                get { return _erm; }
                set
                {
                    if (_erm != value)
                    {
                        Double valold = _erm;
                        _erm = value;
                        RaisePropertyChanged("ERM", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }




            private RockMassElasticModulusMethod _ermMethod;
            /// <summary>
            /// Picks the branch computeERM takes when a caller passes this value in. Saved as the
            /// enum's file label.
            /// </summary>
            public RockMassElasticModulusMethod ERMMethod
            {
                get { return _ermMethod; }
                set
                {
                    if (_ermMethod != value)
                    {
                        RockMassElasticModulusMethod valold = _ermMethod;
                        _ermMethod = value;
                        RaisePropertyChanged("ERMMethod", valold, value);
                    }
                }
            }





            private Boolean _ghd_UseEiNotMR;
            /// <summary>
            /// In the generalized Hoek-Diederichs case, chooses between Ei used directly and MR
            /// multiplied by the compressive strength.
            /// </summary>
            public Boolean GHD_UseEiNotMR
            {
                get { return _ghd_UseEiNotMR; }

                set
                {
                    if (_ghd_UseEiNotMR != value)
                    {
                        Boolean valold = _ghd_UseEiNotMR;
                        _ghd_UseEiNotMR = value;
                        RaisePropertyChanged("GHD_UseEiNotMR", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }


            private Double _ghd_MR;
            /// <summary>
            /// Ratio that computeERM multiplies by the compressive strength to get Ei when
            /// GHD_UseEiNotMR is false.
            /// </summary>
            public Double GHD_MR
            {
                get { return _ghd_MR; }
                set
                {
                    if (_ghd_MR != value)
                    {
                        Double valold = _ghd_MR;
                        _ghd_MR = value;
                        RaisePropertyChanged("GHD_MR", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }

            private Double _ghd_Ei;
            public Double GHD_Ei
            {
                get { return _ghd_Ei; }
                set
                {
                    if (_ghd_Ei != value)
                    {
                        Double valold = _ghd_Ei;
                        _ghd_Ei = value;
                        RaisePropertyChanged("GHD_Ei", valold, value);
                        RaisePropertyChanged("GsiParameters");
                    }
                }
            }

            /// <summary>
            /// The result depends only on the arguments, not on this object's stored settings. An
            /// enum value that matches no case leaves the result at 0.
            /// </summary>
            public Double computeERM(RockMassElasticModulusMethod method, Double gsi, Double d, Boolean useEiNotMR, Double Ei, Double MR, Double ICS)
            {
                Double res = 0;
                switch (method)
                {
                    case RockMassElasticModulusMethod.HOEK_CARRANZA_TORRES_CORKUM:
                        // Below ICS 100 the result is scaled by sqrt(ICS/100). Example: ICS 50, D
                        // 0 and GSI 50 give 1000·0.7071·10 ≈ 7071. At ICS 100 or more the factor
                        // is dropped, giving 10000.
                        if (ICS < 100)
                        {
                            res = 1000 * (1 - d / 2) * Math.Sqrt(ICS / 100) * Math.Pow(10, (gsi - 10) / 40);
                        }
                        else
                        {
                            res = 1000 * (1 - d / 2) * Math.Pow(10, (gsi - 10) / 40);
                        }
                        break;
                    case RockMassElasticModulusMethod.SIMPLIFIED_HOEK_DIEDERICHS:
                        // Example: GSI 50 and D 0 give exp(25/11) ≈ 9.71, so the result is
                        // 100000/10.71 ≈ 9340.
                        res = 100000 * ((1 - d / 2) / (1 + Math.Exp((75 + 25 * d - gsi) / 11)));
                        break;
                    case RockMassElasticModulusMethod.GENERALIZED_HOEK_DIEDERICHS:
                        Double Er;
                        // Er is either Ei itself or MR·ICS; with MR 400 and ICS 50 both routes
                        // give 20000.
                        if (useEiNotMR)
                            Er = Ei; // straight Ei in kPa
                        else
                            Er = MR * ICS; // Ei in terms of MR times intact compressive strength

                        // Example: GSI 50, D 0 and Er 20000 give exp(10/11) ≈ 2.48, so 20000·(0.02
                        // + 1/3.48) ≈ 6144. For D up to 2 the fraction is never negative, so the
                        // result stays at least 0.02·Er.
                        res = Er * (0.02 + (1 - d / 2) / (1 + Math.Exp((60 + 15 * d - gsi) / 11)));

                        break;
                }

                return res;
            }

            private RFC.BlockModel.BlockModelDataType<double> blockModelFunction()
            {
                // Returns null when the project lacks a block-model strength function or its
                // BlockModelNew. It, and the mi and D lookups below, feed the
                // BlockModelProviderMeta entries built in restoreDefaults.
                return _proj.TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.GSI);
            }

            private RFC.BlockModel.BlockModelDataType<double> miBlockModelFunction()
            {
                return _proj.TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.MI);
            }

            private RFC.BlockModel.BlockModelDataType<double> dBlockModelFunction()
            {
                return _proj.TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.D);
            }
        }


        /// <summary>
        /// Set by the constructor and replaced by internal_clone; copyFrom and fromXML update it in
        /// place.
        /// </summary>
        private GSIParameters _gsiParameters;

        [ExpandableObject]
        public GSIParameters GsiParameters
        {
            // Read-only access to the nested object. ExpandableObject lets the property grid show
            // its members inline.
            get { return _gsiParameters; }
        }
        #endregion


        // ==================== Tension Cutoff ====================
        #region Tension

        [DisplayProperty("Tension Cutoff", (string)null)]
        public enum TensionCutoffOption
        {
            [DescriptionWithFileLabel("None", "None")]
            NONE,
            [DescriptionWithFileLabel("Hoek-Martin 2014", "HoekMartin2014")]
            HOEK_MARTIN,
            [DescriptionWithFileLabel("User Defined", "UserDefined")]
            USER_DEFINED
        }

        private TensionCutoffOption _TensionCutoff;
        [DisplayProperty("Tensile Cutoff Type", "TensionCutoff")]
        [ComboProperty(typeof(TensionCutoffOption))]
        [ResettingProperty]
        public TensionCutoffOption TensionCutoff
        {
            get { return TensionCutoffOption.NONE; }
            // Compares against and updates _TensionCutoff, raising a change event with the old and
            // new options.
            set
            {
                if (value != _TensionCutoff)
                {
                    TensionCutoffOption valold = _TensionCutoff;
                    _TensionCutoff = value;
                    RaisePropertyChanged("TensionCutoff", valold, value);
                }
            }
        }

        private Double _TensionCutoffValue;
        [DisplayProperty("Tensile Cutoff", "[0,inf)", Unit.UnitType.PRESSURE, "TensionCutoffValue")]

        public Double TensionCutoffValue
        {
            get { return _TensionCutoffValue; }
            // Stores the cutoff stress and raises a change event with the old and new values only
            // when it differs.
            set
            {
                if (_TensionCutoffValue != value)
                {
                    Double valold = _TensionCutoffValue;
                    _TensionCutoffValue = value;
                    RaisePropertyChanged("TensionCutoffValue", valold, value);
                }
            }
        }
        #endregion
    }
}
