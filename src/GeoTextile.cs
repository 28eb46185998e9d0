/*
 * Holds the input properties of a geotextile reinforcement type: tensile and connection strengths,
 * interface shear parameters, design factors and a list of depth-dependent strength points. Most
 * properties sit behind a setter that stores the value and raises a change event with the old and
 * new value, but only when the value differs. restoreDefaults fills the properties from a Units
 * object, and copyFrom, which the copy constructor and clone use, copies another instance through
 * the same setters. toXML writes the fields under fixed keys, and fromXML reads them back, using
 * the current field values as fallbacks for missing keys. ConvertToUnit rescales the unit-bearing
 * values, and the three tree builders pick which properties appear in the general, pullout and
 * design factor views.
 */
using System.Collections.Generic;
using System.ComponentModel;
using RFC;

namespace Slide3
{
    /// <summary>
    /// Reports BoltType.GEOTEXTILE and overrides the Bolt members for copying, defaults, XML and
    /// unit conversion. The two public tree methods in the Material Dependancy region build the
    /// pullout and design factor property views from this instance's current state.
    /// </summary>
    public class GeoTextile : Bolt, IMaterialDependent, IAdhesion, IFrictionAngle, IPulloutStripping, IDesignFactors
    {
        private BoltForceOrientation _forceOrientation;
        private double _adhesion = 0;
        private double _frictionAngle = 0;
        private bool _materialDependent = false;
        private bool _ignoreOtherPartialFactors = false;
        private bool _defineCustomFactors = false;
        private double _creep = 0;
        private double _installation = 0;
        private double _deterioration = 0;
        private double _factor_of_safety = 0;
        private double _chem = 0;
        private double _connections = 0;
        private double _extrap = 0;
        private double _weather = 0;
        private double _long_term_strength = 0;
        private double _allowable_strength = 0;
        private double _stripCoverage = 0;
        private double _tensileStrengthMax = 0;
        /// <summary>
        /// This one field backs TensileStrengthMin, LongTermStrengthMin and AllowableStrengthMin.
        /// Writing any of the three changes all of them, and each raises its change event under the
        /// name TensileStrengthMin.
        /// </summary>
        private double _tensileStrengthMin = 0;
        private GeotextileAnistropicModel _anisoModel;
        private double _criticalAngle = 0;
        private BoltShearStrengthModel _shearStrengthModel;
        private bool _zeroStrengthInCompression;
        /// <summary>
        /// Starts as CONSTANT, the same value restoreDefaults assigns, so a new instance and a
        /// reset one agree on this choice.
        /// </summary>
        private GeosyntheticConnectionStrengthInput _connectionStrengthInput = GeosyntheticConnectionStrengthInput.CONSTANT;
        private double _constantConnectionStrength = 0;
        private double _referenceElevation = 0.0d;
        private double _matUnitWeight = 0.0d;
        /// <summary>
        /// Starts empty on construction. restoreDefaults replaces it with DEFAULT_NUM_DATA_POINTS
        /// default points, copyFrom gives each copy a list instance of its own, and fromXML refills
        /// it only when the saved list element exists.
        /// </summary>
        private List<DepthDependentPoint> _depth_dependent_strengths = new List<DepthDependentPoint>();
        /// <summary>
        /// Number of blank DepthDependentPoint entries that restoreDefaults puts in a fresh
        /// depth-dependent list.
        /// </summary>
        public const int DEFAULT_NUM_DATA_POINTS = 5;
        private double _coefficientOfInteraction = 0;
        private double _frictionFactor = 0;

        private GeosyntheticShearStrengthInputType _shearStrengthInputType = GeosyntheticShearStrengthInputType.SLIDE_2D;

        /// <summary>
        /// Leaves every field at its initializer above, for example FrictionAngle 0 and
        /// StripCoverage 0, until restoreDefaults or fromXML assigns real values.
        /// </summary>
        public GeoTextile() : base()
        {
        }

        /// <summary>
        /// Builds the new instance by running copyFrom on it. Because copyFrom goes through the
        /// setters, each value that differs from this new object's initial zero or default state
        /// raises a change event on it.
        /// </summary>
        public GeoTextile(GeoTextile other)
        {
            copyFrom(other);
        }


        /// <summary>
        /// Fixed for this class. toXML writes the matching enum file label under BoltTypeName.
        /// </summary>
        public override BoltType BoltType
        {
            get
            {
                return BoltType.GEOTEXTILE;
            }
        }

        public override void copyFrom(Bolt temp)
        {
            // A null argument or one of any other Bolt subtype leaves this object untouched and
            // raises no event, because copying needs the GeoTextile-specific members.
            if (temp != null && temp is GeoTextile)
            {
                GeoTextile bolt = temp as GeoTextile;
                this.ForceOrientation = bolt.ForceOrientation;
                this.Adhesion = bolt.Adhesion;                
                this.FrictionAngle = bolt.FrictionAngle;
                this.StripCoverage = bolt.StripCoverage;
                this.TensileStrengthMax = bolt.TensileStrengthMax;
                this.TensileStrengthMin = bolt.TensileStrengthMin;
                this.ShearStrengthModel = bolt.ShearStrengthModel;
                this.MaterialDependent = bolt.MaterialDependent;
                this.IgnoreOtherPartialFactors = bolt.IgnoreOtherPartialFactors;
                this.CriticalAngle = bolt.CriticalAngle;
                this.AnisoModel = bolt.AnisoModel;
                this.ZeroStrengthInCompression = bolt.ZeroStrengthInCompression;
                // The three common-type strings come from the base class and are copied here with
                // the rest of the values, including when they are null.
                this.CommonType = bolt.CommonType;
                this.ShortCommonType = bolt.ShortCommonType;
                this.CommonTypeTooltip = bolt.CommonTypeTooltip;
                this.Creep = bolt.Creep;
                this.Installation = bolt.Installation;
                this.Deterioration = bolt.Deterioration;
                this.FactorOfSafety = bolt.FactorOfSafety;
                this.LongTermStrength = bolt.LongTermStrength;
                this.AllowableStrength = bolt.AllowableStrength;
                this.Chem = bolt.Chem;
                this.Connections = bolt.Connections;
                this.Extrap = bolt.Extrap;
                this.Weather = bolt.Weather;
                this.DefineCustomManufacturerFactors = bolt.DefineCustomManufacturerFactors;
                this.ConnectionStrengthInput = bolt.ConnectionStrengthInput;
                this.ConstantConnectionStrength = bolt.ConstantConnectionStrength;
                this.ReferenceElevation = bolt.ReferenceElevation;
                this.MaterialUnitWeight = bolt.MaterialUnitWeight;
                // A new list keeps later adds or removals on either object from showing up in the
                // other one. The elements are added just as the source list holds them.
                this._depth_dependent_strengths = new List<DepthDependentPoint>();
                // A null source list leaves the copy with an empty list rather than null, so later
                // Count and Clear calls on it still work.
                if (bolt.depth_dependent_strengths != null)
                {
                    this._depth_dependent_strengths.AddRange(bolt.depth_dependent_strengths);
                }
                this.ShearStrengthInputType = bolt.ShearStrengthInputType;
                this.CoefficientOfInteraction = bolt.CoefficientOfInteraction;
                this.FrictionFactor = bolt.FrictionFactor;
            }
        }

