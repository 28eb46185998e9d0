// Stand-in for the framework's support model (namespace RFC): support kinds, their settings and the support property that holds one of each.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace RFC
{
    /// <summary>
    /// Kind of support. Several spellings name the same kind; each group of equal values is one
    /// kind (end anchored, geotextile, grouted tieback, grouted tieback with friction, micro pile,
    /// soil nail, pile from a pile-analysis file, user defined).
    /// </summary>
    public enum BoltType
    {
        [DescriptionWithFileLabel("End Anchored", "EndAnchored")]
        Default = 0,
        [DescriptionWithFileLabel("End Anchored", "EndAnchored")]
        ENDBEARING_SOIL_NAIL = 0,
        [DescriptionWithFileLabel("End Anchored", "EndAnchored")]
        GroutedTieback = 0,

        [DescriptionWithFileLabel("Geotextile", "Geotextile")]
        GeoTextile = 1,
        [DescriptionWithFileLabel("Geotextile", "Geotextile")]
        GEOTEXTILE = 1,
        [DescriptionWithFileLabel("Geotextile", "Geotextile")]
        Geocomposite = 1,
        [DescriptionWithFileLabel("Geotextile", "Geotextile")]
        GEOTEXTILE_STRIP = 1,
        [DescriptionWithFileLabel("Geotextile", "Geotextile")]
        GEOTEXT_BAND = 1,
        [DescriptionWithFileLabel("Geotextile", "Geotextile")]
        GEOTEXTILE_TYPE = 1,

        [DescriptionWithFileLabel("Grouted Tieback", "GroutedTieback")]
        Cable = 2,
        [DescriptionWithFileLabel("Grouted Tieback", "GroutedTieback")]
        REINFORCING_BAR = 2,
        [DescriptionWithFileLabel("Grouted Tieback", "GroutedTieback")]
        Grouted = 2,

        [DescriptionWithFileLabel("Grouted Tieback with Friction", "GroutedTiebackWithFriction")]
        Micropile = 3,
        [DescriptionWithFileLabel("Grouted Tieback with Friction", "GroutedTiebackWithFriction")]
        STRUCTURAL_ELEMENT_N = 3,
        [DescriptionWithFileLabel("Grouted Tieback with Friction", "GroutedTiebackWithFriction")]
        GroutedTiebackWithFriction = 3,

        [DescriptionWithFileLabel("Micro Pile", "MicroPile")]
        Rockbolt = 4,
        [DescriptionWithFileLabel("Micro Pile", "MicroPile")]
        MICRO_PILE = 4,
        [DescriptionWithFileLabel("Micro Pile", "MicroPile")]
        MicroPile = 4,

        [DescriptionWithFileLabel("Soil Nail", "SoilNail")]
        Soilnail = 5,
        [DescriptionWithFileLabel("Soil Nail", "SoilNail")]
        SOIL_NAIL = 5,
        [DescriptionWithFileLabel("Soil Nail", "SoilNail")]
        SoilNail = 5,

        [DescriptionWithFileLabel("Pile (from file)", "PileFromFile")]
        RSPile = 6,
        [DescriptionWithFileLabel("Pile (from file)", "PileFromFile")]
        RSPILE = 6,
        [DescriptionWithFileLabel("Pile (from file)", "PileFromFile")]
        RSPILE_TYPE = 6,

        [DescriptionWithFileLabel("User Defined", "UserDefined")]
        RockScrew = 7,
        [DescriptionWithFileLabel("User Defined", "UserDefined")]
        USERDEF_BOLT = 7,
        [DescriptionWithFileLabel("User Defined", "UserDefined")]
        UserDefined = 7,
    }

    public enum BoltForceOrientation
    {
        [DescriptionWithFileLabel("Across Strip", "AcrossStrip")]
        ACROSS_STRIP,
        [DescriptionWithFileLabel("Inline", "Inline")]
        INLINE,
        [DescriptionWithFileLabel("Induced", "Induced")]
        INDUCED,
        [DescriptionWithFileLabel("User Defined", "UserDefined")]
        USER_DEFINED,
        [DescriptionWithFileLabel("Tension Only", "TensionOnly")]
        TENSION_ONLY,
    }

    public enum BoltShearStrengthModel
    {
        [DescriptionWithFileLabel("Undefined", "Undefined")]
        Undefined,
        [DescriptionWithFileLabel("Unconfined", "Unconfined")]
        Unconfined,
        [DescriptionWithFileLabel("Smooth Bolt", "SmoothBolt")]
        SMOOTH_BOLT,
    }

    public enum GeosyntheticShearStrengthInputType
    {
        [DescriptionWithFileLabel("Coefficient of Interaction", "Interaction")]
        Interaction,
        [DescriptionWithFileLabel("Friction Angle", "FrictionAngle")]
        FrictionAngle,
        [DescriptionWithFileLabel("Friction Factor", "FrictionFactor")]
        FrictionFactor,
        [DescriptionWithFileLabel("Adhesion and Friction Angle", "AdhesionFrictionAngle")]
        SLIDE_2D,
    }

    public enum GeosyntheticConnectionStrengthInput
    {
        [DescriptionWithFileLabel("Constant", "Constant")]
        CONSTANT = 0,
        [DescriptionWithFileLabel("Constant", "Constant")]
        Constant = 0,
        [DescriptionWithFileLabel("Depth Dependent", "DepthDependent")]
        DEPTH_DEPENDENT = 1,
    }

    /// <summary>Whether a support's force is applied actively or mobilised passively.</summary>
    public enum eActiveApplicationType
    {
        [DescriptionWithFileLabel("Passive", "Passive")]
        PASSIVE,
        [DescriptionWithFileLabel("Active", "Active")]
        ACTIVE,
    }

    public enum MicroPileForceDirection
    {
        [DescriptionWithFileLabel("Compressive", "Compressive")]
        Compressive,
        [DescriptionWithFileLabel("Tensile", "Tensile")]
        Tensile,
    }

    /// <summary>A support whose pullout strength can depend on the surrounding material.</summary>
    public partial interface IMaterialDependent
    {
        bool MaterialDependent { get; }
    }

    public partial interface IAdhesion
    {
    }

    public partial interface IFrictionAngle
    {
    }

    /// <summary>A support with pullout and stripping settings shown in their own tree.</summary>
    public partial interface IPulloutStripping
    {
        RFCPropertyTree GetPulloutStrippingTree();
    }

    /// <summary>A support with shear settings shown in their own tree.</summary>
    public partial interface IShear
    {
        RFCPropertyTree GetShearTree();
    }

    /// <summary>A support with design (partial) factors shown in their own tree.</summary>
    public partial interface IDesignFactors
    {
        RFCPropertyTree GetDesignFactorTree();
    }

    /// <summary>
    /// Connection strength at a vertical stress, for geosynthetics with depth-dependent strength.
    /// </summary>
    public partial class DepthDependentPoint : PropertyChangedRaiser
    {
        public double VerticalStress { get; set; }

        public double ConnectionStrength { get; set; }

        public XObjectElement toXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            xPoint.Item("VerticalStress", VerticalStress);
            xPoint.Item("ConnectionStrength", ConnectionStrength);
            return xPoint;
        }

        public void fromXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            VerticalStress = xPoint.Item("VerticalStress", VerticalStress);
            ConnectionStrength = xPoint.Item("ConnectionStrength", ConnectionStrength);
        }
    }

    /// <summary>
    /// Bond strength, adhesion and friction angle of a support in one material.
    /// </summary>
    public partial class AnchorPulloutStrength
    {
        public AnchorPulloutStrength(string soilID)
        {
            this.soilID = soilID;
        }

        public string soilID { get; set; }

        public double bond_strength { get; set; }

        public double adhesion { get; set; }

        public double friction_angle { get; set; }

        public AnchorPulloutStrength clone()
        {
            return (AnchorPulloutStrength)MemberwiseClone();
        }
    }

    /// <summary>
    /// Settings of one support kind. Common-type strings name a catalogue entry the values came from.
    /// </summary>
    public abstract partial class Bolt : PropertyChangedRaiser
    {
        protected string _commonType = string.Empty;
        protected string _shortCommonType = string.Empty;
        protected string _commonTypeTooltip = string.Empty;

        public abstract BoltType BoltType { get; }

        public string CommonType
        {
            get { return _commonType; }
            set { SetField(ref _commonType, value, "CommonType"); }
        }

        public string ShortCommonType
        {
            get { return _shortCommonType; }
            set { SetField(ref _shortCommonType, value, "ShortCommonType"); }
        }

        public string CommonTypeTooltip
        {
            get { return _commonTypeTooltip; }
            set { SetField(ref _commonTypeTooltip, value, "CommonTypeTooltip"); }
        }

        public abstract Bolt clone();

        /// <summary>Copies the common-type strings; subclasses copy their own settings.</summary>
        public virtual void copyFrom(Bolt temp)
        {
            if (temp == null)
            {
                return;
            }
            CommonType = temp.CommonType;
            ShortCommonType = temp.ShortCommonType;
            CommonTypeTooltip = temp.CommonTypeTooltip;
        }

        public virtual void restoreDefaults(Units units)
        {
            CommonType = string.Empty;
            ShortCommonType = string.Empty;
            CommonTypeTooltip = string.Empty;
        }

        public virtual void ConvertToUnit(Units oldUnit, Units newUnit)
        {
        }

        /// <summary>Writes the kind's file label and the common-type strings.</summary>
        public virtual XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            xBoltData.Item("BoltTypeName", EnumViewConverter.GetEnumFileLabel(BoltType));
            xBoltData.Item("CommonType", _commonType);
            xBoltData.Item("ShortCommonType", _shortCommonType);
            xBoltData.Item("CommonTypeTooltip", _commonTypeTooltip);
            return xBoltData;
        }

        public virtual void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            CommonType = xBoltData.Item("CommonType", _commonType);
            ShortCommonType = xBoltData.Item("ShortCommonType", _shortCommonType);
            CommonTypeTooltip = xBoltData.Item("CommonTypeTooltip", _commonTypeTooltip);
        }

        /// <summary>The property tree of these settings: the catalogue type.</summary>
        public virtual RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            tree.AddNodeToRoot("CommonType", eRFCPropertyTreeFilters.READ_ONLY);
            return tree;
        }

        /// <summary>The general part of the tree; active tells whether the force is applied actively.</summary>
        public virtual RFCPropertyTree buildGeneralTree(IStagedProject proj, bool active)
        {
            return buildTree(proj);
        }

        /// <summary>Sets a field and raises the change (with old and new value) when the value differs.</summary>
        protected void SetField<T>(ref T field, T value, string name)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                T old = field;
                field = value;
                RaisePropertyChanged(name, old, value);
            }
        }

        /// <summary>Converts a value given in the reference system (MN, m, MPa) into the given units.</summary>
        protected static double FromReference(Units units, double value, Unit.UnitType type)
        {
            return Units.SpecialConversions(value, new Units(Units.UnitSystem.SI), units, type, 4);
        }

        protected static double ConvertValue(double value, Units oldUnit, Units newUnit, Unit.UnitType type)
        {
            return Units.SpecialConversions(value, oldUnit, newUnit, type, 4);
        }
    }

    /// <summary>Settings shared by the bar-type supports.</summary>
    public abstract partial class BarBolt : Bolt
    {
        public BoltForceOrientation ForceOrientation { get; set; }

        public double TensileCapacity { get; set; }

        public double PlateCapacity { get; set; }

        public bool MaterialDependent { get; set; }

        public bool UseShearCapacity { get; set; }

        public double ShearCapacity { get; set; }

        public bool UseCompressionCapacity { get; set; }

        public double CompressionCapacity { get; set; }

        public string NutCapacityType { get; set; } = string.Empty;

        public string PlateCapacityType { get; set; } = string.Empty;

        public override void copyFrom(Bolt temp)
        {
            base.copyFrom(temp);
            BarBolt other = temp as BarBolt;
            if (other == null)
            {
                return;
            }
            ForceOrientation = other.ForceOrientation;
            TensileCapacity = other.TensileCapacity;
            PlateCapacity = other.PlateCapacity;
            MaterialDependent = other.MaterialDependent;
            UseShearCapacity = other.UseShearCapacity;
            ShearCapacity = other.ShearCapacity;
            UseCompressionCapacity = other.UseCompressionCapacity;
            CompressionCapacity = other.CompressionCapacity;
            NutCapacityType = other.NutCapacityType;
            PlateCapacityType = other.PlateCapacityType;
        }

        /// <summary>Defaults (reference units MN, m): 0.1 tensile, 0.1 plate, 0.02 shear and compression capacity.</summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            ForceOrientation = BoltForceOrientation.INLINE;
            TensileCapacity = FromReference(units, 0.1, Unit.UnitType.FORCE);
            PlateCapacity = FromReference(units, 0.1, Unit.UnitType.FORCE);
            MaterialDependent = false;
            UseShearCapacity = false;
            ShearCapacity = FromReference(units, 0.02, Unit.UnitType.FORCE);
            UseCompressionCapacity = false;
            CompressionCapacity = FromReference(units, 0.02, Unit.UnitType.FORCE);
            NutCapacityType = string.Empty;
            PlateCapacityType = string.Empty;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            TensileCapacity = ConvertValue(TensileCapacity, oldUnit, newUnit, Unit.UnitType.FORCE);
            PlateCapacity = ConvertValue(PlateCapacity, oldUnit, newUnit, Unit.UnitType.FORCE);
            ShearCapacity = ConvertValue(ShearCapacity, oldUnit, newUnit, Unit.UnitType.FORCE);
            CompressionCapacity = ConvertValue(CompressionCapacity, oldUnit, newUnit, Unit.UnitType.FORCE);
        }

        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("ForceOrientation", EnumViewConverter.GetEnumFileLabel(ForceOrientation));
            xBoltData.Item("TensileCapacity", TensileCapacity);
            xBoltData.Item("PlateCapacity", PlateCapacity);
            xBoltData.Item("MaterialDependent", MaterialDependent);
            xBoltData.Item("UseShearCapacity", UseShearCapacity);
            xBoltData.Item("ShearCapacity", ShearCapacity);
            xBoltData.Item("UseCompressionCapacity", UseCompressionCapacity);
            xBoltData.Item("CompressionCapacity", CompressionCapacity);
            xBoltData.Item("NutCapacityType", NutCapacityType);
            xBoltData.Item("PlateCapacityType", PlateCapacityType);
            return xBoltData;
        }

        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xBoltData, xDoc);
            string orientation = xBoltData.Item("ForceOrientation", EnumViewConverter.GetEnumFileLabel(ForceOrientation));
            ForceOrientation = (BoltForceOrientation)EnumViewConverter.GetEnumValueFromFileLabel(typeof(BoltForceOrientation), orientation);
            TensileCapacity = xBoltData.Item("TensileCapacity", TensileCapacity);
            PlateCapacity = xBoltData.Item("PlateCapacity", PlateCapacity);
            MaterialDependent = xBoltData.Item("MaterialDependent", MaterialDependent);
            UseShearCapacity = xBoltData.Item("UseShearCapacity", UseShearCapacity);
            ShearCapacity = xBoltData.Item("ShearCapacity", ShearCapacity);
            UseCompressionCapacity = xBoltData.Item("UseCompressionCapacity", UseCompressionCapacity);
            CompressionCapacity = xBoltData.Item("CompressionCapacity", CompressionCapacity);
            NutCapacityType = xBoltData.Item("NutCapacityType", NutCapacityType);
            PlateCapacityType = xBoltData.Item("PlateCapacityType", PlateCapacityType);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = base.buildTree(proj);
            tree.AddNodeToRoot("ForceOrientation");
            int capacity = tree.AddNodeToRoot("Capacity");
            tree.AddNodeAsChild(capacity, "TensileCapacity");
            tree.AddNodeAsChild(capacity, "PlateCapacity");
            tree.AddNodeAsChild(capacity, "UseShearCapacity");
            if (UseShearCapacity)
            {
                tree.AddNodeAsChild(capacity, "ShearCapacity");
            }
            tree.AddNodeAsChild(capacity, "UseCompressionCapacity");
            if (UseCompressionCapacity)
            {
                tree.AddNodeAsChild(capacity, "CompressionCapacity");
            }
            return tree;
        }
    }

    /// <summary>A support anchored only at its ends.</summary>
    public partial class EndAnchoredBolt : Bolt
    {
        public override BoltType BoltType => BoltType.ENDBEARING_SOIL_NAIL;

        public BoltForceOrientation ForceOrientation { get; set; }

        public double AnchorCapacity { get; set; }

        public override Bolt clone()
        {
            EndAnchoredBolt copy = new EndAnchoredBolt();
            copy.copyFrom(this);
            return copy;
        }

        public override void copyFrom(Bolt temp)
        {
            base.copyFrom(temp);
            EndAnchoredBolt other = temp as EndAnchoredBolt;
            if (other == null)
            {
                return;
            }
            ForceOrientation = other.ForceOrientation;
            AnchorCapacity = other.AnchorCapacity;
        }

        /// <summary>Defaults: inline force, capacity 0.1 (base force unit).</summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            ForceOrientation = BoltForceOrientation.INLINE;
            AnchorCapacity = FromReference(units, 0.1, Unit.UnitType.FORCE);
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            AnchorCapacity = ConvertValue(AnchorCapacity, oldUnit, newUnit, Unit.UnitType.FORCE);
        }

        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("ForceOrientation", EnumViewConverter.GetEnumFileLabel(ForceOrientation));
            xBoltData.Item("AnchorCapacity", AnchorCapacity);
            return xBoltData;
        }

        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xBoltData, xDoc);
            string orientation = xBoltData.Item("ForceOrientation", EnumViewConverter.GetEnumFileLabel(ForceOrientation));
            ForceOrientation = (BoltForceOrientation)EnumViewConverter.GetEnumValueFromFileLabel(typeof(BoltForceOrientation), orientation);
            AnchorCapacity = xBoltData.Item("AnchorCapacity", AnchorCapacity);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = base.buildTree(proj);
            tree.AddNodeToRoot("ForceOrientation");
            tree.AddNodeToRoot("AnchorCapacity");
            return tree;
        }
    }

    /// <summary>A bar bonded over a share of its length or over a given length.</summary>
    public abstract partial class PartlyBondedBolt : BarBolt
    {
        public bool UsePercentOfLength { get; set; }

        public double PercentOfLength { get; set; }

        public double BondLength { get; set; }

        public override void copyFrom(Bolt temp)
        {
            base.copyFrom(temp);
            if (temp is PartlyBondedBolt other)
            {
                UsePercentOfLength = other.UsePercentOfLength;
                PercentOfLength = other.PercentOfLength;
                BondLength = other.BondLength;
            }
        }

        /// <summary>Defaults: bonded over 50 % of the length.</summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            UsePercentOfLength = true;
            PercentOfLength = 50;
            BondLength = FromReference(units, 1, Unit.UnitType.LENGTH);
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            BondLength = ConvertValue(BondLength, oldUnit, newUnit, Unit.UnitType.LENGTH);
        }

        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("UsePercentOfLength", UsePercentOfLength);
            xBoltData.Item("PercentOfLength", PercentOfLength);
            xBoltData.Item("BondLength", BondLength);
            return xBoltData;
        }

        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xBoltData, xDoc);
            UsePercentOfLength = xBoltData.Item("UsePercentOfLength", UsePercentOfLength);
            PercentOfLength = xBoltData.Item("PercentOfLength", PercentOfLength);
            BondLength = xBoltData.Item("BondLength", BondLength);
        }
    }

    /// <summary>A grouted tieback: bonded over part of its length.</summary>
    public partial class GroutedTieback : PartlyBondedBolt, IMaterialDependent
    {
        public override BoltType BoltType => BoltType.REINFORCING_BAR;

        public double BondStrength { get; set; }

        public override Bolt clone()
        {
            GroutedTieback copy = new GroutedTieback();
            copy.copyFrom(this);
            return copy;
        }

        public override void copyFrom(Bolt temp)
        {
            base.copyFrom(temp);
            GroutedTieback other = temp as GroutedTieback;
            if (other == null)
            {
                return;
            }
            BondStrength = other.BondStrength;
        }

        /// <summary>Defaults: bond strength 0.1 (base force per length).</summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            BondStrength = units.convert_force_per_length(0.1, 4);
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            BondStrength = ConvertValue(BondStrength, oldUnit, newUnit, Unit.UnitType.FORCE_PER_LENGTH);
        }

        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("BondStrength", BondStrength);
            return xBoltData;
        }

        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xBoltData, xDoc);
            BondStrength = xBoltData.Item("BondStrength", BondStrength);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = base.buildTree(proj);
            int bond = tree.AddNodeToRoot("Bond");
            tree.AddNodeAsChild(bond, "MaterialDependent");
            if (!MaterialDependent)
            {
                tree.AddNodeAsChild(bond, "BondStrength");
            }
            tree.AddNodeAsChild(bond, "UsePercentOfLength");
            tree.AddNodeAsChild(bond, UsePercentOfLength ? "PercentOfLength" : "BondLength");
            return tree;
        }
    }

    /// <summary>A grouted tieback whose pullout strength comes from adhesion and friction.</summary>
    public partial class GroutedTiebackWithFriction : PartlyBondedBolt, IMaterialDependent
    {
        public override BoltType BoltType => BoltType.STRUCTURAL_ELEMENT_N;

        public double Adhesion { get; set; }

        public double FrictionAngle { get; set; }

        public double GroutDiameter { get; set; }

        public BoltShearStrengthModel ShearStrengthModel { get; set; }

        public override Bolt clone()
        {
            GroutedTiebackWithFriction copy = new GroutedTiebackWithFriction();
            copy.copyFrom(this);
            return copy;
        }

        public override void copyFrom(Bolt temp)
        {
            base.copyFrom(temp);
            GroutedTiebackWithFriction other = temp as GroutedTiebackWithFriction;
            if (other == null)
            {
                return;
            }
            Adhesion = other.Adhesion;
            FrictionAngle = other.FrictionAngle;
            GroutDiameter = other.GroutDiameter;
            ShearStrengthModel = other.ShearStrengthModel;
        }

        /// <summary>Defaults: adhesion 0.005 (base pressure), 30 degrees friction, 0.1 grout diameter.</summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            Adhesion = units.convert_pressure(0.005, 4);
            FrictionAngle = 30;
            GroutDiameter = FromReference(units, 0.1, Unit.UnitType.LENGTH);
            ShearStrengthModel = BoltShearStrengthModel.Undefined;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            Adhesion = ConvertValue(Adhesion, oldUnit, newUnit, Unit.UnitType.PRESSURE);
            GroutDiameter = ConvertValue(GroutDiameter, oldUnit, newUnit, Unit.UnitType.LENGTH);
        }

        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("Adhesion", Adhesion);
            xBoltData.Item("FrictionAngle", FrictionAngle);
            xBoltData.Item("GroutDiameter", GroutDiameter);
            xBoltData.Item("ShearStrengthModel", EnumViewConverter.GetEnumFileLabel(ShearStrengthModel));
            return xBoltData;
        }

        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xBoltData, xDoc);
            Adhesion = xBoltData.Item("Adhesion", Adhesion);
            FrictionAngle = xBoltData.Item("FrictionAngle", FrictionAngle);
            GroutDiameter = xBoltData.Item("GroutDiameter", GroutDiameter);
            string model = xBoltData.Item("ShearStrengthModel", EnumViewConverter.GetEnumFileLabel(ShearStrengthModel));
            ShearStrengthModel = (BoltShearStrengthModel)EnumViewConverter.GetEnumValueFromFileLabel(typeof(BoltShearStrengthModel), model);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = base.buildTree(proj);
            int pullout = tree.AddNodeToRoot("Pullout");
            tree.AddNodeAsChild(pullout, "MaterialDependent");
            if (!MaterialDependent)
            {
                tree.AddNodeAsChild(pullout, "Adhesion");
                tree.AddNodeAsChild(pullout, "FrictionAngle");
            }
            tree.AddNodeAsChild(pullout, "GroutDiameter");
            tree.AddNodeAsChild(pullout, "ShearStrengthModel");
            tree.AddNodeAsChild(pullout, "UsePercentOfLength");
            tree.AddNodeAsChild(pullout, UsePercentOfLength ? "PercentOfLength" : "BondLength");
            return tree;
        }
    }

    /// <summary>A soil nail: bonded along its full length.</summary>
    public partial class SoilNail : BarBolt, IMaterialDependent
    {
        public override BoltType BoltType => BoltType.SOIL_NAIL;

        public double BondStrength { get; set; }

        public override Bolt clone()
        {
            SoilNail copy = new SoilNail();
            copy.copyFrom(this);
            return copy;
        }

        public override void copyFrom(Bolt temp)
        {
            base.copyFrom(temp);
            SoilNail other = temp as SoilNail;
            if (other == null)
            {
                return;
            }
            BondStrength = other.BondStrength;
        }

        /// <summary>Defaults: bond strength 0.1 (base force per length).</summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            BondStrength = units.convert_force_per_length(0.1, 4);
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            BondStrength = ConvertValue(BondStrength, oldUnit, newUnit, Unit.UnitType.FORCE_PER_LENGTH);
        }

        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("BondStrength", BondStrength);
            return xBoltData;
        }

        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xBoltData, xDoc);
            BondStrength = xBoltData.Item("BondStrength", BondStrength);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = base.buildTree(proj);
            int bond = tree.AddNodeToRoot("Bond");
            tree.AddNodeAsChild(bond, "MaterialDependent");
            if (!MaterialDependent)
            {
                tree.AddNodeAsChild(bond, "BondStrength");
            }
            return tree;
        }
    }

    /// <summary>A micro pile: acts in shear across the slip surface.</summary>
    public partial class MicroPile : Bolt
    {
        public override BoltType BoltType => BoltType.MICRO_PILE;

        public double PileShearStrength { get; set; }

        public MicroPileForceDirection ForceDirection { get; set; }

        public override Bolt clone()
        {
            MicroPile copy = new MicroPile();
            copy.copyFrom(this);
            return copy;
        }

        public override void copyFrom(Bolt temp)
        {
            base.copyFrom(temp);
            MicroPile other = temp as MicroPile;
            if (other == null)
            {
                return;
            }
            PileShearStrength = other.PileShearStrength;
            ForceDirection = other.ForceDirection;
        }

        /// <summary>Defaults: shear strength 0.02 (base force), compressive.</summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            PileShearStrength = FromReference(units, 0.02, Unit.UnitType.FORCE);
            ForceDirection = MicroPileForceDirection.Compressive;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            PileShearStrength = ConvertValue(PileShearStrength, oldUnit, newUnit, Unit.UnitType.FORCE);
        }

        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("PileShearStrength", PileShearStrength);
            xBoltData.Item("ForceDirection", EnumViewConverter.GetEnumFileLabel(ForceDirection));
            return xBoltData;
        }

        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xBoltData, xDoc);
            PileShearStrength = xBoltData.Item("PileShearStrength", PileShearStrength);
            string direction = xBoltData.Item("ForceDirection", EnumViewConverter.GetEnumFileLabel(ForceDirection));
            ForceDirection = (MicroPileForceDirection)EnumViewConverter.GetEnumValueFromFileLabel(typeof(MicroPileForceDirection), direction);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = base.buildTree(proj);
            tree.AddNodeToRoot("PileShearStrength");
            tree.AddNodeToRoot("ForceDirection");
            return tree;
        }
    }

    /// <summary>A support whose capacity comes from a user-defined support function.</summary>
    public partial class UserDefinedBolt : Bolt
    {
        public override BoltType BoltType => BoltType.USERDEF_BOLT;

        public BoltForceOrientation ForceOrientation { get; set; }

        /// <summary>UUID of the user-defined support function.</summary>
        public string UserDefSupportID { get; set; } = string.Empty;

        public override Bolt clone()
        {
            UserDefinedBolt copy = new UserDefinedBolt();
            copy.copyFrom(this);
            return copy;
        }

        public override void copyFrom(Bolt temp)
        {
            base.copyFrom(temp);
            UserDefinedBolt other = temp as UserDefinedBolt;
            if (other == null)
            {
                return;
            }
            ForceOrientation = other.ForceOrientation;
            UserDefSupportID = other.UserDefSupportID;
        }

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            ForceOrientation = BoltForceOrientation.INLINE;
            UserDefSupportID = string.Empty;
        }

        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("ForceOrientation", EnumViewConverter.GetEnumFileLabel(ForceOrientation));
            xBoltData.Item("UserDefSupportID", UserDefSupportID);
            return xBoltData;
        }

        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xBoltData, xDoc);
            string orientation = xBoltData.Item("ForceOrientation", EnumViewConverter.GetEnumFileLabel(ForceOrientation));
            ForceOrientation = (BoltForceOrientation)EnumViewConverter.GetEnumValueFromFileLabel(typeof(BoltForceOrientation), orientation);
            UserDefSupportID = xBoltData.Item("UserDefSupportID", UserDefSupportID);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = base.buildTree(proj);
            tree.AddNodeToRoot("ForceOrientation");
            tree.AddNodeToRoot("UserDefSupportID");
            return tree;
        }
    }

    /// <summary>
    /// Base of a support property.
    /// </summary>
    public partial class BoltData : PropertyData
    {
        public const string BOLT_STRING = "Bolt Property";

        private static readonly Color[] _DEFAULT_COLOURS =
        {
            Color.FromArgb(255, 0, 128, 0),
            Color.FromArgb(255, 0, 0, 255),
            Color.FromArgb(255, 255, 0, 255),
            Color.FromArgb(255, 128, 64, 0),
            Color.FromArgb(255, 0, 128, 128),
        };

        public static IReadOnlyList<Color> DEFAULT_COLOURS => _DEFAULT_COLOURS;

        public static double BLEND_MAX_FACTOR => 0.7;

        public static double BLEND_STEP_SIZE => 0.2;

        public BoltData(IStagedProject project, string name, Color colour)
            : base(name, colour, BOLT_STRING, project)
        {
        }

        public BoltData(BoltData other, IStagedProject project)
            : base(other.Name, other.Colour, other.PropertyType, project)
        {
            copyPropertyDataFrom(other);
        }

        public BoltData(IStagedProject project)
            : base(BOLT_STRING, project)
        {
        }

        public virtual void restoreDefaults(Units units)
        {
        }
    }

    /// <summary>
    /// Support property of the limit-equilibrium programs: one settings object per support kind,
    /// the selected kind, the force application and per-material pullout strengths.
    /// </summary>
    public partial class BoltDataLE : BoltData
    {
        protected Bolt[] _boltTypeList;
        protected bool _activeApplication;
        private BoltType _boltType;

        public BoltDataLE(IStagedProject project, string name, Color colour)
            : base(project, name, colour)
        {
            CreateBolts();
        }

        public BoltDataLE(BoltDataLE other, IStagedProject project)
            : base(other, project)
        {
            CreateBolts();
            copyProperties(other);
        }

        public BoltDataLE(IStagedProject project)
            : base(project)
        {
            CreateBolts();
        }

        /// <summary>The selected support kind.</summary>
        public BoltType BoltType
        {
            get { return _boltType; }
            set
            {
                if (_boltType != value)
                {
                    BoltType old = _boltType;
                    _boltType = value;
                    RaisePropertyChanged("BoltType", old, value);
                    RaisePropertyChanged("BoltTypeProps");
                }
            }
        }

        /// <summary>True when the force is applied actively.</summary>
        public virtual bool ActiveApplication
        {
            get { return _activeApplication; }
            set
            {
                if (_activeApplication != value)
                {
                    _activeApplication = value;
                    RaisePropertyChanged("ActiveApplication", !value, value);
                }
            }
        }

        /// <summary>Settings of the selected kind.</summary>
        public Bolt BoltTypeProps => GetBoltByType(BoltType);

        public List<AnchorPulloutStrength> anchor_pullout_strengths { get; set; } = new List<AnchorPulloutStrength>();

        /// <summary>The support kinds this property offers, in storage order.</summary>
        public virtual List<BoltType> DefaultBoltTypes()
        {
            return new List<BoltType>
            {
                BoltType.Default,
                BoltType.Cable,
                BoltType.Micropile,
                BoltType.Rockbolt,
                BoltType.Soilnail,
                BoltType.RockScrew,
            };
        }

        /// <summary>Creates default settings for a support kind (null for kinds this class does not build).</summary>
        public virtual Bolt GetBolt(BoltType type)
        {
            switch (type)
            {
                case BoltType.Default:
                    return new EndAnchoredBolt();
                case BoltType.Cable:
                    return new GroutedTieback();
                case BoltType.Micropile:
                    return new GroutedTiebackWithFriction();
                case BoltType.Rockbolt:
                    return new MicroPile();
                case BoltType.Soilnail:
                    return new SoilNail();
                case BoltType.RockScrew:
                    return new UserDefinedBolt();
                default:
                    return null;
            }
        }

        /// <summary>The settings held for a support kind, or null when the kind is not offered.</summary>
        public Bolt GetBoltByType(BoltType type)
        {
            int i = DefaultBoltTypes().IndexOf(type);
            return i >= 0 && i < _boltTypeList.Length ? _boltTypeList[i] : null;
        }

        /// <summary>
        /// Whether the pullout (false) or bond (true) strength of the selected kind depends on the
        /// material: bond strengths for grouted tiebacks and soil nails, pullout strengths for
        /// grouted tiebacks with friction.
        /// </summary>
        public virtual bool IsMaterialDependentPulloutStrength(bool bond_strengths)
        {
            IMaterialDependent bolt = BoltTypeProps as IMaterialDependent;
            if (bolt == null)
            {
                return false;
            }
            bool bondKind = BoltType == BoltType.Cable || BoltType == BoltType.Soilnail;
            bool pulloutKind = BoltType == BoltType.Micropile;
            return (bond_strengths ? bondKind : pulloutKind) && bolt.MaterialDependent;
        }

        /// <summary>Whether adhesion or friction angle inputs apply to the selected kind.</summary>
        public virtual bool ShowAdhesionOrFrictionAngle()
        {
            return BoltType == BoltType.GroutedTiebackWithFriction;
        }

        public virtual RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            tree.AddNodeToRoot("Name", eRFCPropertyTreeFilters.SummaryFilter);
            tree.AddNodeToRoot("Colour", eRFCPropertyTreeFilters.GeneralFilter);
            tree.AddNodeToRoot("BoltType", eRFCPropertyTreeFilters.GeneralFilter);
            tree.AddNodeToRoot("ActiveApplication", eRFCPropertyTreeFilters.NoFilter);
            Bolt bolt = BoltTypeProps;
            if (bolt != null)
            {
                tree.AddSubTreeToRoot(bolt.buildGeneralTree(proj, ActiveApplication));
            }
            return tree;
        }

        public virtual RFCPropertyTree buildGeneralTree(IStagedProject proj)
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            tree.AddNodeToRoot("ActiveApplication", eRFCPropertyTreeFilters.NoFilter);
            Bolt bolt = BoltTypeProps;
            if (bolt != null)
            {
                tree.AddSubTreeToRoot(bolt.buildGeneralTree(proj, ActiveApplication));
            }
            return tree;
        }

        /// <summary>Hook called for each pile-file support read from XML, with its storage index.</summary>
        protected virtual void fromXMLRSPileBolt(int si, Bolt rspileBolt)
        {
        }

        public override void copyProperties(PropertyData other)
        {
            BoltDataLE o = other as BoltDataLE;
            if (o == null)
            {
                return;
            }
            _boltType = o._boltType;
            _activeApplication = o._activeApplication;
            List<BoltType> types = DefaultBoltTypes();
            for (int i = 0; i < types.Count; i++)
            {
                Bolt source = o.GetBoltByType(types[i]);
                if (source != null)
                {
                    _boltTypeList[i] = source.clone();
                }
            }
            anchor_pullout_strengths = o.anchor_pullout_strengths.Select(a => a.clone()).ToList();
        }

        public override object Clone()
        {
            return new BoltDataLE(this, StagedProject);
        }

        public override void restoreDefaults(Units units)
        {
            _boltType = BoltType.Default;
            _activeApplication = false;
            foreach (Bolt b in _boltTypeList)
            {
                b?.restoreDefaults(units);
            }
            anchor_pullout_strengths = new List<AnchorPulloutStrength>();
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            foreach (Bolt b in _boltTypeList)
            {
                b?.ConvertToUnit(oldUnit, newUnit);
            }
            foreach (AnchorPulloutStrength a in anchor_pullout_strengths)
            {
                a.bond_strength = Units.SpecialConversions(a.bond_strength, oldUnit, newUnit, Unit.UnitType.FORCE_PER_LENGTH, 4);
                a.adhesion = Units.SpecialConversions(a.adhesion, oldUnit, newUnit, Unit.UnitType.PRESSURE, 4);
            }
        }

        /// <summary>
        /// Writes the base values, the selected kind, the force application, every kind's settings
        /// (in DefaultBoltTypes order) and the per-material pullout strengths.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xBoltData, xDoc);
            xBoltData.Item("BoltType", EnumViewConverter.GetEnumFileLabel(_boltType));
            xBoltData.Item("ActiveApplication", _activeApplication);
            XObjectElement xBolts = new XObjectElement("BoltTypes", typeof(Bolt[]));
            foreach (Bolt b in _boltTypeList)
            {
                if (b != null)
                {
                    xBolts.Add(b.toXML(new XObjectElement("one_bolt", b.GetType()), xDoc));
                }
            }
            xBoltData.Add(xBolts);
            XObjectElement xStrengths = new XObjectElement("AnchorPulloutStrengths", typeof(List<AnchorPulloutStrength>));
            foreach (AnchorPulloutStrength a in anchor_pullout_strengths)
            {
                XObjectElement xStrength = new XObjectElement("one_strength", typeof(AnchorPulloutStrength));
                xStrength.Item("soilID", a.soilID);
                xStrength.Item("bond_strength", a.bond_strength);
                xStrength.Item("adhesion", a.adhesion);
                xStrength.Item("friction_angle", a.friction_angle);
                xStrengths.Add(xStrength);
            }
            xBoltData.Add(xStrengths);
            return xBoltData;
        }

        /// <summary>Reads what toXML writes; missing values keep their current value.</summary>
        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            if (xBoltData == null)
            {
                return;
            }
            base.fromXML(xBoltData, xDoc);
            string type = xBoltData.Item("BoltType", EnumViewConverter.GetEnumFileLabel(_boltType));
            _boltType = (BoltType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(BoltType), type);
            _activeApplication = xBoltData.Item("ActiveApplication", _activeApplication);
            XObjectElement xBolts = xBoltData.ObjectElement("BoltTypes");
            if (xBolts != null && !xBolts.Equals(xBoltData))
            {
                int si = 0;
                foreach (XObjectElement xBolt in xBolts.ObjectElements())
                {
                    while (si < _boltTypeList.Length && _boltTypeList[si] == null)
                    {
                        si++;
                    }
                    if (si >= _boltTypeList.Length)
                    {
                        break;
                    }
                    _boltTypeList[si].fromXML(xBolt, xDoc);
                    if (_boltTypeList[si].BoltType == BoltType.RSPILE)
                    {
                        fromXMLRSPileBolt(si, _boltTypeList[si]);
                    }
                    si++;
                }
            }
            XObjectElement xStrengths = xBoltData.ObjectElement("AnchorPulloutStrengths");
            if (xStrengths != null && !xStrengths.Equals(xBoltData))
            {
                anchor_pullout_strengths = new List<AnchorPulloutStrength>();
                foreach (XObjectElement xStrength in xStrengths.ObjectElements())
                {
                    AnchorPulloutStrength a = new AnchorPulloutStrength(xStrength.Item("soilID", string.Empty));
                    a.bond_strength = xStrength.Item("bond_strength", 0.0);
                    a.adhesion = xStrength.Item("adhesion", 0.0);
                    a.friction_angle = xStrength.Item("friction_angle", 0.0);
                    anchor_pullout_strengths.Add(a);
                }
            }
        }

        private void CreateBolts()
        {
            _boltTypeList = DefaultBoltTypes().Select(GetBolt).ToArray();
        }
    }

    /// <summary>
    /// How a support is placed on the model: the end paths of band supports and the orientation flag.
    /// </summary>
    public partial class BoltApplicationProperties : PropertyChangedRaiser
    {
        protected bool _flipOrientation;

        public BoltApplicationProperties()
        {
        }

        public BoltApplicationProperties(BoltApplicationProperties other)
        {
            if (other != null)
            {
                _flipOrientation = other._flipOrientation;
                PrimaryPath = other.PrimaryPath;
                SecondaryPath = other.SecondaryPath;
            }
        }

        public bool FlipOrientation
        {
            get { return _flipOrientation; }
            set
            {
                if (_flipOrientation != value)
                {
                    _flipOrientation = value;
                    RaisePropertyChanged("FlipOrientation", !value, value);
                }
            }
        }

        /// <summary>First edge of a band support (for example a geotextile), or null.</summary>
        public devDept.Eyeshot.Entities.LinearPath PrimaryPath { get; set; }

        /// <summary>Second edge of a band support, or null.</summary>
        public devDept.Eyeshot.Entities.LinearPath SecondaryPath { get; set; }

        /// <summary>Reads the settings from a legacy binary stream: the orientation flag.</summary>
        public virtual void fromSerialObject(BinaryReader reader, double version, Dictionary<string, object> idToObjectMap, bool is_rs3_file)
        {
            _flipOrientation = reader.ReadBoolean();
        }

        /// <summary>Reads the orientation flag and the two edges; the reads follow toSerialObject's writes.</summary>
        public virtual void fromSerialObject(SerialHierarchicalObjectElement shObject, SerialHierarchicalDocumentWithMetadata shDoc)
        {
            _flipOrientation = shObject.ReadBoolean();
            PrimaryPath = ReadPath(shObject);
            SecondaryPath = ReadPath(shObject);
        }

        /// <summary>Writes the orientation flag, then each edge as a presence flag and its start and end points.</summary>
        public virtual SerialHierarchicalObjectElement toSerialObject(SerialHierarchicalObjectElement shObject, SerialHierarchicalDocumentWithMetadata shDoc)
        {
            shObject.Write(_flipOrientation);
            WritePath(shObject, PrimaryPath);
            WritePath(shObject, SecondaryPath);
            return shObject;
        }

        private static void WritePath(SerialHierarchicalObjectElement shObject, devDept.Eyeshot.Entities.LinearPath path)
        {
            shObject.Write(path != null);
            if (path != null)
            {
                foreach (devDept.Geometry.Point3D p in new[] { path.StartPoint, path.EndPoint })
                {
                    shObject.Write(p.X);
                    shObject.Write(p.Y);
                    shObject.Write(p.Z);
                }
            }
        }

        private static devDept.Eyeshot.Entities.LinearPath ReadPath(SerialHierarchicalObjectElement shObject)
        {
            if (!shObject.ReadBoolean())
            {
                return null;
            }
            devDept.Geometry.Point3D start = new devDept.Geometry.Point3D(shObject.ReadDouble(), shObject.ReadDouble(), shObject.ReadDouble());
            devDept.Geometry.Point3D end = new devDept.Geometry.Point3D(shObject.ReadDouble(), shObject.ReadDouble(), shObject.ReadDouble());
            return new devDept.Eyeshot.Entities.LinearPath(start, end);
        }
    }
}
