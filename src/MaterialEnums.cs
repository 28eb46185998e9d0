/*
 * Enumerations and one interface for material, strength, function and anisotropy settings. Most
 * enum members carry DescriptionWithFileLabelAttribute, which pairs a readable description with a
 * space-free label; FunctionType uses only the standard Description attribute, and
 * DatumDependencyIndex has none. Several enums end in a count member that gives the number of real
 * members before it.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Slide3
{
    /// <summary>
    /// Two choices, each with a description and a label.
    /// </summary>
    public enum RSPileValuesLocation
    {
        [RFC.DescriptionWithFileLabelAttribute("Calculate from Slide3 model", "CalculateFromSlide3")]
        CALCULATE_SLIDE3,
        [RFC.DescriptionWithFileLabelAttribute("Use RSPile file values", "UseRSPile")]
        USE_RSPILE_VALUES,
    }

    /// <summary>
    /// Members have implicit values from 0 to 15, as the trailing comments show. Inserting a member
    /// in the middle shifts the number of every later member.
    /// </summary>
    public enum MaterialStrengthType
    {
        [RFC.DescriptionWithFileLabelAttribute("Mohr Coulomb", "MohrCoulomb")]
        MOHR_COULOMB, // 0 ->
        [RFC.DescriptionWithFileLabelAttribute("Undrained", "Undrained")]
        UNDRAINED, // 1 ->
        [RFC.DescriptionWithFileLabelAttribute("Infinite Strength", "InfiniteStrength")]
        INFINITE_STRENGTH, // 2 ->
        [RFC.DescriptionWithFileLabelAttribute("Anisotropic Strength", "AnisotropicStrength")]
        ANISOTROPIC_STRENGTH, // 3
        [RFC.DescriptionWithFileLabelAttribute("Shear/Normal Function", "ShearNormalFunction")]
        SHEAR_NORMAL_FUNCTION, // 4
        [RFC.DescriptionWithFileLabelAttribute("C/Phi Function", "CPhiFunction")]
        C_PHI_FUNCTION, // 5
        [RFC.DescriptionWithFileLabelAttribute("Generalized Hoek-Brown", "GeneralizedHoekBrown")]
        GENERALIZED_HOEK_BROWN, // 6
        [RFC.DescriptionWithFileLabelAttribute("Vertical Stress Ratio", "VerticalStressRatio")]
        VERTICAL_STRESS_RATIO, // 7 ->
        [RFC.DescriptionWithFileLabelAttribute("Barton-Bandis", "BartonBandis")]
        BARTON_BANDIS, // 8 ->
        [RFC.DescriptionWithFileLabelAttribute("Power Curve", "PowerCurve")]
        POWER_CURVE, // 9 ->
        [RFC.DescriptionWithFileLabelAttribute("Hyperbolic", "Hyperbolic")]
        HYPERBOLIC, // 10 ->
        /// <summary>
        /// The loader scans used materials for this type and casts their Strength to
        /// DiscreteFunctionStrength to find the selected function.
        /// </summary>
        [RFC.DescriptionWithFileLabelAttribute("Discrete Function", "DiscreteFunction")]
        DISCRETE_FUNCTION, //11 ->
        [RFC.DescriptionWithFileLabelAttribute("Drained-Undrained", "DrainedUndrained")]
        DRAINED_UNDRAINED, //12 -> 
        [RFC.DescriptionWithFileLabelAttribute("Generalized Anisotropic", "GeneralizedAnisotropic")]
        GENERALIZED_ANISOTROPIC, //13
        [RFC.DescriptionWithFileLabelAttribute("SHANSEP", "SHANSEP")]
        SHANSEP, //14
        [RFC.DescriptionWithFileLabelAttribute("Block Model", "BlockModel")]
        BLOCK_MODEL, //15

        /// <summary>
        /// Has no attribute and equals the number of strength types only while it stays last;
        /// adding a type before it raises it by one.
        /// </summary>
        NUM_STRENGTH_TYPES, // 16 for count
    }

    //Function Types to be applied in the MaterialData property of an element
    public enum FunctionType
    {
        /// <summary>
        /// Only display text is attached here, with no label.
        /// </summary>
        [Description("C/Phi Function")]
        C_PHI,
        [Description("Discrete Function")]
        DISCRETE,
        [Description("Shear/Normal Function")]
        SHEAR_NORMAL,
        [Description("Interslice Function")]
        INTERSLICE,
        [Description("Generalized Anisotropic Function")]
        GENERALIZED_ANISOTROPIC,
        [Description("User Defined Support Function")]
        USER_DEF_SUPPORT,
    }

    /// <summary>
    /// Exposes a read-only label, name and editability flag, plus four settable integer search
    /// settings.
    /// </summary>
    public interface ITaperDepthOfSearch
    {
        string FileLabel { get; }
        string Name { get; }
        bool IsEditable { get; }
        int NumDisplayedSurfaces { get; set; }
        int NumberOfInitialSurfaces { get; set; }
        int NumberOfSearchTeams { get; set; }
        int SurfaceAlteringIterations { get; set; }
    }

    public enum InitialElementLoading
    {
        /// <summary>
        /// Implicit values run 0 to 3, matching the trailing comments.
        /// </summary>
        [RFC.DescriptionWithFileLabelAttribute("Field Stress Only", "FieldStressOnly")]
        FIELD_STRESS_ONLY, //0 ->
        [RFC.DescriptionWithFileLabelAttribute("Field Stress & Body Force", "FieldStressBodyForce")]
        BOTH_FIELD_AND_BODY, //1 ->
        [RFC.DescriptionWithFileLabelAttribute("Body Force Only", "BodyForceOnly")]
        BODY_FORCE_ONLY, //2 ->
        [RFC.DescriptionWithFileLabelAttribute("None", "None")]
        NONE //3 ->
    };

    public enum DepthRadial
    {
        [RFC.DescriptionWithFileLabelAttribute("Depth", "Depth")]
        Depth,
        [RFC.DescriptionWithFileLabelAttribute("Radial", "Radial")]
        Radial
    }

    public enum DatumDependencyIndex
    {
        /// <summary>
        /// Plain indices with no attributes; NUM_DATA_DEPENDENCY is 3, the count of the members
        /// before it.
        /// </summary>
        YOUNGS_MODULUS,
        COHESION,
        FRICTION_ANGLE,
        NUM_DATA_DEPENDENCY
    }

    // Anisotropy Definition
    public enum AnisotropyDefinition  //a.k.a.Line of Weakness Definition
    {
        [RFC.DescriptionWithFileLabelAttribute("Dip/Dip Direction", "DipDipDirection")]
        DIP_DIPDIR = 0,
        [RFC.DescriptionWithFileLabelAttribute("Surface", "Surface")]
        SURFACE = 1	//only used with 3D... not required for 2D (does not need to exist, is not used)
    }

    public enum IntersliceFunctionNames
    {
        [RFC.DescriptionWithFileLabelAttribute("Constant", "Constant")]
        CONSTANT,
        [RFC.DescriptionWithFileLabelAttribute("Half Sine", "HalfSine")]
        HALF_SINE,
    };

    // Anisotropic Strength Definition
    public enum GeotextileAnistropicModel
    {
        [RFC.DescriptionWithFileLabelAttribute("Linear", "Linear")]
        LINEAR			    = 0, 
        [RFC.DescriptionWithFileLabelAttribute("Cosine-1", "Cosine1")]
        COSINE_1		    = 1, 
        [RFC.DescriptionWithFileLabelAttribute("Cosine-2", "Cosine2")]
        COSINE_2		    = 2, 
        [RFC.DescriptionWithFileLabelAttribute("Cosine and Sine", "CosineSine")]
        COSINE_SINE		    = 3, 
        [RFC.DescriptionWithFileLabelAttribute("Critical Angle", "CriticalAngle")]
        CRITICAL_ANGLE	    = 4, 
        [RFC.DescriptionWithFileLabelAttribute("Linear Critical Angle", "LinCriticalAngle")]
        LINEAR_CRITICAL_ANGLE = 5
    };
}