        /// <summary>
        /// Every scalar property below uses the same setter pattern as this one: compare with the
        /// stored value, and only on a difference keep the old value, store the new one and call
        /// RaisePropertyChanged with the property name, old value and new value.
        /// </summary>
        [DisplayName("Force Orientation")]
        [ComboProperty(typeof(BoltForceOrientation))]
        [SearchableProperty]
        [ResettingProperty]
        [DisplayProperty("Force Orientation", "ForceOrientation")]
        public BoltForceOrientation ForceOrientation
        {
            get
            {
                return _forceOrientation;
            }
            set
            {
                // Setting the value already held returns without an event, so repeated assignments
                // from copyFrom, restoreDefaults or fromXML only notify for values that really
                // change.
                if (_forceOrientation != value)
                {
                    BoltForceOrientation oldVal = _forceOrientation;
                    _forceOrientation = value;

                    this.RaisePropertyChanged("ForceOrientation", oldVal, value);
                }
            }
        }

        /// <summary>
        /// The range string "[0,inf)" is display metadata only. The setter stores any value,
        /// including negatives. ConvertToUnit rescales this value as SOIL_NAIL_ADHESION.
        /// </summary>
        [DisplayProperty("Adhesion", "[0,inf)", Unit.UnitType.SOIL_NAIL_ADHESION, "Adhesion")]
        [SearchableProperty]
        public double Adhesion
        {
            get
            {
                return _adhesion;
            }
            set
            {
                if (_adhesion != value)
                {
                    double oldVal = _adhesion;
                    _adhesion = value;

                    this.RaisePropertyChanged("Adhesion", oldVal, value);
                }
            }
        }
        
        /// <summary>
        /// restoreDefaults sets 40, and ConvertToUnit leaves this value alone even though its
        /// display unit type is SOIL_NAIL_FRICTION_ANGLE. The displayed range "[0, 90)" is not
        /// checked by the setter.
        /// </summary>
        [DisplayName("Friction Angle")]
        [DisplayProperty("Friction Angle", "[0, 90)", Unit.UnitType.SOIL_NAIL_FRICTION_ANGLE, "FrictionAngle")]
        [SearchableProperty]
        public double FrictionAngle
        {
            get
            {
                return _frictionAngle;
            }
            set
            {
                if (_frictionAngle != value)
                {
                    double oldVal = _frictionAngle;
                    _frictionAngle = value;

                    this.RaisePropertyChanged("FrictionAngle", oldVal, value);
                }
            }
        }

        /// <summary>
        /// Appears as the last child of the "Shear Strength of Interface" node in
        /// GetPulloutStrippingTree. restoreDefaults sets it to false.
        /// </summary>
        [DisplayName("Material Dependent")]
        [DisplayProperty("Material Dependent", "MaterialDependent")]
        [ResettingProperty]
        [SubDialogProperty]
        public bool MaterialDependent
        {
            get
            {
                return _materialDependent;
            }
            set
            {
                if (_materialDependent != value)
                {
                    bool oldVal = _materialDependent;
                    _materialDependent = value;

                    this.RaisePropertyChanged("MaterialDependent", oldVal, value);
                }
            }
        }
        
        /// <summary>
        /// restoreDefaults turns this on (true), while a fresh instance holds false until defaults
        /// are applied or a file is read.
        /// </summary>
        [DisplayProperty("Ignore Other Partial Factors", "IgnoreOtherPartialFactors")]
        public bool IgnoreOtherPartialFactors
        {
            get
            {
                return _ignoreOtherPartialFactors;
            }
            set
            {
                if (_ignoreOtherPartialFactors != value)
                {
                    bool oldVal = _ignoreOtherPartialFactors;
                    _ignoreOtherPartialFactors = value;

                    this.RaisePropertyChanged("IgnoreOtherPartialFactors", oldVal, value);
                }
            }
        }

        /// <summary>
        /// This flag is the only node that GetDesignFactorTree adds under "Design Factors".
        /// </summary>
        [DisplayProperty("Define Custom Manufacturer Factors", "DefineCustomManufacturerFactors")]
        [SubDialogProperty]
        [ResettingProperty]
        public bool DefineCustomManufacturerFactors
        {
            get
            {
                return _defineCustomFactors;
            }
            set
            {
                if (_defineCustomFactors != value)
                {
                    bool oldVal = _defineCustomFactors;
                    _defineCustomFactors = value;

                    this.RaisePropertyChanged("DefineCustomManufacturerFactors", oldVal, value);
                }
            }
        }   

