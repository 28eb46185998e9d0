/*
 * Models Mohr-Coulomb material strength with two parameters, cohesion and friction angle (Phi).
 * Each parameter is a dynamic property whose provider is chosen again on every read: block-model
 * data when its metadata says to use block data, otherwise a standard provider holding one value.
 * restoreDefaults, or a clone's initializer, must set both properties before the getters, XML
 * methods or UpdateBlockModelParametersDisabled run, since those dereference _cohesion and _phi
 * and look up metadata entries with First(). The standard values and use-block-model flags are
 * what toXML and fromXML persist, and what ConvertToUnit rescales.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RFC;
using RFC.PropertyDefinitions;
using Slide3.PropertyDefinitions;
using Slide3BlockModel;

namespace Slide3
{
    public class MohrCoulombStrength : strength
    {
        public MohrCoulombStrength(MaterialData m)
            : base(m) { }
        /// <summary>
        /// Returns a copy bound to the supplied material m; the two standard values and both
        /// use-block-model flags carry over.
        /// </summary>
        public override strength internal_clone(MaterialData m)
        {
            // The clone gets its own properties and standard providers, carrying this instance's
            // values, so editing one does not change the other.
            var clone = new MohrCoulombStrength(m)
                {
                    Phi = new DynamicProperty<double>(this.Phi),
                    Cohesion = new DynamicProperty<double>(this.Cohesion),
                    _phiStandardProvider = new StandardProvider<double>(this._phiStandardProvider.Value),
                    _cohesionStandardProvider = new StandardProvider<double>(this._cohesionStandardProvider.Value)
                };
            // The flag is then copied again onto the metadata the clone now holds, so the clone
            // does not depend on how that metadata was built.
            clone.Phi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = this.Phi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
            clone.Cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = this.Cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
            return clone;
        }

        /// <summary>
        /// Replaces both properties with new ones, so earlier flags and attached providers are
        /// dropped rather than merged.
        /// </summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            var cohesionDynProp = new DynamicProperty<Double>();
            // The metadata list must keep a UseBlockModelParamMeta and a BlockModelParamExistsMeta
            // entry, because other members fetch them with First() and would throw if either were
            // missing.
            cohesionDynProp.metaData = new List<MetaData>()
            {
                new DescriptionMeta()
                {
                    name = "Cohesion"
                },
                new BlockModelProviderMeta( () => (material.StagedProject as SlideProject).TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.Cohesion)),
                new BlockModelParamExistsMeta()
                {
                    disabled = false,
                    blockModelParamExists = disabled => (material.StagedProject as SlideProject).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.Cohesion, disabled),
                },
                new UseBlockModelParamMeta()
                {
                    useBlockModelParam = false
                }
            };
            this.Cohesion = cohesionDynProp;
            // The cohesion default comes from the supplied Units, so it is expressed in the
            // project's pressure unit.
            _cohesionStandardProvider.SetUnderDefaultContext(units.convert_pressure(0.001, 4));
            this.Cohesion.UpdatedProvider(_cohesionStandardProvider);
            var phiDynProp = new DynamicProperty<Double>();
            phiDynProp.metaData = new List<MetaData>()
            {
                new DescriptionMeta()
                {
                    name = "Phi"
                },
                new BlockModelProviderMeta( () => (material.StagedProject as SlideProject).TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.Phi)),
                new BlockModelParamExistsMeta()
                {
                    disabled = false,
                    blockModelParamExists = disabled => (material.StagedProject as SlideProject).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.Phi, disabled),
                },
                new UseBlockModelParamMeta()
                {
                    useBlockModelParam = false
                }
            };
            this.Phi = phiDynProp;
            // The Phi default of 35 lies inside the [0,90) range declared on the property.
            _phiStandardProvider.SetUnderDefaultContext(35);
            this.Phi.UpdatedProvider(_phiStandardProvider);
        }
        /// <summary>
        /// Standard values are written even when block data is in use, so the flag and the fallback
        /// value both survive a save.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.MOHR_COULOMB));
            xStrength.Item("Phi", _phiStandardProvider.Value);
            xStrength.Item("UseBlockModelPhi", _phi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            xStrength.Item("Cohesion", _cohesionStandardProvider.Value);
            xStrength.Item("UseBlockModelCohesion", _cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            return xStrength;
        }
        /// <summary>
        /// Each read passes the current value as the fallback, so an element absent from the file
        /// leaves that value unchanged.
        /// </summary>
        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            _phiStandardProvider.Value = xStrength.Item("Phi", _phiStandardProvider.Value);
            _phi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = xStrength.Item("UseBlockModelPhi", _phi.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);

            // When a FrictionAngle element is present it overrides the Phi value read above, so
            // files that store the angle under that name still load.
            string altPhi = "FrictionAngle";
            if (xStrength.ObjectElement(altPhi) != null)
            {
                 _phiStandardProvider.Value = xStrength.Item("FrictionAngle", _phiStandardProvider.Value);
            }

            _cohesionStandardProvider.Value = xStrength.Item("Cohesion", _cohesionStandardProvider.Value);
            _cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = xStrength.Item("UseBlockModelCohesion", _cohesion.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
        }

        /// <summary>
        /// Only cohesion is rescaled, as a STRESS quantity; Phi is an angle and stays as it is.
        /// Block-model data is not touched here.
        /// </summary>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            _cohesionStandardProvider.Value = Units.SpecialConversions(_cohesionStandardProvider.Value, oldUnit, newUnit, Unit.UnitType.STRESS, 3);
            RaisePropertyChanged("Cohesion");
        }

        /// <summary>
        /// If proj is not a SlideProject the tree has a root but no strength nodes.
        /// </summary>
        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject sp = proj as SlideProject;
            RFCPropertyTree ret = new RFCPropertyTree(this);
            if(sp != null)
            {
                int strengthPath = ret.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.EXCLUDE_MODELESS_NODES);
                ret.AddNodeAsChild(strengthPath, "Cohesion");
                ret.AddNodeAsChild(strengthPath, "Phi");
                ret.AddNodeAsChild(strengthPath, "isTensile", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.EXCLUDE_MODELESS_NODES));
                // The TensileStrength node is added only when isTensile is true at the moment the
                // tree is built.
                if(isTensile)
                    ret.AddNodeAsChild(strengthPath, "TensileStrength");
            }
            return ret;
        }

        /// <summary>
        /// Reads the standard provider directly, ignoring whether block-model data is selected.
        /// </summary>
        public double GetStandardCohesion()
        {
            return _cohesionStandardProvider.Value;
        }
        /// <summary>
        /// Writes the standard value without raising a change notification.
        /// </summary>
        public void SetStandardCohesion(double val)
        {
            _cohesionStandardProvider.Value = val;
        }
        [SearchableProperty(true, true)]
        [BlockModelProperty()]
        [StatisticalProperty]
        [DisplayProperty("Cohesion", "[0,inf)", Unit.UnitType.STRESS, "Cohesion")]
        public DynamicProperty<double> Cohesion 
        {
            // Selecting the provider on every read lets a toggled use-block-model flag take effect
            // at the next read without reassigning the property; the block-model provider is
            // rebuilt on each such read.
            get 
            {
                if(BlockModelHelperFunctions.UseBlockData(_cohesion.metaData))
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
                // The comparison is by reference, so assigning the same instance raises no event,
                // while handlers receive both the old and new objects.
                if (_cohesion != value)
                {
                    var oldValue = _cohesion;
                    _cohesion = value;
                    RaisePropertyChanged("Cohesion", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Like the cohesion accessors, these bypass block-model selection and raise no
        /// notification.
        /// </summary>
        public double GetStandardPhi()
        {
            return _phiStandardProvider.Value;
        }
        public void SetStandardPhi(double val)
        {
            _phiStandardProvider.Value = val;
        }
        [SearchableProperty(true, true)]
        [BlockModelProperty()]
        [StatisticalProperty]
        [DisplayProperty("Phi", "[0,90)", Unit.UnitType.ANGLE, "Phi")]
        public DynamicProperty<double> Phi
        {
            // Provider selection mirrors the Cohesion getter, using the Phi metadata.
            get 
            {
                if (BlockModelHelperFunctions.UseBlockData(_phi.metaData))
                {
                    _phi.UpdatedProvider(BlockModelHelperFunctions.BuildBlockModelDataProviderFromMeta(_phi.metaData));
                }
                else
                {
                    _phi.UpdatedProvider(_phiStandardProvider);
                }
                return _phi; 
            }
            set 
            {
                if (_phi != value)
                {
                    var oldValue = _phi;
                    _phi = value;
                    RaisePropertyChanged("Phi", oldValue, value);
                }
            }
        }
               
        /// <summary>
        /// Shear strength as a LaTeX string; for example c' = 10, sigma'_n = 100 and phi' = 30 give
        /// tau = 10 + 100 x 0.577, about 67.7.
        /// </summary>
        public override string Formula
        {
            get
            {
                return @"\tau = c' + \sigma'_{n} \tan{\phi'}";
            }
        }

        /// <summary>
        /// Null until restoreDefaults or a clone's initializer assigns them.
        /// </summary>
        private DynamicProperty<double> _cohesion;
        private DynamicProperty<double> _phi;
        /// <summary>
        /// Created with the instance; these hold the single-value parameters that the getters fall
        /// back to.
        /// </summary>
        private StandardProvider<double> _cohesionStandardProvider = new StandardProvider<double>();
        private StandardProvider<double> _phiStandardProvider = new StandardProvider<double>();

        /// <summary>
        /// Reads through the property getters, so each call also reselects the providers as a side
        /// effect.
        /// </summary>
        public override void UpdateBlockModelParametersDisabled()
        {
            // The ContainsKey check avoids a lookup failure when the statistics map has no
            // Cohesion entry; a parameter already in use there counts as disabled for block-model
            // use.
            bool isCohesionTempBlockModelUsed = this.GetStatsMap().ContainsKey("Cohesion") ? this.GetStatsMap()["Cohesion"].isInUse : false;
            // Disabled is true when the project reports the block-model parameter as not enabled,
            // or when it is already in use in the statistics map.
            this.Cohesion.metaData.OfType<BlockModelParamExistsMeta>().First().disabled = !(material.StagedProject as SlideProject).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.Cohesion, false) || isCohesionTempBlockModelUsed;
            this.Cohesion.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip = GetDisabledBlockModelTooltip(material.StagedProject as SlideProject, Slide3BlockModelDataTypeNamesSingleton.Instance.Cohesion);

            // Phi follows the same rule as cohesion, keyed by "Phi" in the statistics map.
            bool isPhiTempBlockModelUsed = this.GetStatsMap().ContainsKey("Phi") ? this.GetStatsMap()["Phi"].isInUse : false;
            this.Phi.metaData.OfType<BlockModelParamExistsMeta>().First().disabled = !(material.StagedProject as SlideProject).IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.Phi, false) || isPhiTempBlockModelUsed;
            this.Phi.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip = GetDisabledBlockModelTooltip(material.StagedProject as SlideProject, Slide3BlockModelDataTypeNamesSingleton.Instance.Phi);
        }
    }
}
