/*
 * An anisotropic strength point whose dip and dip direction can each come from a fixed value or
 * from the project's temporary block model. Each angle is a DynamicProperty whose metadata holds a
 * description, a lazy block model lookup, an enablement check and a use-block flag. The GetCurrent
 * provider overrides rebind each property from its flag on every call. The flags travel through
 * XML and clone with the base fields, and restoreDefault rebuilds both properties with the flags
 * cleared.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using RFC.PropertyDefinitions;
using RFC;
using Slide3BlockModel;
using Slide3.PropertyDefinitions;

namespace Slide3
{
    public class SlideGeneralizedAnisotropicPoint : GeneralizedAnisotropicPoint
    {
        private SlideProject _proj;

        /// <summary>
        /// True while the project holds a temporary block model strength function. Availability of
        /// block data for each angle is checked separately, through that property's metadata.
        /// </summary>
        public bool BlockModelExists => _proj.TempBlockModelStrengthFunction != null;
        public bool BlockModelDipExists => _dip.metaData.BlockDataExists();
        /// <summary>
        /// Rebinding on each call means a changed flag or a newly loaded block model takes effect
        /// the next time the provider is requested. Block data gets a freshly built provider;
        /// otherwise the fixed-value provider is used.
        /// </summary>
        protected override DynamicProperty<double> GetCurrentDipProvider()
        {
            if (_dip.metaData.UseBlockData())
                _dip.UpdatedProvider(_dip.metaData.BuildBlockModelDataProviderFromMeta());
            else
                _dip.UpdatedProvider(_dipStandardProvider);

            return _dip;
        }
        protected override DynamicProperty<double> GetCurrentDipDirProvider()
        {
            if (_dipDir.metaData.UseBlockData())
                _dipDir.UpdatedProvider(_dipDir.metaData.BuildBlockModelDataProviderFromMeta());
            else
                _dipDir.UpdatedProvider(_dipDirectionStandardProvider);

            return _dipDir;
        }
        public bool BlockModelDipDirectionExists => _dipDir.metaData.BlockDataExists();
        
        [SubDialogProperty("Select", "")]
        [DisplayName("Block Data")]
        public object BlockModelDipDipDirOptions { get; }
        
        /// <summary>
        /// _proj is set before restoreDefault because the block-aware properties are built only
        /// when it is non-null. A project that is not a SlideProject leaves _proj null and the base
        /// defaults in place.
        /// </summary>
        public SlideGeneralizedAnisotropicPoint(IStagedProject proj)
        {
            _proj = proj as SlideProject;

            restoreDefault();
        }

        /// <summary>
        /// Both flags are read before base.fromXML handles the rest. First() needs a
        /// UseBlockModelParamMeta entry in each metadata list, as the lists built by restoreDefault
        /// have.
        /// </summary>
        public override void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            _dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = xStageFactors.Item("UseBlockModelDip", _dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            _dipDir.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam = xStageFactors.Item("UseBlockModelDipDirection", _dipDir.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            base.fromXML(xStageFactors, xDoc);
        }

        /// <summary>
        /// Writes both flags under the same keys fromXML reads, then lets the base class add its
        /// fields.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            xStageFactors.Item("UseBlockModelDip", _dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            xStageFactors.Item("UseBlockModelDipDirection", _dipDir.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam);
            return base.toXML(xStageFactors, xDoc);
        }

        /// <summary>
        /// The copy gets new StandardProvider instances holding the same values, so its fixed
        /// angles are independent of this object. They are bound when its GetCurrent methods next
        /// rebind.
        /// </summary>
        public override GeneralizedAnisotropicPoint clone()
        {
            SlideGeneralizedAnisotropicPoint new_factor_anisotropic_dip = new SlideGeneralizedAnisotropicPoint(_proj);
            new_factor_anisotropic_dip._dipStandardProvider = new StandardProvider<double>(this._dipStandardProvider.Value);
            new_factor_anisotropic_dip._dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam =
                this._dip.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
            
            new_factor_anisotropic_dip._dipDirectionStandardProvider = new StandardProvider<double>(this._dipDirectionStandardProvider.Value);
            new_factor_anisotropic_dip._dipDir.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam =
                this._dipDir.metaData.OfType<UseBlockModelParamMeta>().First().useBlockModelParam;
            
            new_factor_anisotropic_dip.A1 = this.A1;
            new_factor_anisotropic_dip.A2 = this.A2;
            new_factor_anisotropic_dip.B1 = this.B1;
            new_factor_anisotropic_dip.B2 = this.B2;
            new_factor_anisotropic_dip.SurfaceID = this.SurfaceID;
            new_factor_anisotropic_dip.SurfaceName = this.SurfaceName;
            new_factor_anisotropic_dip.MaterialID = this.MaterialID;
            new_factor_anisotropic_dip.MaterialName = this.MaterialName;

            return new_factor_anisotropic_dip;

        }

        /// <summary>
        /// Base defaults are restored first. Dip and DipDir are then replaced with properties bound
        /// to the standard providers, with the use-block flag set to false. The lookups are lambdas
        /// that read _proj.TempBlockModelStrengthFunction when invoked; the null-conditional chain
        /// returns null when no block model is loaded.
        /// </summary>
        public override void restoreDefault()
        {
            base.restoreDefault();

            if (_proj != null)
            {
                Dip = new DynamicProperty<double>()
                {
                    metaData = new List<MetaData> {
                        new DescriptionMeta() { name = "Dip" },
                        new BlockModelProviderMeta(() => _proj.TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.Dip)),
                        new BlockModelParamExistsMeta(){blockModelParamExists = (disabled => _proj.IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.Dip, disabled)) },
                        new UseBlockModelParamMeta() { useBlockModelParam = false }
                    }
                };
                Dip.UpdatedProvider(_dipStandardProvider);

                DipDir = new DynamicProperty<double>
                {
                    metaData = new List<MetaData> {
                        new DescriptionMeta() { name = "Dip Direction" },
                        new BlockModelProviderMeta(() => _proj.TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType<double>(Slide3BlockModelDataTypeNamesSingleton.Instance.DipDirection)),
                        new BlockModelParamExistsMeta(){blockModelParamExists = (disabled => _proj.IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.DipDirection, disabled)) },
                        new UseBlockModelParamMeta() { useBlockModelParam = false }
                    }
                };
                DipDir.UpdatedProvider(_dipDirectionStandardProvider);
            }
        }
    }
}
