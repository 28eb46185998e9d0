/*
 * Holds the shared names, formats and enumerations for analysis results, with helpers that turn
 * them into paths, labels and units. The per-method name arrays are ordered like AnalysisMethod,
 * so an array is indexed by casting a method to int. The path helpers all append to the results
 * folder name. read_point and read_vector pull three doubles at a time from a BinIdxReader at its
 * current position. DataTypeToName, DataTypeUnits and predefinedDataTypeToIcon take a material and
 * an unsigned data type code and answer only for solids codes below NUM_DATA_TYPE, with
 * getAnalysisDataTypeUnits choosing the unit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alphaleonis.Win32.Filesystem;

using RFC;

namespace Slide3
{
  /// <summary>
  /// String constants used when saving and restoring Results saved files
  /// </summary>


  public static class Results
  {
    #region Public Data
    
    /// <summary>
    /// Composite format strings: {0} takes a name and {1:F3} a value rounded to three decimals, so
    /// formatting "Bishop" and 1.23456 with the first gives "Global Min: Bishop  -  1.235". These
    /// fields are static but not readonly, so any code can replace them.
    /// </summary>
    public static string RESULT_DISPLAY_FORMAT = "Global Min: {0}  -  {1:F3}";
    public static string RESULT_MMO_DISPLAY_FORMAT = "{0}  {1:F3}";
    public static string RESULT_MMO_TREE_DISPLAY_FORMAT = "Min: {0}  -  {1:F3}";

    /// <summary>
    /// NUM_ERRORS comes last and equals the count of the error values before it, three.
    /// </summary>
    public enum EngineError { NONE, NORESULTS, NONCONVERGENCE, NUM_ERRORS };

    /// <summary>
    /// Entries follow AnalysisMethod from BISHOP (0) to SPENCER (3). This array and the four file
    /// name arrays below hold one entry per method and have no slot for NUM_TYPES or ALL, so
    /// indexing them with either throws IndexOutOfRangeException.
    /// </summary>
    public static readonly string[] SL_ANALYSIS_METHODS = { "Bishop", "GLE", "Janbu", "Spencer" };
    /// <summary>
    /// Ordered like VoxelDataType, FOS then PWP.
    /// </summary>
    public static readonly string[] SL_VOXEL_DATA_TYPE = { "Factor of Safety", "Pore Water Pressure" };
    public static readonly string[] GLOBAL_MIN_FILE_NAMES = { "Bishop_global_min",
                                                              "GLE_global_min",
                                                              "Janbu_global_min",
                                                              "Spencer_global_min"
                                                            };
    public static readonly string[] ALL_MIN_FILE_NAMES = { "Bishop_all_min",
                                                           "GLE_all_min",
                                                           "Janbu_all_min",
                                                           "Spencer_all_min"                                     
                                                         };
    public static readonly string[] ALL_MAX_FILE_NAMES = { "Bishop_all_max",
                                                           "GLE_all_max",
                                                           "Janbu_all_max",
                                                           "Spencer_all_max"
                                                         };

    /// <summary>
    /// Unlike the arrays, this map has an entry for ALL; NUM_TYPES has none, so looking it up with
    /// the indexer throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<AnalysisMethod, string> ALL_MISC_FILE_NAMES = new Dictionary<AnalysisMethod, string>()
    {
      { AnalysisMethod.BISHOP, "Bishop_misc" },
      { AnalysisMethod.GLE, "GLE_misc" },
      { AnalysisMethod.JANBU, "Janbu_misc" },
      { AnalysisMethod.SPENCER, "Spencer_misc" },
      { AnalysisMethod.ALL, "all_misc" }
    };

    public static readonly string BOLT_RESULTS_FILE_NAME = "support_results";

    public static readonly string[] INSET_CUT_NAMES = { "Bishop_geom_cuts", "GLE_geom_cuts", 
                                                        "Janbu_geom_cuts", "Spencer_geom_cuts"
                                                      };

    /// <summary>
    /// A const, so its text is compiled into any code that uses it.
    /// </summary>
    public const string STR_NUM_WKLYRS_INTERSECT = "10";
    #endregion

    #region designations for naming appearance of results folders and files

    /// <summary>
    /// Path here is the Alphaleonis.Win32.Filesystem type from the usings, not System.IO's. The
    /// trailing separator lets a file name be appended directly, and the log, checksum and time
    /// file helpers below build this same prefix before adding their fixed names.
    /// </summary>
    public static string getResultsFolderName(string baseFilename)
    {
      return baseFilename.ReplaceTrailingSpaceWithUnderscore()
        + Path.DirectorySeparatorChar;
    }


    #endregion

    #region access to results folder content

    /// <summary>
    /// Reads X, Y and Z as three consecutive doubles and then subtracts globalOffset, so a point
    /// stored as (105, 210, 50) with an offset of (100, 200, 0) comes back as (5, 10, 50). The
    /// reader must sit at the first coordinate and ends just past the third, so successive calls
    /// read successive points.
    /// </summary>
    public static void read_point(BinIdxReader reader, devDept.Geometry.Vector3D globalOffset, out devDept.Geometry.Point3D pt)
    {
      pt = new devDept.Geometry.Point3D();
      double dblBuffer;

      reader.Read(out dblBuffer);
      pt.X = dblBuffer;
      reader.Read(out dblBuffer);
      pt.Y = dblBuffer;
      reader.Read(out dblBuffer);
      pt.Z = dblBuffer;

      pt = pt - globalOffset;
    }

    /// <summary>
    /// Same three-double layout as read_point but without the offset subtraction, since a vector is
    /// a direction and does not change when the origin moves.
    /// </summary>
    public static void read_vector(BinIdxReader reader, out devDept.Geometry.Vector3D vec)
    {
      vec = new devDept.Geometry.Vector3D();
      double dblBuffer;

      reader.Read(out dblBuffer);
      vec.X = dblBuffer;
      reader.Read(out dblBuffer);
      vec.Y = dblBuffer;
      reader.Read(out dblBuffer);
      vec.Z = dblBuffer;
    }

    /// <summary>
    /// Display name of a result data type: for solids the AnalysisDataType's description, with its
    /// unit in brackets when include_units is set and units are given, e.g. "Shear Stress [kPa]".
    /// Other materials and codes have no predefined name and give "".
    /// </summary>
    public static string DataTypeToName(Material material, ulong datatype, Units units, bool include_units)
    {
      // Rejects BOLTS, NUM_MATERIALS and any code past the last data type; the code is unsigned,
      // so no negative check is needed and the cast below always names a declared member.
      if (material != Material.SOLIDS || datatype >= (ulong)AnalysisDataType.NUM_DATA_TYPE)
        return "";

      string name = EnumViewConverter.GetEnumDescription((AnalysisDataType)datatype);
      if (include_units && units != null)
      {
        // Types that getAnalysisDataTypeUnits gives no unit, such as COLUMN_DEPTH or the GHB
        // values, come back as "" here, so the name stays bare, for example "Column Depth".
        string unit = DataTypeUnits(material, datatype, units, true);
        if (unit != "")
          name = name + " " + unit;
      }
      return name;
    }

    /// <summary>
    /// Unit label of a result data type, as getAnalysisDataTypeUnits gives it for solids, in
    /// brackets when asked. Unitless types and codes with no predefined type give "" without
    /// brackets. The label length is not used, since those labels come in one length.
    /// </summary>
    public static string DataTypeUnits(Material material, ulong dataType, Units units,
      bool include_brackets = true, Units.LabelLength label_length = Units.LabelLength.SHORT)
    {
      // Checking units for null first matters because getAnalysisDataTypeUnits calls methods on it
      // for most types.
      if (units == null || material != Material.SOLIDS || dataType >= (ulong)AnalysisDataType.NUM_DATA_TYPE)
        return "";

      // For BASE_FRICTION_ANGLE this gives "deg", which becomes "[deg]" below; for COLUMN_DEPTH it
      // gives "" and no brackets are added.
      string unit = getAnalysisDataTypeUnits((AnalysisDataType)dataType, units);
      if (include_brackets && unit != "")
        unit = "[" + unit + "]";
      return unit;
    }

    /// <summary>
    /// Icon of a result data type: the results icon for every solids data type, "" otherwise.
    /// </summary>
    public static string predefinedDataTypeToIcon(Material material, ulong dataType)
    {
      // Same guard as DataTypeToName, so exactly the codes that have a name also get the icon.
      if (material != Material.SOLIDS || dataType >= (ulong)AnalysisDataType.NUM_DATA_TYPE)
        return "";
      return "/Slide3/Icons/results/results.ico";
    }

    public static string getSurfaceLogFilename(string baseFilename)
    {
      return baseFilename.ReplaceTrailingSpaceWithUnderscore()
        + Path.DirectorySeparatorChar + "error_summary.txt";
    }

    public static string getEngineLogFilename(string baseFilename)
    {
      return baseFilename.ReplaceTrailingSpaceWithUnderscore()
        + Path.DirectorySeparatorChar + "errorcodes.txt";
    }

    public static string getEngineCRCFilename(string baseFilename)
    {
      return baseFilename.ReplaceTrailingSpaceWithUnderscore()
        + Path.DirectorySeparatorChar + "results.crc";
    }

    public static string getComputeTimeFileName(string baseFilename)
    {
      return baseFilename.ReplaceTrailingSpaceWithUnderscore()
        + Path.DirectorySeparatorChar + "compute_time.txt";
    }



    #endregion
    #region global enumerated types

    /// <summary>
    /// NUM_MATERIALS follows the real materials and equals their count, two; the data type helpers
    /// above give results only for SOLIDS.
    /// </summary>
    public enum Material
    {
      [DescriptionWithFileLabel("Solids", "Solids")]
      SOLIDS,
      [DescriptionWithFileLabel("Bolts", "Bolts")]
      BOLTS,
      NUM_MATERIALS,
    }

    public enum ContourMode
    {
      NO_CONTOURS,
      GLOBAL_MIN,
      ALL_MIN,
      CONTOUR_PLANE,
      BOLT_COLUMN_FORCE,
      GRID_SEARCH,
      ELEVATION_MAP,
      SAFETY_MAP,
      NUM_MODE_TYPES
    }

    /// <summary>
    /// NUM_TYPES equals four, the count of real methods, and ALL sits after it, so a loop from 0 up
    /// to NUM_TYPES visits each method and skips ALL.
    /// </summary>
    public enum AnalysisMethod
    {
      [DescriptionWithFileLabel("Bishop", "Bishop")]
      BISHOP,
      [DescriptionWithFileLabel("GLE", "GLE")]
      GLE,
      [DescriptionWithFileLabel("Janbu", "Janbu")]
      JANBU,
      [DescriptionWithFileLabel("Spencer", "Spencer")]
      SPENCER,
      NUM_TYPES,
      ALL
    }

    public enum VoxelDataType
    {
      FOS,
      PWP,
      NUM_VOXEL_TYPE
    }

    /// <summary>
    /// Members are numbered by position, and the helpers above take those numbers as ulong codes
    /// bounded by NUM_DATA_TYPE. Inserting a member therefore moves every later code and the bound.
    /// The Description text is what DataTypeToName shows.
    /// </summary>
    public enum AnalysisDataType
    {
      [Description("Base Normal Stress")]
      BASE_NORMAL_STRESS,
      [Description("Base Effective Normal Stress")]
      BASE_EFFECTIVE_NORMAL_STRESS,
      [Description("Pore Pressure")]
      PORE_PRESSURE,
      [Description("Excess Pore Pressure")]
      EXCESS_PORE_PRESSURE,
      [Description("Initial Pore Pressure")]
      INITIAL_PORE_PRESSURE,
      [Description("Shear Strength")]
      SHEAR_STRENGTH,
      [Description("Shear Stress")]
      SHEAR_STRESS,
      [Description("Base Shear Force")]
      BASE_SHEAR_FORCE,
      [Description("Base Normal Force")]
      BASE_NORMAL_FORCE,
      [Description("Base Cohesion")]
      BASE_COHESION,
      [Description("Base Friction Angle")]
      BASE_FRICTION_ANGLE,
      [Description("Column Weight")]
      COLUMN_WEIGHT,
      [Description("Column Volume")]
      COLUMN_VOLUME,
      [Description("Column Weight/Area")]
      COLUMN_WEIGHT_AREA,
      [Description("Dip of Column Base")]
      DIP_OF_COLUMN_BASE,
      [Description("Dip Direction of Column Base")]
      DIP_DIRECTION_OF_COLUMN_BASE,
      [Description("Matric Suction")]
      MATRIC_SUCTION,

      [Description("Intercol. Vertical Shear, Z, Left Face")]
      INTERCOL_VERTICAL_SHEAR_Z_LEFT,
      [Description("Intercol. Vertical Shear, Z, Right Face")]
      INTERCOL_VERTICAL_SHEAR_Z_RIGHT,
      [Description("Intercol. Vertical Shear, Z, Near Face")]
      INTERCOL_VERTICAL_SHEAR_Z_NEAR,
      [Description("Intercol. Vertical Shear, Z, Far Face")]
      INTERCOL_VERTICAL_SHEAR_Z_FAR,
      [Description("Intercol. Horizontal Shear, Y, Left Face")]
      INTERCOL_HORIZONTAL_SHEAR_Y_LEFT,
      [Description("Intercol. Horizontal Shear, Y, Right Face")]
      INTERCOL_HORIZONTAL_SHEAR_Y_RIGHT,
      [Description("Intercol. Horizontal Shear, X, Near Face")]
      INTERCOL_HORIZONTAL_SHEAR_X_NEAR,
      [Description("Intercol. Horizontal Shear, X, Far Face")]
      INTERCOL_HORIZONTAL_SHEAR_X_FAR,
      [Description("Intercol. Normal, X, Left Face")]
      INTERCOL_NORMAL_X_LEFT,
      [Description("Intercol. Normal, X, Right Face")]
      INTERCOL_NORMAL_X_RIGHT,
      [Description("Intercol. Normal, Y, Near Face")]
      INTERCOL_NORMAL_Y_NEAR,
      [Description("Intercol. Normal, Y, Far Face")]
      INTERCOL_NORMAL_Y_FAR
      ,[Description("Column Depth")]
      COLUMN_DEPTH,

      [Description("GHB-GSI")]
      COLUMN_GHB_GSI,
      [Description("GHB-mi")]
      COLUMN_GHB_MI,
      [Description("GHB-D")]
      COLUMN_GHB_D,
      [Description("GHB-UCS")]
      COLUMN_GHB_UCS,

      NUM_DATA_TYPE
    }

    public enum DataStageType
    {
      THIS,
      REF,
      DIFF
    }

    public enum RangeReadiness
    {
      NOT_APPLICABLE,
      NOT_YET_COMPUTED,
      RANGE_READY
    }
    #endregion
    #region global function

    /// <summary>
    /// Maps each type to the unit of its quantity. Stresses, pressures, cohesion and suction get
    /// the pressure unit, and base and intercolumn forces get the force unit. Angles get the fixed
    /// text "deg", which does not depend on the unit system. COLUMN_DEPTH, the GHB values and
    /// NUM_DATA_TYPE fall to the default and give "".
    /// </summary>
    public static string getAnalysisDataTypeUnits(AnalysisDataType type, Units unit)
    {
      switch (type)
      {
        case AnalysisDataType.BASE_NORMAL_STRESS:
        case AnalysisDataType.BASE_EFFECTIVE_NORMAL_STRESS:
        case AnalysisDataType.PORE_PRESSURE:
        case AnalysisDataType.EXCESS_PORE_PRESSURE:
        case AnalysisDataType.INITIAL_PORE_PRESSURE:
        case AnalysisDataType.SHEAR_STRENGTH:
        case AnalysisDataType.SHEAR_STRESS:
        case AnalysisDataType.BASE_COHESION:
        case AnalysisDataType.MATRIC_SUCTION:
          return unit.pressure();
        case AnalysisDataType.BASE_SHEAR_FORCE:
        case AnalysisDataType.BASE_NORMAL_FORCE:
          return unit.force();
        case AnalysisDataType.BASE_FRICTION_ANGLE:
        case AnalysisDataType.DIP_OF_COLUMN_BASE:
        case AnalysisDataType.DIP_DIRECTION_OF_COLUMN_BASE:
          return "deg";
        case AnalysisDataType.COLUMN_WEIGHT:
          return unit.weight();
        case AnalysisDataType.COLUMN_VOLUME:
          return unit.volume();
        case AnalysisDataType.COLUMN_WEIGHT_AREA:
          // Joins the weight and area labels with a slash, so a weight label W and an area label A
          // give "W/A".
          return unit.weight() + "/" + unit.area();

        case AnalysisDataType.INTERCOL_VERTICAL_SHEAR_Z_LEFT:
        case AnalysisDataType.INTERCOL_VERTICAL_SHEAR_Z_RIGHT:
        case AnalysisDataType.INTERCOL_VERTICAL_SHEAR_Z_NEAR:
        case AnalysisDataType.INTERCOL_VERTICAL_SHEAR_Z_FAR:
        case AnalysisDataType.INTERCOL_HORIZONTAL_SHEAR_Y_LEFT:
        case AnalysisDataType.INTERCOL_HORIZONTAL_SHEAR_Y_RIGHT:
        case AnalysisDataType.INTERCOL_HORIZONTAL_SHEAR_X_NEAR:
        case AnalysisDataType.INTERCOL_HORIZONTAL_SHEAR_X_FAR:
        case AnalysisDataType.INTERCOL_NORMAL_X_LEFT:
        case AnalysisDataType.INTERCOL_NORMAL_X_RIGHT:
        case AnalysisDataType.INTERCOL_NORMAL_Y_NEAR:
        case AnalysisDataType.INTERCOL_NORMAL_Y_FAR:
          return unit.force();
        default:
          return "";
      }
    }
    #endregion
  }
}
