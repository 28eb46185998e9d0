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
        Default = 0,
        ENDBEARING_SOIL_NAIL = 0,
        GroutedTieback = 0,

        GeoTextile = 1,
        GEOTEXTILE = 1,
        Geocomposite = 1,
        GEOTEXTILE_STRIP = 1,
        GEOTEXT_BAND = 1,
        GEOTEXTILE_TYPE = 1,

        Cable = 2,
        REINFORCING_BAR = 2,
        Grouted = 2,

        Micropile = 3,
        STRUCTURAL_ELEMENT_N = 3,
        GroutedTiebackWithFriction = 3,

        Rockbolt = 4,
        MICRO_PILE = 4,
        MicroPile = 4,

        Soilnail = 5,
        SOIL_NAIL = 5,
        SoilNail = 5,

        RSPile = 6,
        RSPILE = 6,
        RSPILE_TYPE = 6,

        RockScrew = 7,
        USERDEF_BOLT = 7,
        UserDefined = 7,
    }

    public enum BoltForceOrientation
    {
        ACROSS_STRIP,
        INLINE,
        INDUCED,
        USER_DEFINED,
        TENSION_ONLY,
    }

    public enum BoltShearStrengthModel
    {
        Undefined,
        Unconfined,
        SMOOTH_BOLT,
    }

    public enum GeosyntheticShearStrengthInputType
    {
        Interaction,
        FrictionAngle,
        FrictionFactor,
        SLIDE_2D,
    }

    public enum GeosyntheticConnectionStrengthInput
    {
        CONSTANT = 0,
        Constant = 0,
        DEPTH_DEPENDENT = 1,
    }

    /// <summary>Whether a support's force is applied actively or mobilised passively.</summary>
    public enum eActiveApplicationType
    {
        PASSIVE,
        ACTIVE,
    }

    public enum MicroPileForceDirection
    {
        Compressive,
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
            set { _commonType = value; }
        }

        public string ShortCommonType
        {
            get { return _shortCommonType; }
            set { _shortCommonType = value; }
        }

        public string CommonTypeTooltip
        {
            get { return _commonTypeTooltip; }
            set { _commonTypeTooltip = value; }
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

        public virtual XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            return xBoltData; // TODO(props-phase2)
        }

        public virtual void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
        }

        /// <summary>The property tree of these settings.</summary>
        public virtual RFCPropertyTree buildTree(IStagedProject proj)
        {
            return null; // TODO(props-phase2)
        }

        /// <summary>The general part of the tree; active tells whether the force is applied actively.</summary>
        public virtual RFCPropertyTree buildGeneralTree(IStagedProject proj, bool active)
        {
            return buildTree(proj);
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
    }

    /// <summary>A grouted tieback: bonded over part of its length.</summary>
    public partial class GroutedTieback : BarBolt, IMaterialDependent
    {
        public override BoltType BoltType => BoltType.REINFORCING_BAR;

        public double BondStrength { get; set; }

        public bool UsePercentOfLength { get; set; }

        public double PercentOfLength { get; set; }

        public double BondLength { get; set; }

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
            UsePercentOfLength = other.UsePercentOfLength;
            PercentOfLength = other.PercentOfLength;
            BondLength = other.BondLength;
        }
    }

    /// <summary>A grouted tieback whose pullout strength comes from adhesion and friction.</summary>
    public partial class GroutedTiebackWithFriction : BarBolt, IMaterialDependent
    {
        public override BoltType BoltType => BoltType.STRUCTURAL_ELEMENT_N;

        public bool UsePercentOfLength { get; set; }

        public double PercentOfLength { get; set; }

        public double BondLength { get; set; }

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
            UsePercentOfLength = other.UsePercentOfLength;
            PercentOfLength = other.PercentOfLength;
            BondLength = other.BondLength;
            Adhesion = other.Adhesion;
            FrictionAngle = other.FrictionAngle;
            GroutDiameter = other.GroutDiameter;
            ShearStrengthModel = other.ShearStrengthModel;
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
    }

    /// <summary>
    /// Base of a support property.
    /// </summary>
    public partial class BoltData : PropertyData
    {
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
            : base(name, colour, "Bolt", project)
        {
        }

        public BoltData(BoltData other, IStagedProject project)
            : base(other.Name, other.Colour, other.PropertyType, project)
        {
            copyPropertyDataFrom(other);
        }

        public BoltData(IStagedProject project)
            : base("Bolt", project)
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
            set { _boltType = value; }
        }

        /// <summary>True when the force is applied actively.</summary>
        public virtual bool ActiveApplication
        {
            get { return _activeApplication; }
            set { _activeApplication = value; }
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
        /// material; the base has no material-dependent kinds.
        /// </summary>
        public virtual bool IsMaterialDependentPulloutStrength(bool bond_strengths)
        {
            return false;
        }

        /// <summary>Whether adhesion or friction angle inputs apply to the selected kind.</summary>
        public virtual bool ShowAdhesionOrFrictionAngle()
        {
            return BoltType == BoltType.GroutedTiebackWithFriction;
        }

        public virtual RFCPropertyTree buildTree(IStagedProject proj)
        {
            return null; // TODO(props-phase2)
        }

        public virtual RFCPropertyTree buildGeneralTree(IStagedProject proj)
        {
            return null; // TODO(props-phase2)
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
            }
        }

        public bool FlipOrientation
        {
            get { return _flipOrientation; }
            set { _flipOrientation = value; }
        }

        /// <summary>Reads the settings from a legacy binary stream.</summary>
        public virtual void fromSerialObject(BinaryReader reader, double version, Dictionary<string, object> idToObjectMap, bool is_rs3_file)
        {
            _flipOrientation = reader.ReadBoolean();
        }

        public virtual void fromSerialObject(SerialHierarchicalObjectElement shObject, SerialHierarchicalDocumentWithMetadata shDoc)
        {
        }

        public virtual SerialHierarchicalObjectElement toSerialObject(SerialHierarchicalObjectElement shObject, SerialHierarchicalDocumentWithMetadata shDoc)
        {
            return shObject;
        }
    }
}