        /// <summary>
        /// Creep, Installation, Deterioration and FactorOfSafety all default to 1.1 in
        /// restoreDefaults. They are plain numbers that ConvertToUnit leaves unchanged.
        /// </summary>
        [DisplayName("Creep")]
        [SearchableProperty]
        public double Creep
        {
            get
            {
                return _creep;
            }
            set
            {
                if (_creep != value)
                {
                    double oldVal = _creep;
                    _creep = value;

                    this.RaisePropertyChanged("Creep", oldVal, value);
                }
            }
        }


        [DisplayName("Installation")]
        [SearchableProperty]
        public double Installation
        {
            get
            {
                return _installation;
            }
            set
            {
                if (_installation != value)
                {
                    double oldVal = _installation;
                    _installation = value;

                    this.RaisePropertyChanged("Installation", oldVal, value);
                }
            }
        }


        [DisplayName("Deterioration")]
        [SearchableProperty]
        public double Deterioration
        {
            get
            {
                return _deterioration;
            }
            set
            {
                if (_deterioration != value)
                {
                    double oldVal = _deterioration;
                    _deterioration = value;

                    this.RaisePropertyChanged("Deterioration", oldVal, value);
                }
            }
        }

        [DisplayName("Factor of Safety")]
        [SearchableProperty]
        public double FactorOfSafety
        {
            get
            {
                return _factor_of_safety;
            }
            set
            {
                if (_factor_of_safety != value)
                {
                    double oldVal = _factor_of_safety;
                    _factor_of_safety = value;

                    this.RaisePropertyChanged("FactorOfSafety", oldVal, value);
                }
            }
        }
        
        /// <summary>
        /// Chem, Connections, Extrap and Weather carry no display attributes, unlike the properties
        /// above them. They are still copied, reset (to 0, 4, 0 and 1), saved and loaded like the
        /// others.
        /// </summary>
        public double Chem
        {
            get
            {
                return _chem;
            }
            set
            {
                if (_chem != value)
                {
                    double oldVal = _chem;
                    _chem = value;

                    this.RaisePropertyChanged("Chem", oldVal, value);
                }
            }
        }
        
        public double Connections
        {
            get
            {
                return _connections;
            }
            set
            {
                if (_connections != value)
                {
                    double oldVal = _connections;
                    _connections = value;

                    this.RaisePropertyChanged("Connections", oldVal, value);
                }
            }
        }
        
        public double Extrap
        {
            get
            {
                return _extrap;
            }
            set
            {
                if (_extrap != value)
                {
                    double oldVal = _extrap;
                    _extrap = value;

                    this.RaisePropertyChanged("Extrap", oldVal, value);
                }
            }
        }
        
        public double Weather
        {
            get
            {
                return _weather;
            }
            set
            {
                if (_weather != value)
                {
                    double oldVal = _weather;
                    _weather = value;

                    this.RaisePropertyChanged("Weather", oldVal, value);
                }
            }
        }
        
        /// <summary>
        /// The general tree shows this value and LongTermStrengthMin when buildGeneralTree is
        /// called with active false. It is rescaled as FORCE_PER_LENGTH.
        /// </summary>
        [DisplayName("Long Term Strength")]
        [DisplayProperty("Max Long-Term Strength", "[0,inf)", Unit.UnitType.FORCE_PER_LENGTH, "LongTermStrength")]
        [SearchableProperty]
        public double LongTermStrength
        {
            get
            {
                return _long_term_strength;
            }
            set
            {
                if (_long_term_strength != value)
                {
                    double oldVal = _long_term_strength;
                    _long_term_strength = value;

                    this.RaisePropertyChanged("LongTermStrength", oldVal, value);
                }
            }
        }

        /// <summary>
        /// The general tree shows this value and AllowableStrengthMin when buildGeneralTree is
        /// called with active true. It is stored apart from LongTermStrength.
        /// </summary>
        [DisplayName("Allowable Strength")]
        [DisplayProperty("Max Allowable Tensile Strength", "[0,inf)", Unit.UnitType.FORCE_PER_LENGTH, "AllowableStrength")]
        [SearchableProperty]
        public double AllowableStrength
        {
            get
            {
                return _allowable_strength;
            }
            set
            {
                if (_allowable_strength != value)
                {
                    double oldVal = _allowable_strength;
                    _allowable_strength = value;

                    this.RaisePropertyChanged("AllowableStrength", oldVal, value);
                }
            }
        }


        /// <summary>
        /// Held as a percentage. The display range is [1, 100] and restoreDefaults uses 100, but a
        /// new instance starts at 0 and the setter does not limit the value.
        /// </summary>
        [DisplayName("Strip Coverage")]
        [DisplayProperty("Strip Coverage", "[1, 100]", Unit.UnitType.PERCENTAGE, "StripCoverage")]
        [SearchableProperty]
        public double StripCoverage
        {
            get
            {
                return _stripCoverage;
            }
            set
            {
                if (_stripCoverage != value)
                {
                    double oldVal = _stripCoverage;
                    _stripCoverage = value;

                    this.RaisePropertyChanged("StripCoverage", oldVal, value);
                }
            }
        }

        /// <summary>
        /// Saved and loaded under the key "TensileStrength", not "TensileStrengthMax". For older
        /// files fromXML also copies it into the minimum.
        /// </summary>
        [DisplayName("Maximum Tensile Strength")]
        [DisplayProperty("Maximum Tensile Strength", "[0,inf)", Unit.UnitType.FORCE_PER_LENGTH, "TensileStrengthMax")]
        [SearchableProperty]
        public double TensileStrengthMax
        {
            get
            {
                return _tensileStrengthMax;
            }
            set
            {
                if (_tensileStrengthMax != value)
                {
                    double oldVal = _tensileStrengthMax;
                    _tensileStrengthMax = value;

                    this.RaisePropertyChanged("TensileStrengthMax", oldVal, value);
                }
            }
        }

