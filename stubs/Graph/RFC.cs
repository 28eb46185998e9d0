// Stand-in for the outside library namespace RFC: a plain replacement written from its callers in src/.

using System;

namespace RFC
{
    public abstract partial class CAD3DNode : PropertyChangedRaiser
    {
    }

    public partial class GeometryNode : CAD3DNode
    {
    }

    public partial class OperationNode : CAD3DNode
    {
    }

    public partial class PrimitiveGeomNode : GeometryNode
    {
    }

    public partial class DerivedGeometryNode : GeometryNode
    {
    }

    public partial interface ISpecialPrimitiveGeomNode
    {
    }

    public partial interface ITaggable
    {
    }

    public partial interface IValidChildNodeOfModelLeaf
    {
    }

    public partial class CAD3DGraph : PropertyChangedRaiser
    {
    }

    public partial class Project : PropertyChangedRaiser
    {
    }

    public partial class CAD3DProject : Project
    {
    }

    public partial interface ICAD3DProject
    {
    }

    public partial interface IStagedProject
    {
    }

    public partial interface IPropertyProject
    {
    }

    public partial interface IProjectDependency
    {
    }

    public partial interface IExternalValidatedProject
    {
    }

    public partial interface IPropertyWithoutStage
    {
    }

    public partial class Stage : PropertyChangedRaiser
    {
    }

    public partial class LabelModel
    {
    }

    public partial class EntityPiece
    {
    }

    public partial class SubEntityList
    {
    }

    public enum EntityLevel
    {
    }

    public partial class GeometrySettings
    {
    }

    public partial class BoreholeContainer
    {
    }

    public partial class BCApplicationWizardParameters
    {
    }

    public partial class BoundaryApplicationDuration
    {
    }

    public partial class GuidePlane
    {
    }

    public partial class SectionData : PropertyData
    {
    }

    public partial class SingleSectionData : SectionData
    {
    }

    public partial class MultiSectionData : SectionData
    {
    }

    public partial class SectionPlaneNodeData : PropertyData
    {
    }

    public partial class SectionNode : GeometryNode
    {
    }

    public partial class SectionPlaneNode : GeometryNode
    {
    }

    public partial class SectionCutNode : GeometryNode
    {
    }

    public partial class MultiSectionOperationNode : OperationNode
    {
    }

    public partial class PlanarSectionExporter
    {
    }

    public partial class DeleteNodeAction : UndoableAction
    {
    }

    public partial class UpdateSectionDataAndNodesAction : UndoableAction
    {
    }

    public partial class AddLoadToSelectedModel : UndoableAction
    {
    }

    public partial class WaterSurfaceGeometryNode : GeometryNode
    {
    }

    public partial class WaterSurfaceOperationNode : OperationNode
    {
    }

    public partial class WaterSurfaceByLocationNode : GeometryNode
    {
    }

    public partial class WP_LoadNode : GeometryNode
    {
    }

    public partial class WP_LoadOperationNode : OperationNode
    {
    }

    public partial class VisualizationNode : CAD3DNode
    {
    }

    public partial class SlopeLimitGeometryNode : DerivedGeometryNode
    {
    }

    public partial class SlopeLimitOperationNode : OperationNode
    {
    }

    public partial class PWPPointSetNode : GeometryNode
    {
    }

    public partial class PredividedExternalPieceNode : GeometryNode
    {
    }

    public partial class ElevationMapNode : GeometryNode
    {
    }

    public partial class BoltOperationNode : OperationNode
    {
    }

    public partial class BoundaryApplicationGeometryNode : GeometryNode
    {
    }

    public partial class AnisotropicSurfaceGeometryNode : DerivedGeometryNode
    {
    }

    public partial class AnisotropicSurfaceOperationNode : OperationNode
    {
    }

    public partial class AnisotropicSurfaceByLocationNode : GeometryNode
    {
    }

    public partial class LoadGeometryNode : GeometryNode
    {
    }

    public partial class SlopeWizardModel
    {
    }

    public partial class SlopeLimitData
    {
    }

    public partial class PropertyApplicatorNode : OperationNode
    {
    }

    public partial class DeleteMultipleNodesAction : UndoableAction
    {
    }

    public partial class BoltForceDiagramGeometryNode : GeometryNode
    {
    }

}
