/*
 * Declares the enumerations Slide3 code uses for analysis methods, anisotropy mapping, RSPile
 * modes, surface metrics, user-defined ellipsoid and sphere input, and error codes. Most members
 * carry a DescriptionWithFileLabel attribute with two strings: a readable caption and a compact
 * token that usually drops spaces and punctuation. The error enumeration instead uses the standard
 * DescriptionAttribute from System.ComponentModel, so each code carries one user-facing message.
 * The types share no state and call nothing; their numeric values and attribute strings are what
 * other code sees.
 */
using System;
using System.ComponentModel;
using RFC;

namespace Slide3
{
    /* ---------------------------------------------------------------
     *  Enumerations
     * ---------------------------------------------------------------*/
    public enum SlideAnalysisTypes
    {
        /// <summary>
        /// None is 0, so default(SlideAnalysisTypes) and an uninitialised field of this type both
        /// read as None rather than as a real method.
        /// </summary>
        [DescriptionWithFileLabel("None", "None")]
        None = 0,
        [DescriptionWithFileLabel("Ordinary / Fellenius", "Ordinary_Fellenius")]
        Ordinary_Fellenius = 1,
        [DescriptionWithFileLabel("Bishop Simplified", "Bishop_Simplified")]
        Bishop_Simplified = 2,
        [DescriptionWithFileLabel("Janbu Simplified", "Janbu_Simplified")]
        Janbu_Simplified = 3,
        [DescriptionWithFileLabel("Janbu Corrected", "Janbu_Corrected")]
        Janbu_Corrected = 4,
        [DescriptionWithFileLabel("Spencer", "Spencer")]
        Spencer = 5,
        /// <summary>
        /// The caption keeps the "#" while the token drops it and joins with underscores, giving
        /// "Corp_of_Eng1"; the next member follows the same pattern with 2.
        /// </summary>
        [DescriptionWithFileLabel("Corp of Eng#1", "Corp_of_Eng1")]
        Corp_of_Eng1 = 6,
        [DescriptionWithFileLabel("Corp of Eng#2", "Corp_of_Eng2")]
        Corp_of_Eng2 = 7,
        [DescriptionWithFileLabel("Lowe-Karafiath", "Lowe_Karafiath")]
        Lowe_Karafiath = 8,
        /// <summary>
        /// The caption uses a slash between the two method names, but the token replaces it with an
        /// underscore, matching the member name exactly.
        /// </summary>
        [DescriptionWithFileLabel("Gle/Morgenstern-Price", "Gle_Morgenstern_Price")]
        Gle_Morgenstern_Price = 9,
        [DescriptionWithFileLabel("Sarma", "Sarma")]
        Sarma = 10
    }

    /// <summary>
    /// No values are written, so the compiler numbers these 0, 1 and 2 in declaration order;
    /// reordering the members changes their numbers.
    /// </summary>
    public enum eAnisotropyMappingFunction
    {
        [DescriptionWithFileLabel("A and B", "AB")]
        MAPPING_A_B,
        [DescriptionWithFileLabel("Linear", "Linear")]
        MAPPING_LINEAR,
        [DescriptionWithFileLabel("Cosine", "Cosine")]
        MAPPING_COSINE
    }

    public enum eRSPileAnalysisMode
    {
        /// <summary>
        /// Caption and token are identical for each mode here, and the token of the combined mode
        /// keeps its slash ("axial/lateral"), unlike the underscore tokens used elsewhere in this
        /// file.
        /// </summary>
        [DescriptionWithFileLabel("axial", "axial")]
        RSPILE_ANALYSIS_AXIAL,
        [DescriptionWithFileLabel("lateral", "lateral")]
        RSPILE_ANALYSIS_LATERAL,
        [DescriptionWithFileLabel("axial/lateral", "axial/lateral")]
        RSPILE_ANALYSIS_AXIAL_LATERAL
    }