        [DisplayName("Minimum Tensile Strength")]
        [DisplayProperty("Minimum Tensile Strength", "[0,inf)", Unit.UnitType.FORCE_PER_LENGTH, "TensileStrengthMin")]
        [SearchableProperty]
        public double TensileStrengthMin
        {
            get
            {
                return _tensileStrengthMin;
            }
            set
            {
                if (_tensileStrengthMin != value)
                {
                    double oldVal = _tensileStrengthMin;
                    _tensileStrengthMin = value;

                    this.RaisePropertyChanged("TensileStrengthMin", oldVal, value);
                }
            }
        }

        /// <summary>
        /// Reads and writes _tensileStrengthMin, the same storage as TensileStrengthMin, and
        /// notifies under the name "TensileStrengthMin". The general tree shows it beside
        /// LongTermStrength when not active.
        /// </summary>
        [DisplayProperty("Min Long Term Strength", "[0,inf)", Unit.UnitType.FORCE_PER_LENGTH, "LongTermStrengthMin")]
        public double LongTermStrengthMin
        {
            get
            {
                return _tensileStrengthMin;
            }
            set
            {
                if (_tensileStrengthMin != value)
                {
                    double oldVal = _tensileStrengthMin;
                    _tensileStrengthMin = value;

                    this.RaisePropertyChanged("TensileStrengthMin", oldVal, value);
                }
            }
        }

        /// <summary>
        /// A third view of _tensileStrengthMin. Setting it to 30 makes TensileStrengthMin and
        /// LongTermStrengthMin read 30 as well.
        /// </summary>
        [DisplayProperty("Min Allowable Strength", "[0,inf)", Unit.UnitType.FORCE_PER_LENGTH, "AllowableStrengthMin")]
        public double AllowableStrengthMin
        {
            get
            {
                return _tensileStrengthMin;
            }
            set
            {
                if (_tensileStrengthMin != value)
                {
                    double oldVal = _tensileStrengthMin;
                    _tensileStrengthMin = value;

                    this.RaisePropertyChanged("TensileStrengthMin", oldVal, value);
                }
            }
        }
        
        /// <summary>
        /// GetPulloutStrippingTree adds the CriticalAngle node only when this is CRITICAL_ANGLE or
        /// LINEAR_CRITICAL_ANGLE. restoreDefaults picks LINEAR, which hides that node.
        /// </summary>
        [DisplayName("Anisotropic Model")]
        [ComboProperty(typeof(GeotextileAnistropicModel))]
        [DisplayProperty("Anisotropic Model", "AnisoModel")]
        [ResettingProperty]
        [SearchableProperty]
        public GeotextileAnistropicModel AnisoModel
        {
            get
            {
                return _anisoModel;
            }
            set
            {
                if (_anisoModel != value)
                {
                    GeotextileAnistropicModel oldVal = _anisoModel;
                    _anisoModel = value;

                    this.RaisePropertyChanged("AnisoModel", oldVal, value);
                }
            }
        }

        /// <summary>
        /// Unlike FrictionAngle, the display range is unbounded. restoreDefaults sets 75, and
        /// ConvertToUnit does not touch this value.
        /// </summary>
        [DisplayName("Critical Angle")]
        [DisplayProperty("Critical Angle", "(-inf,inf)", Unit.UnitType.SOIL_NAIL_FRICTION_ANGLE, "CriticalAngle")]
        public double CriticalAngle
        {
            get
            {
                return _criticalAngle;
            }
            set
            {
                if (_criticalAngle != value)
                {
                    double oldVal = _criticalAngle;
                    _criticalAngle = value;

                    this.RaisePropertyChanged("CriticalAngle", oldVal, value);
                }
            }
        }
        
        /// <summary>
        /// Saved as an enum file label. When the key is missing, fromXML keeps the current value
        /// because the current label is the fallback.
        /// </summary>
        [DisplayName("Shear Strength Model")]
        [ComboProperty(typeof(BoltShearStrengthModel))]
        [DisplayProperty("Shear Strength Model", "ShearStrengthModel")]
        [SearchableProperty]
        public BoltShearStrengthModel ShearStrengthModel
        {
            get
            {
                return _shearStrengthModel;
            }
            set
            {
                if (_shearStrengthModel != value)
                {
                    BoltShearStrengthModel oldVal = _shearStrengthModel;
                    _shearStrengthModel = value;

                    this.RaisePropertyChanged("ShearStrengthModel", oldVal, value);
                }
            }
        }

        /// <summary>
        /// restoreDefaults sets this to true. It is the only child of the BOOL-filtered
        /// "Properties" node in the general tree.
        /// </summary>
        [DisplayName("Zero Strength in Compression")]
        [DisplayProperty("Zero Strength In Compression", "ZeroStrengthInCompression")]
        [SearchableProperty]
        public bool ZeroStrengthInCompression
        {
            get
            {
                return _zeroStrengthInCompression;
            }
            set
            {
                if (_zeroStrengthInCompression != value)
                {
                    bool oldVal = _zeroStrengthInCompression;
                    _zeroStrengthInCompression = value;

                    this.RaisePropertyChanged("ZeroStrengthInCompression", oldVal, value);
                }
            }
        }



        /// <summary>
        /// Holds the choice between the single ConstantConnectionStrength value and the
        /// depth_dependent_strengths list. Both are always saved, whatever the choice.
        /// </summary>
        [DisplayName("Connection Strength Input")]
        [ComboProperty(typeof(GeosyntheticConnectionStrengthInput))]
        [DisplayProperty("Connection Strength input", "ConnectionStrengthInput")]
        [SearchableProperty]
        [ResettingProperty]
        public GeosyntheticConnectionStrengthInput ConnectionStrengthInput
        {
            get
            {
                return _connectionStrengthInput;
            }
            set
            {
                if (_connectionStrengthInput != value)
                {
                    GeosyntheticConnectionStrengthInput oldVal = _connectionStrengthInput;
                    _connectionStrengthInput = value;

                    this.RaisePropertyChanged("ConnectionStrengthInput", oldVal, value);
                }
            }
        }

