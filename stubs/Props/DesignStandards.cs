// Stand-in for the design standards library namespace DesignStandards: partial factors of limit-state design codes.

using System;
using System.Collections.Generic;
using RFC;

namespace DesignStandards
{
    /// <summary>Which design code (and variant) a standard follows.</summary>
    public enum DesignStandardType
    {
        [DescriptionWithFileLabel("Not Set", "NotSet")]
        NOT_SET,
        [DescriptionWithFileLabel("Eurocode 7 - Design Approach 1, Combination 1", "EurocodeG1")]
        EUROCODE_G1,
        [DescriptionWithFileLabel("Eurocode 7 - Design Approach 1, Combination 2", "EurocodeG2")]
        EUROCODE_G2,
        [DescriptionWithFileLabel("Eurocode 7 - Design Approach 2", "EurocodeG3")]
        EUROCODE_G3,
        [DescriptionWithFileLabel("Eurocode 7", "EurocodeGeneral")]
        EUROCODE_GENERAL,
        [DescriptionWithFileLabel("Eurocode 7 - Custom", "EurocodeCustom")]
        EUROCODE_CUSTOM,
        [DescriptionWithFileLabel("BS 8006", "BritishGeneral")]
        BRITISH_GENERAL,
        [DescriptionWithFileLabel("BS 8006 - Permanent", "BritishPermanent")]
        BRITISH_PERMANENT,
        [DescriptionWithFileLabel("BS 8006 - Temporary", "BritishTemporary")]
        BRITISH_TEMPORARY,
        [DescriptionWithFileLabel("User Defined", "User")]
        User,
    }

    /// <summary>
    /// A set of partial factors. The base holds the material and resistance factors shared by all
    /// codes; every factor is 1 unless set.
    /// </summary>
    public partial class DesignStandard
    {
        public DesignStandard()
        {
            GUID = Guid.NewGuid().ToString();
            Name = "None";
            DesignType = DesignStandardType.NOT_SET;
        }

        public string GUID { get; set; }

        public string Name { get; set; }

        public DesignStandardType DesignType { get; set; }

        /// <summary>False for built-in standards; only editable ones are saved.</summary>
        public bool editable { get; set; }

        public bool IsEurocode => this is EurocodeDesignStandard;

        public bool IsBS8006 => this is BSDesignStandard;

        public double EffectiveCohesion { get; set; } = 1;

        public double UndrainedStrength { get; set; } = 1;

        public double MaterialShearStrength { get; set; } = 1;

        public double EarthResistance { get; set; } = 1;

        public double TensilePlateStrength { get; set; } = 1;

        public double AnchorageShearStrength { get; set; } = 1;

        public double CompressiveStrength { get; set; } = 1;

        public double BondStrength { get; set; } = 1;

        public double SeismicCoefficient { get; set; } = 1;

        public virtual XObjectElement toXML(XObjectElement xStandard, XDocumentWithMetadata xDoc)
        {
            xStandard.Item("GUID", GUID);
            xStandard.Item("Name", Name);
            xStandard.Item("editable", editable);
            xStandard.Item("EffectiveCohesion", EffectiveCohesion);
            xStandard.Item("UndrainedStrength", UndrainedStrength);
            xStandard.Item("MaterialShearStrength", MaterialShearStrength);
            xStandard.Item("EarthResistance", EarthResistance);
            xStandard.Item("TensilePlateStrength", TensilePlateStrength);
            xStandard.Item("AnchorageShearStrength", AnchorageShearStrength);
            xStandard.Item("CompressiveStrength", CompressiveStrength);
            xStandard.Item("BondStrength", BondStrength);
            xStandard.Item("SeismicCoefficient", SeismicCoefficient);
            return xStandard;
        }

