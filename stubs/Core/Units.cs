// Stand-in for the framework's unit system in namespace RFC: unit systems, unit types, labels and real metric/imperial conversion factors.

using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace RFC
{
    /// <summary>Kinds of physical quantity a value can carry.</summary>
    public partial class Unit
    {
        /// <summary>Unit types; several spellings used by callers name the same kind of quantity.</summary>
        public enum UnitType
        {
            NONE,
            UNITLESS,
            DIMENSIONLESS,
            PERCENTAGE,
            ANGLE,
            SOIL_NAIL_FRICTION_ANGLE,
            LENGTH,
            Length,
            Distance,
            UT_LINEAR_DISPLACEMENT,
            CM_SMALL,
            VOLUME,
            AreaMoment,
            FORCE,
            Force,
            WEIGHT,
            FORCE_PER_LENGTH,
            UDL,
            PRESSURE,
            Pressure,
            STRESS,
            Stress,
            UnitStress,
            FORCE_PER_AREA,
            MODULUS,
            PSF,
            SOIL_NAIL_ADHESION,
            Pressure_per_Length,
            StressPerLength,
            UNIT_WEIGHT,
            UnitWeight,
            MOMENT,
        }

        /// <summary>Dimensional quantities (older naming).</summary>
        public enum QUANTITY
        {
            DIMENSIONLESS,
            L,
            PRES,
            F_PER_L2,
            PRES_PER_L,
            F_DIV_L2_div_L,
            SLIDE_ANGLE,
        }

        /// <summary>Maps an older quantity to the unit type it converts like.</summary>
        public static UnitType ToUnitType(QUANTITY quantity)
        {
            switch (quantity)
            {
                case QUANTITY.L: return UnitType.LENGTH;
                case QUANTITY.PRES:
                case QUANTITY.F_PER_L2: return UnitType.PRESSURE;
                case QUANTITY.PRES_PER_L:
                case QUANTITY.F_DIV_L2_div_L: return UnitType.Pressure_per_Length;
                case QUANTITY.SLIDE_ANGLE: return UnitType.ANGLE;
                default: return UnitType.NONE;
            }
        }

        /// <summary>Exponents of force and length of a unit type, and whether it uses the small length (mm / in).</summary>
        internal static void Dimensions(UnitType type, out int force, out int length, out bool smallLength)
        {
            force = 0;
            length = 0;
            smallLength = false;
            switch (type)
            {
                case UnitType.LENGTH:
                case UnitType.Length:
                case UnitType.Distance:
                case UnitType.UT_LINEAR_DISPLACEMENT:
                    length = 1;
                    break;
                case UnitType.CM_SMALL:
                    length = 1;
                    smallLength = true;
                    break;
                case UnitType.VOLUME:
                    length = 3;
                    break;
                case UnitType.AreaMoment:
                    length = 4;
                    break;
                case UnitType.FORCE:
                case UnitType.Force:
                case UnitType.WEIGHT:
                    force = 1;
                    break;
                case UnitType.FORCE_PER_LENGTH:
                case UnitType.UDL:
                    force = 1;
                    length = -1;
                    break;
                case UnitType.PRESSURE:
                case UnitType.Pressure:
                case UnitType.STRESS:
                case UnitType.Stress:
                case UnitType.UnitStress:
                case UnitType.FORCE_PER_AREA:
                case UnitType.MODULUS:
                case UnitType.PSF:
                case UnitType.SOIL_NAIL_ADHESION:
                    force = 1;
                    length = -2;
                    break;
                case UnitType.Pressure_per_Length:
                case UnitType.StressPerLength:
                case UnitType.UNIT_WEIGHT:
                case UnitType.UnitWeight:
                    force = 1;
                    length = -3;
                    break;
                case UnitType.MOMENT:
                    force = 1;
                    length = 1;
                    break;
            }
        }
    }

    /// <summary>
    /// The unit system of a project. Values are stored in the project's system; conversions go through SI (N, m).
    /// </summary>
    public partial class Units : IXMLConvertible
    {
        /// <summary>Unit systems: stress in MPa, kPa, tonnes/m2 (metric) or psf, ksf, tons/ft2 (imperial).</summary>
        public enum UnitSystem
        {
            SI,
            SI_kN,
            TON,
            LBS,
            KIPS,
            TON2,
            MIXED,
            USER_DEFINED,
            METRIC = SI,
            English = LBS,
        }

        /// <summary>Length of unit labels.</summary>
        public enum LabelLength
        {
            SHORT,
            LONG,
            UL_SYMBOL,
            Short = SHORT,
        }

        public enum TimeUnits
        {
            [DescriptionWithFileLabel("Seconds", "seconds")] SECONDS,
        }

        public enum PermeabilityUnitsMetric
        {
            METERS_PERSECOND,
            METERS_PERMINUTE,
            METERS_PERHOUR,
            METERS_PERDAY,
            METERS_PERMONTH,
            METERS_PERYEAR,
            CENTIMETERS_PERSECOND,
            CENTIMETERS_PERMINUTE,
            CENTIMETERS_PERHOUR,
            CENTIMETERS_PERDAY,
            CENTIMETERS_PERMONTH,
            CENTIMETERS_PERYEAR,
            MILLIMETERS_PERSECOND,
            MILLIMETERS_PERMINUTE,
            MILLIMETERS_PERHOUR,
            MILLIMETERS_PERDAY,
            MILLIMETERS_PERMONTH,
        }

        public enum PermeabilityUnitsImperial
        {
            FEET_PER_SECOND,
            FEET_PER_MINUTE,
            FEET_PER_HOUR,
            FEET_PER_DAY,
            FEET_PER_MONTH,
            FEET_PER_YEAR,
            INCHES_PER_SECOND,
            INCHES_PER_MINUTE,
            INCHES_PER_HOUR,
            INCHES_PER_DAY,
            INCHES_PER_MONTH,
        }

        private const double Foot = 0.3048;
        private const double Inch = 0.0254;
        private const double PoundForce = 4.4482216152605;
        private const double TonneForce = 9806.65;

        public UnitSystem Unit_System { get; set; }
        public TimeUnits TimeUnit { get; set; } = TimeUnits.SECONDS;
        public PermeabilityUnitsMetric Permeability_Metric { get; set; } = PermeabilityUnitsMetric.METERS_PERSECOND;
        public PermeabilityUnitsImperial Permeability_Imperial { get; set; } = PermeabilityUnitsImperial.FEET_PER_SECOND;
        /// <summary>Whether defaults are chosen for large (rock) strengths.</summary>
        public bool UseLargeDefaults { get; set; }

        /// <summary>Units in the application's default unit system.</summary>
        public Units()
        {
            Unit_System = AppData.Generator?.GetDefaultUnitSystem() ?? UnitSystem.SI;
        }

        public Units(UnitSystem system)
        {
            Unit_System = system;
        }

        public bool IsMetric
        {
            get { return !IsImperialSystem(Unit_System); }
        }

        private static bool IsImperialSystem(UnitSystem system)
        {
            return system == UnitSystem.LBS || system == UnitSystem.KIPS || system == UnitSystem.TON2;
        }

        /// <summary>Size of the system's force unit in newtons.</summary>
        private double ForceFactor
        {
            get
            {
                switch (Unit_System)
                {
                    case UnitSystem.SI: return 1.0e6;
                    case UnitSystem.TON: return TonneForce;
                    case UnitSystem.LBS: return PoundForce;
                    case UnitSystem.KIPS: return 1000.0 * PoundForce;
                    case UnitSystem.TON2: return 2000.0 * PoundForce;
                    default: return 1.0e3;
                }
            }
        }

        /// <summary>Size of the system's length unit in metres.</summary>
        private double LengthFactor
        {
            get { return IsMetric ? 1.0 : Foot; }
        }

        /// <summary>Size of the system's small length unit (mm or in) in metres.</summary>
        private double SmallLengthFactor
        {
            get { return IsMetric ? 0.001 : Inch; }
        }

        /// <summary>Size of one unit of the given type in SI units (N, m).</summary>
        public double Factor(Unit.UnitType type)
        {
            Unit.Dimensions(type, out int force, out int length, out bool small);
            return Math.Pow(ForceFactor, force) * Math.Pow(small ? SmallLengthFactor : LengthFactor, length);
        }

        /// <summary>Converts a value of the given type from one unit system to another, rounded to the given decimals.</summary>
        public static double SpecialConversions(double value, Units oldUnits, Units newUnits, Unit.UnitType type, int decimals)
        {
            double converted = SpecialConversions(value, oldUnits, newUnits, type);
            return converted == value ? value : Math.Round(converted, decimals);
        }

        /// <summary>Converts a value of the given type from one unit system to another.</summary>
        public static double SpecialConversions(double value, Units oldUnits, Units newUnits, Unit.UnitType type)
        {
            double from = oldUnits.Factor(type);
            double to = newUnits.Factor(type);
            return from == to ? value : value * from / to;
        }

        public static double SpecialConversions(double value, Units oldUnits, Units newUnits, Unit.QUANTITY quantity, int decimals)
        {
            return SpecialConversions(value, oldUnits, newUnits, Unit.ToUnitType(quantity), decimals);
        }

        /// <summary>Converts a value given in the reference system (MN, m, MPa) into this system, rounded to the given decimals.</summary>
        private double convert(double referenceValue, Unit.UnitType type, int decimals)
        {
            return Math.Round(referenceValue * Reference.Factor(type) / Factor(type), decimals);
        }

        private static readonly Units Reference = new Units(UnitSystem.SI);

        public double convert_pressure(double value, int decimals)
        {
            return convert(value, Unit.UnitType.PRESSURE, decimals);
        }

        public double convert_force_per_length(double value, int decimals)
        {
            return convert(value, Unit.UnitType.FORCE_PER_LENGTH, decimals);
        }

        public double convert_unit_weight(double value, int decimals)
        {
            return convert(value, Unit.UnitType.UNIT_WEIGHT, decimals);
        }

        /// <summary>Converts a value given in millimetres into this system's small length (mm or in).</summary>
        public double convert_very_small_length(double value, int decimals)
        {
            return Math.Round(value * 0.001 / SmallLengthFactor, decimals);
        }

        #region Labels

        private string ForceLabel(LabelLength l)
        {
            bool lng = l == LabelLength.LONG;
            switch (Unit_System)
            {
                case UnitSystem.SI: return lng ? "meganewtons" : "MN";
                case UnitSystem.TON: return lng ? "tonnes" : "tonnes";
                case UnitSystem.LBS: return lng ? "pounds" : "lbs";
                case UnitSystem.KIPS: return lng ? "kips" : "kips";
                case UnitSystem.TON2: return lng ? "tons" : "tons";
                default: return lng ? "kilonewtons" : "kN";
            }
        }

        public string length(LabelLength l = LabelLength.SHORT)
        {
            if (l == LabelLength.LONG)
            {
                return IsMetric ? "meters" : "feet";
            }
            return IsMetric ? "m" : "ft";
        }

        public string force(LabelLength l = LabelLength.SHORT)
        {
            return ForceLabel(l);
        }

        public string weight(LabelLength l = LabelLength.SHORT)
        {
            return ForceLabel(l);
        }

        public string area(LabelLength l = LabelLength.SHORT)
        {
            return length(l) + "2";
        }

        public string volume(LabelLength l = LabelLength.SHORT)
        {
            return length(l) + "3";
        }

        public string pressure(LabelLength l = LabelLength.SHORT)
        {
            switch (Unit_System)
            {
                case UnitSystem.SI: return "MPa";
                case UnitSystem.TON: return "tonnes/m2";
                case UnitSystem.LBS: return "psf";
                case UnitSystem.KIPS: return "ksf";
                case UnitSystem.TON2: return "tons/ft2";
                default: return "kPa";
            }
        }

        public string joint_stiffness(LabelLength l = LabelLength.SHORT)
        {
            return pressure(l) + "/" + length(l);
        }

        /// <summary>Label of a unit type in the given unit system; empty for unitless types.</summary>
        public static string GetUnitString(Unit.UnitType type, Units units, LabelLength l)
        {
            switch (type)
            {
                case Unit.UnitType.ANGLE:
                case Unit.UnitType.SOIL_NAIL_FRICTION_ANGLE:
                    return "deg";
                case Unit.UnitType.PERCENTAGE:
                    return "%";
                case Unit.UnitType.CM_SMALL:
                    return units.IsMetric ? "mm" : "in";
            }
            Unit.Dimensions(type, out int force, out int len, out bool small);
            if (force == 0 && len == 0)
            {
                return "";
            }
            if (force == 1 && len == -2)
            {
                return units.pressure(l);
            }
            string label = force == 1 ? units.ForceLabel(l) : "";
            if (len > 0)
            {
                label += (label.Length > 0 ? "*" : "") + units.length(l) + (len > 1 ? len.ToString() : "");
            }
            else if (len < 0)
            {
                label += "/" + units.length(l) + (len < -1 ? (-len).ToString() : "");
            }
            return label;
        }

        #endregion

        public void copyFrom(Units other)
        {
            Unit_System = other.Unit_System;
            TimeUnit = other.TimeUnit;
            Permeability_Metric = other.Permeability_Metric;
            Permeability_Imperial = other.Permeability_Imperial;
            UseLargeDefaults = other.UseLargeDefaults;
        }

        public XObjectElement toXML(XObjectElement xUnits, XDocumentWithMetadata xDoc)
        {
            xUnits.Item("Unit_System", Unit_System);
            xUnits.Item("TimeUnit", TimeUnit);
            xUnits.Item("Permeability_Metric", Permeability_Metric);
            xUnits.Item("Permeability_Imperial", Permeability_Imperial);
            xUnits.Item("UseLargeDefaults", UseLargeDefaults);
            return xUnits;
        }

        public void fromXML(XObjectElement xUnits, XDocumentWithMetadata xDoc)
        {
            if (xUnits == null)
            {
                return;
            }
            Unit_System = xUnits.Item("Unit_System", Unit_System);
            TimeUnit = xUnits.Item("TimeUnit", TimeUnit);
            Permeability_Metric = xUnits.Item("Permeability_Metric", Permeability_Metric);
            Permeability_Imperial = xUnits.Item("Permeability_Imperial", Permeability_Imperial);
            UseLargeDefaults = xUnits.Item("UseLargeDefaults", UseLargeDefaults);
        }
    }

    /// <summary>Pressure units used as conversion codes.</summary>
    public enum PressureUnitsConv
    {
        KPA,
        MPA,
        PSF,
        KSF,
        TSF,
    }
}
