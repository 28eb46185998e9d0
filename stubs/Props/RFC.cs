// Stand-in for the outside library namespace RFC: a plain replacement written from its callers in src/.

using System;

namespace RFC
{
    public abstract partial class PropertyData : PropertyChangedRaiser
    {
    }

    public partial class PropertyList
    {
    }

    public partial class MaterialProperty : PropertyData
    {
    }

    public partial interface IRFCProperty
    {
    }

    public partial interface IRFCStatsProperty
    {
    }

    public partial interface IGroupableProperty
    {
    }

    public partial interface IImportableProperty
    {
    }

    public abstract partial class StageableValues
    {
    }

    public abstract partial class FunctionData : PropertyChangedRaiser
    {
    }

    public partial class FunctionLibrary : PropertyChangedRaiser
    {
    }

    public partial class DiscreteFunctionStrengthFunction : FunctionData
    {
    }

    public partial class DiscreteFunctionPoints
    {
    }

    public partial class GeneralizedAnisotropicPoint : PropertyChangedRaiser
    {
    }

    public partial class UserDefinedSupport : FunctionData
    {
    }

    public abstract partial class Bolt : PropertyChangedRaiser
    {
    }

    public enum BoltType
    {
    }

    public enum BoltForceOrientation
    {
    }

    public enum BoltShearStrengthModel
    {
    }

    public enum GeosyntheticShearStrengthInputType
    {
    }

    public enum GeosyntheticConnectionStrengthInput
    {
    }

    public enum eActiveApplicationType
    {
    }

    public partial class DepthDependentPoint
    {
    }

    public partial interface IMaterialDependent
    {
    }

    public partial interface IAdhesion
    {
    }

    public partial interface IFrictionAngle
    {
    }

    public partial interface IPulloutStripping
    {
    }

    public partial interface IDesignFactors
    {
    }

    public partial class BoltDataLE : PropertyData
    {
    }

    public partial class LoadConditions : PropertyData
    {
    }

    public partial class LoadPoint
    {
    }

    public partial class WaterSurfaceData : PropertyData
    {
    }

    public partial class PWPPointSetData : PropertyData
    {
    }

    public partial interface IGravityDirection
    {
    }

    public partial interface IExcessPorePressure
    {
    }

    public partial interface ISymmetrySettings
    {
    }

    public enum SurfaceInterpolationMethod
    {
    }

    public enum SurfaceResolutionType
    {
    }

    public partial class SeismicLoading : PropertyChangedRaiser
    {
    }

    public partial class BoltApplicationProperties : PropertyChangedRaiser
    {
    }

    public partial class LineElementProperty : PropertyData
    {
    }

}