        public virtual void fromXML(XObjectElement xStandard, XDocumentWithMetadata xDoc)
        {
            if (xStandard == null)
            {
                return;
            }
            GUID = xStandard.Item("GUID", GUID);
            Name = xStandard.Item("Name", Name);
            editable = xStandard.Item("editable", editable);
            EffectiveCohesion = xStandard.Item("EffectiveCohesion", EffectiveCohesion);
            UndrainedStrength = xStandard.Item("UndrainedStrength", UndrainedStrength);
            MaterialShearStrength = xStandard.Item("MaterialShearStrength", MaterialShearStrength);
            EarthResistance = xStandard.Item("EarthResistance", EarthResistance);
            TensilePlateStrength = xStandard.Item("TensilePlateStrength", TensilePlateStrength);
            AnchorageShearStrength = xStandard.Item("AnchorageShearStrength", AnchorageShearStrength);
            CompressiveStrength = xStandard.Item("CompressiveStrength", CompressiveStrength);
            BondStrength = xStandard.Item("BondStrength", BondStrength);
            SeismicCoefficient = xStandard.Item("SeismicCoefficient", SeismicCoefficient);
        }
    }

    /// <summary>Eurocode 7 partial factors.</summary>
    public partial class EurocodeDesignStandard : DesignStandard
    {
        public EurocodeDesignStandard()
        {
            Name = "Eurocode 7";
            DesignType = DesignStandardType.EUROCODE_GENERAL;
        }

        public double PermanentFavourable { get; set; } = 1;

        public double VariableFavourable { get; set; } = 1;

        public double PermanentUnfavourable { get; set; } = 1;

        public double VariableUnfavourable { get; set; } = 1;

        public double CoefficientShearingResistance { get; set; } = 1;

        public double WeightDensity { get; set; } = 1;

        public override XObjectElement toXML(XObjectElement xStandard, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStandard, xDoc);
            xStandard.Item("PermanentFavourable", PermanentFavourable);
            xStandard.Item("VariableFavourable", VariableFavourable);
            xStandard.Item("PermanentUnfavourable", PermanentUnfavourable);
            xStandard.Item("VariableUnfavourable", VariableUnfavourable);
            xStandard.Item("CoefficientShearingResistance", CoefficientShearingResistance);
            xStandard.Item("WeightDensity", WeightDensity);
            return xStandard;
        }