        /// <summary>
        /// Rescaled as FORCE_PER_LENGTH by ConvertToUnit. restoreDefaults derives it from the same
        /// converted base value as the tensile strengths.
        /// </summary>
        [DisplayName("Connection Strength")]
        [DisplayProperty("Connection Strength", "[0.0,inf)", Unit.UnitType.FORCE_PER_LENGTH, "ConstantConnectionStrength")]
        [SearchableProperty]
        public double ConstantConnectionStrength
        {
            get
            {
                return _constantConnectionStrength;
            }
            set
            {
                if (_constantConnectionStrength != value)
                {
                    double oldVal = _constantConnectionStrength;
                    _constantConnectionStrength = value;

                    this.RaisePropertyChanged("ConstantConnectionStrength", oldVal, value);
                }
            }
        }


        /// <summary>
        /// Rescaled as LENGTH on unit changes. restoreDefaults sets it to 0, which is the same in
        /// any unit system.
        /// </summary>
        [DisplayName("Reference Elevation")]
        [DisplayProperty("Reference Elevation", "[0.0,inf)", Unit.UnitType.LENGTH, "ReferenceElevation")]
        [SearchableProperty]
        public double ReferenceElevation
        {
            get
            {
                return _referenceElevation;
            }
            set
            {
                if (_referenceElevation != value)
                {
                    double oldVal = _referenceElevation;
                    _referenceElevation = value;

                    this.RaisePropertyChanged("ReferenceElevation", oldVal, value);
                }
            }
        }

        /// <summary>
        /// Rescaled as UNIT_WEIGHT. It is set through units.convert_unit_weight in restoreDefaults.
        /// </summary>
        [DisplayName("Material Unit Weight")]
        [DisplayProperty("Material Unit Weight", "[0.0,inf)", Unit.UnitType.UNIT_WEIGHT, "MaterialUnitWeight")]
        [SearchableProperty]
        public double MaterialUnitWeight
        {
            get
            {
                return _matUnitWeight;
            }
            set
            {
                if (_matUnitWeight != value)
                {
                    double oldVal = _matUnitWeight;
                    _matUnitWeight = value;

                    this.RaisePropertyChanged("MaterialUnitWeight", oldVal, value);
                }
            }
        }
        
        /// <summary>
        /// Unlike the other properties, the setter stores the given list reference as it is: there
        /// is no equality check, no copy and no change event. A list passed in stays shared with
        /// the caller.
        /// </summary>
        [DisplayProperty("Depth-dependent Connection Strength", "[0.0,inf)", Unit.UnitType.FORCE_PER_LENGTH, "depth_dependent_strengths")]
        [SubDialogProperty]
        public List<DepthDependentPoint> depth_dependent_strengths
        {
            get
            {
                return _depth_dependent_strengths;
            }
            set
            {
                _depth_dependent_strengths = value;
            }
        }


        /// <summary>
        /// Defaults to 1.0, the top of its displayed [0.0,1.0] range. It is dimensionless, so
        /// ConvertToUnit leaves it unchanged.
        /// </summary>
        [DisplayName("Coefficient of Interaction")]
        [DisplayProperty("Coefficient of Interaction", "[0.0,1.0]", Unit.UnitType.DIMENSIONLESS, "CoefficientOfInteraction")]
        [SearchableProperty]
        public double CoefficientOfInteraction
        {
            get
            {
                return _coefficientOfInteraction;
            }
            set
            {
                if (_coefficientOfInteraction != value)
                {
                    double oldVal = _coefficientOfInteraction;
                    _coefficientOfInteraction = value;

                    this.RaisePropertyChanged("CoefficientOfInteraction", oldVal, value);
                }
            }
        }


        [DisplayName("Friction Factor")]
        [DisplayProperty("Friction Factor", "[0.0,inf)", Unit.UnitType.DIMENSIONLESS, "FrictionFactor")]
        [SearchableProperty]
        public double FrictionFactor
        {
            get
            {
                return _frictionFactor;
            }
            set
            {
                if (_frictionFactor != value)
                {
                    double oldVal = _frictionFactor;
                    _frictionFactor = value;

                    this.RaisePropertyChanged("FrictionFactor", oldVal, value);
                }
            }
        }

        /// <summary>
        /// Starts as SLIDE_2D both on construction and after restoreDefaults. It is saved as an
        /// enum file label near the end of toXML.
        /// </summary>
        [DisplayName("Input Type")]
        [ComboProperty(typeof(GeosyntheticShearStrengthInputType))]
        [DisplayProperty("Input Type", "ShearStrengthInputType")]
        [SearchableProperty]
        [ResettingProperty]
        public GeosyntheticShearStrengthInputType ShearStrengthInputType
        {
            get
            {
                return _shearStrengthInputType;
            }
            set
            {
                if (_shearStrengthInputType != value)
                {
                    GeosyntheticShearStrengthInputType oldVal = _shearStrengthInputType;
                    _shearStrengthInputType = value;

                    this.RaisePropertyChanged("ShearStrengthInputType", oldVal, value);
                }
            }
        }

        /// <summary>
        /// Returns a separate GeoTextile built through the copy constructor, so the clone gets its
        /// own depth-dependent list instance.
        /// </summary>
        public override Bolt clone()
        {
            return new GeoTextile(this);
        }