    /// <summary>
    /// Values run 0 to 12 without gaps and follow declaration order, so the numbers can serve as
    /// positions in the metric list.
    /// </summary>
    public enum eSurfaceMetricType
    {
        [DescriptionWithFileLabel("FOS", "fos")]
        SMF_FOS = 0,
        [DescriptionWithFileLabel("Slip Direction", "SlipDirection")]
        SMF_DIRECTION_DEG = 1,
        /// <summary>
        /// The caption says "Slip Volume" while the token is "TotalVolume"; the token does not
        /// simply repeat the caption, and the same holds for Slip Weight and TotalWeight.
        /// </summary>
        [DescriptionWithFileLabel("Slip Volume", "TotalVolume")]
        SMF_TOTAL_VOLUME = 2,
        [DescriptionWithFileLabel("Slip Weight", "TotalWeight")]
        SMF_TOTAL_WEIGHT = 3,
        [DescriptionWithFileLabel("Max. Elevation", "MaxElevation")]
        SMF_MAX_ELEV = 4,
        [DescriptionWithFileLabel("Min. Elevation", "MinElevation")]
        SMF_MIN_ELEV = 5,
        [DescriptionWithFileLabel("Slip Area", "SlipArea")]
        SMF_AREA = 6,
        [DescriptionWithFileLabel("Iteration #", "IterationNum")]
        SMF_ITERATION = 7,
        [DescriptionWithFileLabel("Centroid X", "CentroidX")]
        SMF_CENTROID_X = 8,
        [DescriptionWithFileLabel("Centroid Y", "CentroidY")]
        SMF_CENTROID_Y = 9,
        [DescriptionWithFileLabel("Centroid Z", "CentroidZ")]
        SMF_CENTROID_Z = 10,
        [DescriptionWithFileLabel("Max. Depth", "MaxDepth")]
        SMF_MAX_DEPTH = 11,
        /// <summary>
        /// The token is abbreviated to "SrchRegion" while the caption spells out "Search Region".
        /// </summary>
        [DescriptionWithFileLabel("Search Region", "SrchRegion")]
        SMF_SRCH_REGION = 12,
        /// <summary>
        /// Has no caption or token; its value 13 equals the number of metrics declared above it (0
        /// through 12).
        /// </summary>
        SMF_NUM_FILTERS = 13,
    }

    /// <summary>
    /// FOUR_POINTS gets the implicit value 1, one past CENTER_AXIS_LENGTHS = 0.
    /// </summary>
    public enum eUserDefinedEllipsoidType
    {
        [DescriptionWithFileLabel("Center & Axis Lengths", "CenterAxisLengths")]
        CENTER_AXIS_LENGTHS = 0,
        [DescriptionWithFileLabel("Four Points", "FourPoints")]
        FOUR_POINTS
    };

    /// <summary>
    /// Reuses the "FourPoints" token from the ellipsoid enumeration; the two attributes sit on
    /// different enum types, so one caption or token string appears under both.
    /// </summary>
    public enum eUserDefinedSphereType
    {
        [DescriptionWithFileLabel("Center & Radius", "CenterRadius")]
        CENTER_RADIUS = 0,
        [DescriptionWithFileLabel("Four Points", "FourPoints")]
        FOUR_POINTS
    };