        public override void fromXML(XObjectElement xStandard, XDocumentWithMetadata xDoc)
        {
            if (xStandard == null)
            {
                return;
            }
            base.fromXML(xStandard, xDoc);
            PermanentFavourable = xStandard.Item("PermanentFavourable", PermanentFavourable);
            VariableFavourable = xStandard.Item("VariableFavourable", VariableFavourable);
            PermanentUnfavourable = xStandard.Item("PermanentUnfavourable", PermanentUnfavourable);
            VariableUnfavourable = xStandard.Item("VariableUnfavourable", VariableUnfavourable);
            CoefficientShearingResistance = xStandard.Item("CoefficientShearingResistance", CoefficientShearingResistance);
            WeightDensity = xStandard.Item("WeightDensity", WeightDensity);
        }
    }

    /// <summary>BS 8006 partial factors.</summary>
    public partial class BSDesignStandard : DesignStandard
    {
        public BSDesignStandard()
        {
            Name = "BS 8006";
            DesignType = DesignStandardType.BRITISH_GENERAL;
        }

        public double ExternalDeadFavourable { get; set; } = 1;

        public double ExternalLiveFavourable { get; set; } = 1;

        public double ExternalDeadUnfavourable { get; set; } = 1;

        public double ExternalLiveUnfavourable { get; set; } = 1;

        public double SoilUnfavourable { get; set; } = 1;

        public double SoilFavourable { get; set; } = 1;

        public double EffectiveFriction { get; set; } = 1;

        public override XObjectElement toXML(XObjectElement xStandard, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStandard, xDoc);
            xStandard.Item("ExternalDeadFavourable", ExternalDeadFavourable);
            xStandard.Item("ExternalLiveFavourable", ExternalLiveFavourable);
            xStandard.Item("ExternalDeadUnfavourable", ExternalDeadUnfavourable);
            xStandard.Item("ExternalLiveUnfavourable", ExternalLiveUnfavourable);
            xStandard.Item("SoilUnfavourable", SoilUnfavourable);
            xStandard.Item("SoilFavourable", SoilFavourable);
            xStandard.Item("EffectiveFriction", EffectiveFriction);
            return xStandard;
        }

        public override void fromXML(XObjectElement xStandard, XDocumentWithMetadata xDoc)
        {
            if (xStandard == null)
            {
                return;
            }
            base.fromXML(xStandard, xDoc);
            ExternalDeadFavourable = xStandard.Item("ExternalDeadFavourable", ExternalDeadFavourable);
            ExternalLiveFavourable = xStandard.Item("ExternalLiveFavourable", ExternalLiveFavourable);
            ExternalDeadUnfavourable = xStandard.Item("ExternalDeadUnfavourable", ExternalDeadUnfavourable);
            ExternalLiveUnfavourable = xStandard.Item("ExternalLiveUnfavourable", ExternalLiveUnfavourable);
            SoilUnfavourable = xStandard.Item("SoilUnfavourable", SoilUnfavourable);
            SoilFavourable = xStandard.Item("SoilFavourable", SoilFavourable);
            EffectiveFriction = xStandard.Item("EffectiveFriction", EffectiveFriction);
        }
    }

    /// <summary>Builds the built-in design standards.</summary>
    public static partial class ManageDesignStandards
    {
        /// <summary>
        /// The seven built-in, read-only standards: none, Eurocode 7 design approach 1 combinations
        /// 1 and 2, design approach 2, and BS 8006 general, permanent and temporary works. Each keeps
        /// one ID, made from its design type, so a saved selection finds it again.
        /// </summary>
        public static List<DesignStandard> CreateDefaultDesignStandards()
        {
            List<DesignStandard> standards = new List<DesignStandard>
            {
                new DesignStandard { Name = "None", DesignType = DesignStandardType.NOT_SET },
                new EurocodeDesignStandard
                {
                    Name = "Eurocode 7 - Design Approach 1, Combination 1",
                    DesignType = DesignStandardType.EUROCODE_G1,
                    PermanentUnfavourable = 1.35,
                    VariableUnfavourable = 1.5,
                },
                new EurocodeDesignStandard
                {
                    Name = "Eurocode 7 - Design Approach 1, Combination 2",
                    DesignType = DesignStandardType.EUROCODE_G2,
                    VariableUnfavourable = 1.3,
                    EffectiveCohesion = 1.25,
                    CoefficientShearingResistance = 1.25,
                    UndrainedStrength = 1.4,
                },
                new EurocodeDesignStandard
                {
                    Name = "Eurocode 7 - Design Approach 2",
                    DesignType = DesignStandardType.EUROCODE_G3,
                    PermanentUnfavourable = 1.35,
                    VariableUnfavourable = 1.5,
                    EarthResistance = 1.1,
                },
                new BSDesignStandard { Name = "BS 8006 - General", DesignType = DesignStandardType.BRITISH_GENERAL },
                new BSDesignStandard { Name = "BS 8006 - Permanent", DesignType = DesignStandardType.BRITISH_PERMANENT, SoilUnfavourable = 1.5, ExternalLiveUnfavourable = 1.3 },
                new BSDesignStandard { Name = "BS 8006 - Temporary", DesignType = DesignStandardType.BRITISH_TEMPORARY, SoilUnfavourable = 1.3, ExternalLiveUnfavourable = 1.3 },
            };
            standards.ForEach(s => s.GUID = "BuiltIn." + s.DesignType.GetEnumFileLabel());
            return standards;
        }
    }

    /// <summary>Controller of the design standard settings view.</summary>
    public partial class DesignStandardSettingsController
    {
    }
}