        /// <summary>
        /// Values with units go through the converters on units; angles, percentages, factors,
        /// flags and enums are assigned directly. The order matters little because each setter is
        /// independent, but every changed value raises its own event.
        /// </summary>
        public override void restoreDefaults(Units units)
        {
            ForceOrientation = BoltForceOrientation.TENSION_ONLY;           
            Adhesion = units.convert_pressure(0.005, 4);
            FrictionAngle = 40;
            StripCoverage = 100;
            TensileStrengthMax = units.convert_force_per_length(0.04, 4);
            // The minimum starts equal to the maximum, and because the same field backs both
            // minimum views, LongTermStrengthMin and AllowableStrengthMin read this value too.
            TensileStrengthMin = units.convert_force_per_length(0.04, 4);
            ShearStrengthModel = BoltShearStrengthModel.SMOOTH_BOLT;
            ZeroStrengthInCompression = true;
            MaterialDependent = false;
            IgnoreOtherPartialFactors = true;
            AnisoModel = GeotextileAnistropicModel.LINEAR;
            // Empty strings rather than null mean toXML writes these strings unchanged instead of
            // the null marker.
            CommonType = string.Empty;
            ShortCommonType = string.Empty;
            CommonTypeTooltip = string.Empty;
            CriticalAngle = 75;
            Creep = 1.1;
            Deterioration = 1.1;
            Installation = 1.1;
            FactorOfSafety = 1.1;
            LongTermStrength = units.convert_force_per_length(0.04, 4);
            AllowableStrength = units.convert_force_per_length(0.04, 4);
            Chem = 0;
            Extrap = 0;
            Weather = 1;
            Connections = 4;
            DefineCustomManufacturerFactors = false;
            ConstantConnectionStrength = units.convert_force_per_length(0.04, 4);
            ConnectionStrengthInput = GeosyntheticConnectionStrengthInput.CONSTANT;
            MaterialUnitWeight = units.convert_unit_weight(0.02, 4);
            ReferenceElevation = 0;
            // Assigns a fresh list through the property, which raises no event, then fills it with
            // DEFAULT_NUM_DATA_POINTS blank points, so after a reset Count is 5.
            depth_dependent_strengths = new List<DepthDependentPoint>();
            for(int i = 0; i < DEFAULT_NUM_DATA_POINTS; i++)
            {
                depth_dependent_strengths.Add(new DepthDependentPoint());
            }
            ShearStrengthInputType = GeosyntheticShearStrengthInputType.SLIDE_2D;
            CoefficientOfInteraction = 1.0;
            FrictionFactor = 1.0;
        }

        /// <summary>
        /// Writes every field into xBoltType under a fixed key and returns the same element. Enums
        /// go through EnumViewConverter file labels so fromXML can map them back, and the key names
        /// here must match the ones fromXML reads.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xBoltType, XDocumentWithMetadata xDoc)
        {
            xBoltType.Item("ForceOrientation", EnumViewConverter.GetEnumFileLabel(_forceOrientation));
            // Records which bolt subtype these items belong to, using the same label source as the
            // enums below.
            xBoltType.Item("BoltTypeName", EnumViewConverter.GetEnumFileLabel(BoltType.GEOTEXTILE));
            xBoltType.Item("Adhesion", _adhesion);
            xBoltType.Item("FrictionAngle", _frictionAngle);
                        
            xBoltType.Item("StripCoverage", _stripCoverage);
            xBoltType.Item("TensileStrength", _tensileStrengthMax);
            xBoltType.Item("TensileStrengthMin", _tensileStrengthMin);
            xBoltType.Item("CriticalAngle", _criticalAngle);
            xBoltType.Item("AnisoModel", EnumViewConverter.GetEnumFileLabel(_anisoModel));
            xBoltType.Item("ShearStrengthModel", EnumViewConverter.GetEnumFileLabel(_shearStrengthModel));
            xBoltType.Item("MaterialDependent", _materialDependent); 
            xBoltType.Item("IgnoreOtherPartialFactors", _ignoreOtherPartialFactors);
            xBoltType.Item("ZeroStrengthInCompression", _zeroStrengthInCompression);
            // A null CommonType makes all three common-type keys hold the marker string, even when
            // the other two strings are not null. fromXML checks CommonType for this marker to
            // restore nulls.
            if (CommonType == null)
            {
                xBoltType.Item("CommonType", "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}");
                xBoltType.Item("ShortCommonType", "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}");
                xBoltType.Item("CommonTypeTooltip", "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}");
            }
            else
            {
                // Writes the backing fields directly. A non-null CommonType with a null short type
                // or tooltip is passed to Item unchanged.
                xBoltType.Item("CommonType", _commonType);
                xBoltType.Item("ShortCommonType", _shortCommonType);
                xBoltType.Item("CommonTypeTooltip", _commonTypeTooltip);
            }
            
            xBoltType.Item("Creep", _creep);
            xBoltType.Item("Installation", _installation);
            xBoltType.Item("Deterioration", _deterioration);
            xBoltType.Item("FactorOfSafety", _factor_of_safety);
            xBoltType.Item("LongTermStrength", _long_term_strength);
            xBoltType.Item("AllowableStrength", _allowable_strength);
            xBoltType.Item("Chem", _chem);
            xBoltType.Item("Connections", _connections);
            xBoltType.Item("Extrap", _extrap);
            xBoltType.Item("Weather", _weather);
            xBoltType.Item("DefineCustomManufacturerFactors", _defineCustomFactors);
            xBoltType.Item("ConnectionStrengthInput", EnumViewConverter.GetEnumFileLabel(_connectionStrengthInput));
            xBoltType.Item("ConstantConnectionStrength", _constantConnectionStrength);

            xBoltType.Item("MaterialUnitWeight", _matUnitWeight);
            xBoltType.Item("ReferenceElevation", _referenceElevation);

            // The count is always written, but the list element is added only when there is at
            // least one point. A list with no points leaves no DepthDependentStrengthList element
            // in the file.
            xBoltType.Item("DepthDependentStrengthCount", depth_dependent_strengths.Count);
            if (depth_dependent_strengths.Count > 0)
            {
                XObjectElement xDepth_Dependent_Strengths = new XObjectElement("DepthDependentStrengthList", typeof(List<DepthDependentPoint>));
                foreach (DepthDependentPoint pt in depth_dependent_strengths)
                {
                    // Each point serializes itself into its own "one_dds" child, and fromXML reads
                    // the children back in the same order.
                    xDepth_Dependent_Strengths.Add(pt.toXML(new XObjectElement("one_dds", pt.GetType()), xDoc));
                }
                xBoltType.Add(xDepth_Dependent_Strengths);
            }

            xBoltType.Item("ShearStrengthInputType", EnumViewConverter.GetEnumFileLabel(_shearStrengthInputType));
            xBoltType.Item("CoefficientOfInteraction", _coefficientOfInteraction);
            xBoltType.Item("FrictionFactor", _frictionFactor);

            return xBoltType;
        }