    /// <summary>
    /// Error codes are negative, 0 is UNKNOWN and USER_ABORT is positive. The values are sparse, so
    /// casting an arbitrary int can yield a value with no named member and no Description. The
    /// negative codes fall into rough bands: about -97 to -154 for surfaces, filters and search
    /// limits, -160s for block models, -200 and -400s for factor of safety computation, and -900
    /// and below for setup, file and geometry errors.
    /// </summary>
    public enum SL3_ERR
    {
        /// <summary>
        /// The first named codes are -97, -99 and -111, so codes in between, such as -98, map to no
        /// member.
        /// </summary>
        [Description("Factor of safety is out of valid range set by user.")]
        FS_OUT_OF_RANGE = -97,
        [Description("Slip surface intersects through an infinite strength material.")]
        SS_THRU_INFINITE = -99,
        [Description("Safety factor equation did not converge.")]
        FS_EQN_NOCONVERGE = -111,
        [Description("Surface with reverse curvature.")]
        SS_REVERSE_CURVATURE = -114,
        [Description ("Surface depth is not within the user-defined min/max values.")]
        FILTER_DEPTH = -115,
        [Description("Concave failure surface. Only convex slip surfaces are allowed.")]
        SS_CONCAVITY = -121,
        [Description("Weight of slipping mass is not within the user-defined min/max values.")]
        FILTER_WEGHT = -127,
        [Description("Volume of slipping mass is not within the user-defined min/max values.")]
        FILTER_VOLUME = -128,
        [Description("Columns fall outside of the search limits.")]
        LIMITS_COLS = -129,
        /// <summary>
        /// The message itself tells the user that the individual failure codes are listed under
        /// Interpret&gt;Show Error Codes.
        /// </summary>
        [Description("Too many failed attempts to create a valid surface. To see most common error types check Interpret>Show Error Codes.")]
        SRCH_GAVE_UP = -130,
        [Description("One or more columns had base points that were not within the soil model.")]
        SS_OUTSIDE_MODEL = -131,
        /// <summary>
        /// Raised when discretization produced zero active columns; SS_FEW_COLS (-134) covers the
        /// case where there are some, but too few.
        /// </summary>
        [Description("Error in discretization - No active columns.")]
        SS_NO_GRIDPTS = -132,
        [Description("Too many columns were found to have holes in the soil layers during sampling of soil weight. Perhaps there are holes in the geometry of the model or improperly constructed geometry.")]
        SS_HOLE_SOILLAYERS = -133,
        [Description("Error in discretization - Too few active columns.")]
        SS_FEW_COLS = -134,
        [Description("Error interpolating discrete strength function.")]
        FN_DISCRETE_INTERPOL = -135,
        [Description("Surface elevation violates the user-define cutoff(s).")]
        FILTER_ELEV = -136,
        [Description("Symmetric Model is turned on, but the axis of symmetry is not passing through the search limit(s).")]
        SS_NOT_ON_SYMLINE = -137,
        [Description("Error in column geometry during discretization.")]
        SS_GENERAL_DISCRETIZE = -138,
        [Description("Non-spherical Auto-Refine Search not supported. Change the Surface Type to Spheres in the Slip Surface Options.")]
        NONSPHERICAL_AR = -139,
        [Description("None of the grid points in Auto Refine Search produced a valid slip surface. To see a list of error codes check Interpret>Show Error Codes.")]
        SRCH_AR_ALL_FAIL = -140,
        [Description("Surface elevation below external geometry. You may try external geometry composite surface option.")]
        SS_BELOW_EXTERNAL = -141,
        [Description("Wedge persistence exceeding the user-defined limit.")]
        FILTER_WEDGE_PERSIST = -142,
        [Description("Failed to form a valid wedge slip surface.")]
        SS_WEDGE_INVALID = -143,
        [Description("No search planes defined for multi-planar search.")]
        SRCH_MP_NOT_DEFINED = -144,
        [Description("Failure mass has invalid boundary columns.")]
        SS_HANGING_COLS = -145,
        [Description("Error calculating applied force polygons.")]
        SS_FORCE_POLYGONS = -146,
        [Description("Failure mass contains internal regions without columns.")]
        SS_INTERNAL_ISLANDS = -147,
        [Description("Internal intersection of slip surface with ground surface detected.")]
        SS_GROUND_FOUND_INSIDE = -148,
        /// <summary>
        /// The two string literals are joined with + at compile time, which attribute arguments
        /// allow because the result is still a constant.
        /// </summary>
        [Description("Slip surface was clipped vertically by a weak layer in a region of compression. " +
            "Such a surface cannot be evaluated using Limit Equilibrium. For more information, see Help Documentation on weak layers.")]
        SS_NONTENSION_VERTCLIP = -149,
        [Description("Surface intersects outside search limits (gridpoint discretization).")]
        LIMITS_DISCR_OUTSIDE = -150,
        [Description("Surface does not intersect specified Intersects slope limit.")]
        LIMITS_INTERSECTS = -151,
        [Description("Surface intersects outside search limits (edge of slip surface).")]
        LIMITS_EDGE_OUTSIDE = -152,
        [Description("Surface touches edge of model limits.")]
        LIMITS_NEAR_EXTERNAL = -153,
        [Description("Surface violates surface-defined slope limits.")]
        LIMITS_SURFACE = -154,
        /// <summary>
        /// Block model codes run from -160 to -166; -165 has no member.
        /// </summary>
        [Description ("General block model error.")]
        BLOCKMODEL_GENERAL = -160,
        [Description("Slip surface touches an undefined region within a block model.")]
        BLOCKMODEL_UNDEFINED = -161,
        /// <summary>
        /// The limit of 10 weak layers appears only in this message text; nothing in this
        /// enumeration enforces it.
        /// </summary>
        [Description("Too many weak layers (>10) touching this slip surface. " +
            "Consider suppressing or combining some weak layers, or using Surface Options > Always snap to highest.")]
        TOO_MANY_WKLYR_INTERS = -162,
        [Description("Error verifying the block material at a given location.")]
        BLOCKMODEL_VALIDATE = -163,
        [Description("The block model version saved to file does not support per-block anisotropy or rock mass parameters. Please recreate the block model.")]
        BLOCKMODEL_ASSIGNMENT = -164,
        [Description("Per-block information was specified at a given block, but does not exist in the block model.")]
        BLOCKMODEL_PER_MISSING = -166,
        /// <summary>
        /// -200 stands alone between the surface and block model bands and the -400 factor of
        /// safety band.
        /// </summary>
        [Description("Factor of Safety < min iteration value. Could mean 0 Normal/Shear resistance along part of the slip surface.")]
        FS_BELOW_MIN_ITERVAL = -200,
        /// <summary>
        /// Codes -402 through -415 are contiguous and mostly concern iterating the factor of
        /// safety, lambda, failure direction and Ky; the last three concern column base angle,
        /// column weight and RSPile convergence.
        /// </summary>
        [Description("Unable to compute factor of safety due to symmetric forces/moments canceling out each other along X/Y axes.")]
        FS_SYMMETRIC = -402,
        [Description("Could not compute initial failure direction")]
        FS_DIR_INITIAL = -403,
        [Description("Computed lambda values outside specified range in the advanced project settings.")]
        FS_LAMBDA_OUTOFRANGE = -404,
        [Description("Nonlinear equation solver failed to find a solution.")]
        FS_NONCONVERGE = -405,
        [Description("Failed to compute factor of safety.")]
        FS_GENERAL = -406,
        [Description("Iteration of the intercolumn lambda value failed to find a solution.")]
        FS_LAMBDA_NONCONVERGE = -407,
        [Description("Iteration of the failure direction failed to find a solution.")]
        FS_DIR_NONCONVERGE = -408,
        [Description("Failed to compute a shear force given a normal force.")]
        FS_SHEAR_NORMAL = -409,
        [Description("Computing a negative factor of safety.")]
        FS_NEGATIVE = -410,
        [Description("Too much tension")]
        FS_TENSION_TOO_HIGH = -411,
        [Description("Iteration of Ky did not converge.")]
        FS_KY_NONCONVERGE = -412,
        [Description("A column base angle exceeds the limit in the advanced project settings.")]
        SS_BASEANGLE_TOO_HIGH = -413,
        [Description("Error computing the weight of a column.")]
        SS_COL_WEIGHT = -414,
        /// <summary>
        /// Another constant concatenation of two literals; the message advises reducing the soil
        /// displacement.
        /// </summary>
        [Description("RSPile analysis of reaction force did not converge for this slip surface with the given soil displacement. " +
            "Consider reducing the displacement to improve convergence.")]
        SS_RSPILE_NC = -415,
        /// <summary>
        /// Optimisation (-700) and memory (-800) failures each have their own code, apart from the
        /// other bands.
        /// </summary>
        [Description("Surface Altering Optimization failed to converge.")]
        SAO_NONCONVERGE = -700,
        [Description("Not enough memory available to perform the computation.")]
        OUT_OF_MEMORY = -800,
        /// <summary>
        /// Codes -900 to -914 cover geometry extraction, design factors, RSPile files and axes,
        /// pore water files and setup checks; -903 and -911 have no member.
        /// </summary>
        [Description("Failed to successfully extract external boundary polyline. This indicates likelihood of invalid computation.")]
        GEOM_EXTR_POLYLINE = -900,
        [Description("3D geology structure with zero volume detected.")]
        GEOM_ZERO_VOLUME = -901,
        [Description("Non-manifold 3D geology structure (open polyhedron) detected.")]
        GEOM_OPEN_POLYHEDRON = -902,
        [Description("PSO with Multiple Minimums cannot be performed with more than one Completely Within slope limit present.")]
        NO_MMO_MULT_COMBINED = -904,
        [Description("Error applying design standards factors: cannot divide a strength or resistance by zero.")]
        INVALID_DESIGN_FACTOR = -905,
        /// <summary>
        /// The minimum RSPile version is stated only in this message text; no code in this
        /// enumeration checks it.
        /// </summary>
        [Description("Error reading RSPile file. Slide3 only supports RSPile version 3.008 or later.")]
        OUTDATED_RSPILE_FILE = -906,
        [Description("Error computing RSPile axis directions.")]
        INVALID_RSPILE_AXES = -907,
        [Description("Error reading precompuated porewater interpolation files.")]
        FAIL_READING_PWP_FILE = -908,
        [Description("Spline search is only available for the improved spline surfaces formulation. Please change the setting in Project Settings > Advanced and try again.")]
        OUTDATED_SPLINE_SRCH = -909,
        [Description("Invalid slip surface type specified for the search.")]
        INVALID_SS_TYPE = -910,
        [Description("Could not resolve a reference to a material strength function. Please ensure all the material properties are properly defined.")]
        INVALID_MATL_FN_REF = -912,
        [Description("Block model dependent material properties are not supported during multi-stage seismic, rapid drawdown, statistical or sensitivity analyses.")]
        NO_MULTISTAGE_BLOCKMODEL = -913,
        [Description("General error associated with heuristic weak layer handling.")]
        WKLAYERS_HEURISTIC_ERR = -914,

        /// <summary>
        /// The -1000 band is for run-level failures where no surface could be evaluated, as opposed
        /// to one rejected surface.
        /// </summary>
        [Description("No valid slip surfaces generated to compute factor of safety. Check Interpret>Show Error Codes dialog for further details.")]
        NO_VALID_SS_GENERAL = -1000,
        [Description("User-Defined Surfaces was selected in Slip Surface Options, but no user-defined surfaces are present in the model.")]
        NO_UDSS_DEFINED = -1001,

        // non-error codes
        [Description("Unknown error.")]
        UNKNOWN = 0,

        /// <summary>
        /// USER_ABORT is the only positive value, which separates a cancelled run from the negative
        /// error codes by sign alone.
        /// </summary>
        [Description("User aborted computation.")]
        USER_ABORT = 1000,

    };
}