        /// <summary>
        /// Each Item call uses the current field value as its fallback. A key missing from the file
        /// therefore leaves that property as it was, and calling restoreDefaults first gives
        /// missing keys their default values.
        /// </summary>
        public override void fromXML(XObjectElement xBoltType, XDocumentWithMetadata xDoc)
        {
            BoltForceOrientation fbboForceOrientation_def = BoltForceOrientation.TENSION_ONLY;
            // ForceOrientation falls back to TENSION_ONLY rather than the current value, so a file
            // without this key always loads as tension only.
            string fbboForceOrientation_valueString = xBoltType.Item("ForceOrientation", EnumViewConverter.GetEnumFileLabel(fbboForceOrientation_def));
            ForceOrientation = (BoltForceOrientation)EnumViewConverter.GetEnumValueFromFileLabel(typeof(BoltForceOrientation), fbboForceOrientation_valueString);
            Adhesion = xBoltType.Item("Adhesion", _adhesion);
            FrictionAngle = xBoltType.Item("FrictionAngle", _frictionAngle);
                        
            StripCoverage = xBoltType.Item("StripCoverage", _stripCoverage);
            TensileStrengthMax = xBoltType.Item("TensileStrength", _tensileStrengthMax);
            TensileStrengthMin = xBoltType.Item("TensileStrengthMin", _tensileStrengthMin);
            // When this read matches the marker that toXML writes for a null CommonType, all three
            // common-type strings become null. Otherwise each one is read from its own key.
            string strSplitter = xBoltType.Item("CommonType", _commonType);
            if (strSplitter == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}")
            {
                CommonType = null;
                ShortCommonType = null;
                CommonTypeTooltip = null;
            }
            else
            {
                CommonType = xBoltType.Item("CommonType", _commonType);
                ShortCommonType = xBoltType.Item("ShortCommonType", _shortCommonType);
                CommonTypeTooltip = xBoltType.Item("CommonTypeTooltip", _commonTypeTooltip);
            }
            
            Creep = xBoltType.Item("Creep", _creep);
            Installation = xBoltType.Item("Installation", _installation);
            Deterioration = xBoltType.Item("Deterioration", _deterioration);
            FactorOfSafety = xBoltType.Item("FactorOfSafety", _factor_of_safety);
            LongTermStrength = xBoltType.Item("LongTermStrength", _long_term_strength);
            AllowableStrength = xBoltType.Item("AllowableStrength", _allowable_strength);
            Chem = xBoltType.Item("Chem", _chem);
            Connections = xBoltType.Item("Connections", _connections);
            Extrap = xBoltType.Item("Extrap", _extrap);
            Weather = xBoltType.Item("Weather", _weather);
            DefineCustomManufacturerFactors = xBoltType.Item("DefineCustomManufacturerFactors", _defineCustomFactors);

			// Files whose version metadata is below 2.009 have their minimum tensile strength
			// replaced by the maximum. This runs after the maximum was read, so for a saved
			// TensileStrength of 50 the minimum and both alias properties load as 50.
			if (xDoc.getVersionMetadata("SLIDE_FILE_VERSION") < 2.009)
			{
                TensileStrengthMin = _tensileStrengthMax;
            }
            CriticalAngle = xBoltType.Item("CriticalAngle", _criticalAngle);
            string AnisoModel_valueString = xBoltType.Item("AnisoModel", EnumViewConverter.GetEnumFileLabel(_anisoModel));
            AnisoModel = (GeotextileAnistropicModel)EnumViewConverter.GetEnumValueFromFileLabel(typeof(GeotextileAnistropicModel), AnisoModel_valueString);


            string ShearStrengthModel_valueString = xBoltType.Item("ShearStrengthModel", EnumViewConverter.GetEnumFileLabel(_shearStrengthModel));
            ShearStrengthModel = (BoltShearStrengthModel)EnumViewConverter.GetEnumValueFromFileLabel(typeof(BoltShearStrengthModel), ShearStrengthModel_valueString);


            MaterialDependent = xBoltType.Item("MaterialDependent", _materialDependent);
			IgnoreOtherPartialFactors = xBoltType.Item("IgnoreOtherPartialFactors", _ignoreOtherPartialFactors);
            ZeroStrengthInCompression = xBoltType.Item("ZeroStrengthInCompression", _zeroStrengthInCompression);

            string gornconnection_mod_input_valueString = xBoltType.Item("ConnectionStrengthInput", EnumViewConverter.GetEnumFileLabel(_connectionStrengthInput));
            ConnectionStrengthInput = (GeosyntheticConnectionStrengthInput)EnumViewConverter.GetEnumValueFromFileLabel(typeof(GeosyntheticConnectionStrengthInput), gornconnection_mod_input_valueString);
            ConstantConnectionStrength = xBoltType.Item("ConstantConnectionStrength", _constantConnectionStrength);

            MaterialUnitWeight = xBoltType.Item("MaterialUnitWeight", _matUnitWeight);
            ReferenceElevation = xBoltType.Item("ReferenceElevation", _referenceElevation);

            // Reads the saved point count with a fallback of 0. The points themselves are rebuilt
            // from the list element below.
            int count = xBoltType.Item("DepthDependentStrengthCount", 0);
            XObjectElement xDepth_Dependent_Strengths = xBoltType.ObjectElement("DepthDependentStrengthList");
            // The existing list is cleared and refilled only when the element exists. Since toXML
            // leaves it out for an empty list, loading such a file keeps whatever points the
            // object already had, for example the five from restoreDefaults.
            if (xDepth_Dependent_Strengths != null)
            {
                depth_dependent_strengths.Clear();
                foreach (XObjectElement xDepth_Dependent_Strength in xDepth_Dependent_Strengths.ObjectElements())
                {
                    // A new point per child element, so the loaded list shares no instances with
                    // earlier contents.
                    DepthDependentPoint depth_dependent_point = new DepthDependentPoint();
                    depth_dependent_point.fromXML(xDepth_Dependent_Strength, xDoc);
                    depth_dependent_strengths.Add(depth_dependent_point);
                }
            }

            string _shearStrengthInputType_Str = xBoltType.Item("ShearStrengthInputType", EnumViewConverter.GetEnumFileLabel(_shearStrengthInputType));
            ShearStrengthInputType = (GeosyntheticShearStrengthInputType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(GeosyntheticShearStrengthInputType), _shearStrengthInputType_Str);
            CoefficientOfInteraction = xBoltType.Item("CoefficientOfInteraction", _coefficientOfInteraction);
            FrictionFactor = xBoltType.Item("FrictionFactor", _frictionFactor);
        }
        
        /// <summary>
        /// The base class converts its own values first. Then the eight values with units here are
        /// rescaled by Units.SpecialConversions with the unit type from their display attributes,
        /// and angles, percentages, factors and the depth-dependent points are left as they are.
        /// </summary>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            Adhesion = Units.SpecialConversions(_adhesion, oldUnit, newUnit, Unit.UnitType.SOIL_NAIL_ADHESION, 3);
            TensileStrengthMax = Units.SpecialConversions(_tensileStrengthMax, oldUnit, newUnit, Unit.UnitType.FORCE_PER_LENGTH, 3);
            TensileStrengthMin = Units.SpecialConversions(_tensileStrengthMin, oldUnit, newUnit, Unit.UnitType.FORCE_PER_LENGTH, 3);
            LongTermStrength = Units.SpecialConversions(_long_term_strength, oldUnit, newUnit, Unit.UnitType.FORCE_PER_LENGTH, 3);
            AllowableStrength = Units.SpecialConversions(_allowable_strength, oldUnit, newUnit, Unit.UnitType.FORCE_PER_LENGTH, 3);
            ConstantConnectionStrength = Units.SpecialConversions(_constantConnectionStrength, oldUnit, newUnit, Unit.UnitType.FORCE_PER_LENGTH, 3);
            ReferenceElevation = Units.SpecialConversions(_referenceElevation, oldUnit, newUnit, Unit.UnitType.LENGTH, 3);
            MaterialUnitWeight = Units.SpecialConversions(_matUnitWeight, oldUnit, newUnit, Unit.UnitType.UNIT_WEIGHT, 3);
        }
        
        /// <summary>
        /// Builds the general property view: ForceOrientation at the root, StripCoverage under
        /// "Spacing", a pair of strengths under "Tensile" and ZeroStrengthInCompression under a
        /// BOOL-filtered "Properties" node. The proj argument is not read here.
        /// </summary>
        public override RFCPropertyTree buildGeneralTree(IStagedProject proj, bool active)
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            tree.AddNodeToRoot("ForceOrientation");

            int spacing = tree.AddNodeToRoot("Spacing");
            tree.AddNodeAsChild(spacing, "StripCoverage");

            int tensile = tree.AddNodeToRoot("Tensile");
            // active true shows the allowable pair and false shows the long-term pair. In both
            // pairs the minimum node reads the same _tensileStrengthMin field.
            if(active)
            {
                tree.AddNodeAsChild(tensile, "AllowableStrength");
                tree.AddNodeAsChild(tensile, "AllowableStrengthMin");
            }
            else
            {
                tree.AddNodeAsChild(tensile, "LongTermStrength");
                tree.AddNodeAsChild(tensile, "LongTermStrengthMin");
            }

            // AddNodeToRoot returns an index, and each child node is attached to its parent
            // through that index.
            int properties = tree.AddNodeToRoot("Properties", eRFCPropertyTreeFilters.BOOL);
            tree.AddNodeAsChild(properties, "ZeroStrengthInCompression");

            return tree;
        }

        #region Material Dependancy
        /// <summary>
        /// Puts the interface shear settings under one root node. The tree reflects AnisoModel at
        /// the time of the call, so it has to be rebuilt for the CriticalAngle node to appear or
        /// disappear after that model changes.
        /// </summary>
        public RFCPropertyTree GetPulloutStrippingTree()
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            int interface_shear = tree.AddNodeToRoot("Shear Strength of Interface");
            tree.AddNodeAsChild(interface_shear, "ShearStrengthModel");
            tree.AddNodeAsChild(interface_shear, "Adhesion");
            tree.AddNodeAsChild(interface_shear, "FrictionAngle");
            tree.AddNodeAsChild(interface_shear, "AnisoModel");
            // Of the anisotropic models, only the two with a critical angle use CriticalAngle, so
            // only those show the node. LINEAR, the default, hides it.
            if (AnisoModel == GeotextileAnistropicModel.CRITICAL_ANGLE || AnisoModel == GeotextileAnistropicModel.LINEAR_CRITICAL_ANGLE)
            {
                tree.AddNodeAsChild(interface_shear, "CriticalAngle");
            }

            tree.AddNodeAsChild(interface_shear, "MaterialDependent");

            return tree;
        }


        /// <summary>
        /// Exposes only the DefineCustomManufacturerFactors flag. Creep, Installation and the other
        /// factor values are not nodes in this tree.
        /// </summary>
        public RFCPropertyTree GetDesignFactorTree()
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            int factors = tree.AddNodeToRoot("Design Factors");
            tree.AddNodeAsChild(factors, "DefineCustomManufacturerFactors");
            return tree;
        }
        #endregion
    }


}
