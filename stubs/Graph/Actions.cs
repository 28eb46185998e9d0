// Stand-in for the outside library namespace RFC (undoable actions on the model graph): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RFC
{
    /// <summary>Deletes a node and everything derived from it; undo puts them back.</summary>
    public partial class DeleteNodeAction : UndoableAction
    {
        protected CAD3DGraph _graph;
        protected CAD3DNode _node;

        /// <summary>The roles of the deleted node and its descendants.</summary>
        public List<string> _roles;

        public DeleteNodeAction(CAD3DGraph graph, CAD3DNode node)
            : base("Delete " + node?.Name)
        {
            _graph = graph;
            _node = node;
            IList<CAD3DNode> subtree;
            CAD3DGraph.topoSort(new[] { node }, true, true, out subtree);
            _roles = subtree.Select(n => n.Role).Where(r => r != null).Distinct().ToList();
            _graph?.SetAffectsFlagsForCommonActions(this);
        }

        public CAD3DNode NodeToDelete
        {
            get { return _node; }
        }

        public override bool Do()
        {
            Log = "";
            bool ok = _graph.removeSubTreeFromGraph(_node);
            if (!ok)
            {
                Log = "Failed to remove " + _node.Name;
            }
            return ok;
        }

        public override bool Undo()
        {
            Log = "";
            bool ok = _graph.addExistingNode(_node);
            if (!ok)
            {
                Log = "Failed to add " + _node.Name;
            }
            return ok;
        }
    }

    /// <summary>
    /// Deletes several nodes as one step: one sub-action per node not already covered by the
    /// subtree of an earlier one.
    /// </summary>
    public partial class DeleteMultipleNodesAction : UndoableAction
    {
        protected readonly IReadOnlyList<CAD3DNode> _nodes;
        protected readonly CAD3DGraph _graph;
        protected readonly List<UndoableAction> _deleteSubActions = new List<UndoableAction>();

        public DeleteMultipleNodesAction(IReadOnlyList<CAD3DNode> nodes, CAD3DGraph graph)
            : base("Delete")
        {
            _nodes = nodes ?? new List<CAD3DNode>();
            _graph = graph;
        }

        /// <summary>False when the delete was refused; ErrorMsg tells why.</summary>
        public bool IsOK { get; set; }

        public string ErrorMsg { get; set; } = "";

        /// <summary>Runs SetupAction and records the outcome (for callers that use the base action).</summary>
        public bool Setup()
        {
            string error;
            IsOK = SetupAction(out error);
            ErrorMsg = error;
            return IsOK;
        }

        /// <summary>Builds the sub-actions, parents before children.</summary>
        protected virtual bool SetupAction(out string error_str)
        {
            error_str = "";
            _deleteSubActions.Clear();
            IList<CAD3DNode> sorted;
            CAD3DGraph.topoSort(_nodes, false, true, out sorted);
            HashSet<CAD3DNode> unique = new HashSet<CAD3DNode>();
            AddSubActions(sorted, unique);
            return true;
        }

        protected virtual void AddSubActions(IList<CAD3DNode> sortedNodes, HashSet<CAD3DNode> uniqueNodesToDelete)
        {
            foreach (CAD3DNode n in sortedNodes)
            {
                if (n != null)
                {
                    AddSubAction(n, uniqueNodesToDelete);
                }
            }
        }

        /// <summary>Adds a delete of n unless n is already deleted with an earlier subtree.</summary>
        protected void AddSubAction(CAD3DNode n, HashSet<CAD3DNode> uniqueNodesToDelete)
        {
            if (uniqueNodesToDelete.Contains(n))
            {
                return;
            }
            IList<CAD3DNode> subtree;
            CAD3DGraph.topoSort(new[] { n }, true, true, out subtree);
            foreach (CAD3DNode s in subtree)
            {
                uniqueNodesToDelete.Add(s);
            }
            _deleteSubActions.Add(new DeleteNodeAction(_graph, n));
        }

        /// <summary>True when any sub-action affects the given key.</summary>
        protected bool getAnySubActionsAffectKey(string key)
        {
            return _deleteSubActions.Any(a => a.Affects.ContainsKey(key) && a.Affects[key]);
        }

        public override bool Do()
        {
            bool ok = true;
            foreach (UndoableAction a in _deleteSubActions)
            {
                ok &= a.Do();
            }
            Log = string.Join("\n", _deleteSubActions.Select(a => a.Log).Where(l => !string.IsNullOrEmpty(l)));
            return ok;
        }

        public override bool Undo()
        {
            bool ok = true;
            for (int i = _deleteSubActions.Count - 1; i >= 0; i--)
            {
                ok &= _deleteSubActions[i].Undo();
            }
            Log = string.Join("\n", _deleteSubActions.Select(a => a.Log).Where(l => !string.IsNullOrEmpty(l)));
            return ok;
        }
    }

    /// <summary>Deletes a borehole; the boreholes are applied again to the bounding volume.</summary>
    public partial class DeleteBoreholeAction : UndoableAction
    {
        private readonly CAD3DProject _project;
        private readonly BoreholeNode _node;
        private readonly BoreholeContainer _container;
        private readonly Stage _stage;

        public DeleteBoreholeAction(CAD3DProject project, BoreholeNode node, BoreholeContainer container, Stage stage)
            : base("Delete Borehole " + node?.Name)
        {
            _project = project;
            _node = node;
            _container = container;
            _stage = stage;
            Affects.Add("Mesh", true);
            Affects.Add("Results", true);
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        public override bool Do()
        {
            _container.removeBorehole(_node);
            bool ok = _project.GeomGraph.removeSubTreeFromGraph(_node);
            _container.setBoundingVolume(_container.BoundingVolume);
            Log = ok ? "" : "Failed to remove " + _node.Name;
            return ok;
        }

        public override bool Undo()
        {
            _container.addBorehole(_node);
            bool ok = _project.GeomGraph.addExistingNode(_node);
            _container.setBoundingVolume(_container.BoundingVolume);
            Log = ok ? "" : "Failed to add " + _node.Name;
            return ok;
        }
    }

    /// <summary>
    /// Replaces the section data of a project and rebuilds the section nodes from it: one section
    /// node per single section, one multi-section operation per multi-section.
    /// </summary>
    public partial class UpdateSectionDataAndNodesAction : UndoableAction
    {
        protected readonly ICAD3DProject _project;
        private readonly ICollectionView _sectionDataLibrary;
        private readonly List<SectionData> _newSectionData;
        private List<SectionData> _oldSectionData;
        private readonly List<CAD3DNode> _oldNodes = new List<CAD3DNode>();
        private readonly List<CAD3DNode> _newNodes = new List<CAD3DNode>();

        public UpdateSectionDataAndNodesAction(ICAD3DProject project, ICollectionView sectionDataLibrary, IList<SectionData> newSectionData)
            : base("Update Sections")
        {
            _project = project;
            _sectionDataLibrary = sectionDataLibrary;
            _newSectionData = newSectionData != null ? new List<SectionData>(newSectionData) : new List<SectionData>();
            Affects.Add("Mesh", false);
            Affects.Add("Results", false);
        }

        public override bool Do()
        {
            CAD3DProject proj = _project as CAD3DProject;
            CAD3DGraph graph = _project.GeomGraph;
            _oldSectionData = _project.PropertyLibrary.OfType<SectionData>().ToList();
            _oldNodes.Clear();
            _oldNodes.AddRange(graph.Nodes.Where(n => n is SectionNode || n is MultiSectionOperationNode));
            foreach (CAD3DNode n in _oldNodes)
            {
                graph.removeSubTreeFromGraph(n);
            }
            if (proj != null)
            {
                foreach (SectionData d in _oldSectionData)
                {
                    proj.RemovePropertyData(d);
                }
                foreach (SectionData d in _newSectionData)
                {
                    proj.AddPropertyData(d);
                }
            }
            _newNodes.Clear();
            foreach (SectionData d in _newSectionData)
            {
                if (d is SingleSectionData single && string.IsNullOrEmpty(single.ParentID))
                {
                    SectionNode n = InstantiateSectionNode(single);
                    if (n != null)
                    {
                        _newNodes.Add(n);
                    }
                }
                else if (d is MultiSectionData multi)
                {
                    // No parent, as the reader makes it, so no volume stops being a leaf.
                    MultiSectionOperationNode op = InstantiateOperationNode(null, multi.Sections);
                    if (op != null && op.perform())
                    {
                        _newNodes.Add(op);
                    }
                }
            }
            foreach (CAD3DNode n in _newNodes)
            {
                graph.addExistingNode(n);
            }
            _sectionDataLibrary?.Refresh();
            return true;
        }

        public override bool Undo()
        {
            CAD3DProject proj = _project as CAD3DProject;
            CAD3DGraph graph = _project.GeomGraph;
            foreach (CAD3DNode n in _newNodes)
            {
                graph.removeSubTreeFromGraph(n);
            }
            if (proj != null)
            {
                foreach (SectionData d in _newSectionData)
                {
                    proj.RemovePropertyData(d);
                }
                foreach (SectionData d in _oldSectionData ?? new List<SectionData>())
                {
                    proj.AddPropertyData(d);
                }
            }
            foreach (CAD3DNode n in _oldNodes)
            {
                graph.addExistingNode(n);
            }
            _sectionDataLibrary?.Refresh();
            return true;
        }

        protected virtual SectionNode InstantiateSectionNode(SingleSectionData singleSection)
        {
            return new SectionNode(Guid.NewGuid().ToString(), singleSection.Name, singleSection, _project.GeomGraph) { Role = CAD3DGraph.SECTION_ROLE };
        }

        protected virtual MultiSectionOperationNode InstantiateOperationNode(GeometryNode parent, IList<SingleSectionData> children)
        {
            return new MultiSectionOperationNode(Guid.NewGuid().ToString(), "<multi-section>", parent, children, _project.GeomGraph);
        }
    }

    /// <summary>
    /// Applies a load to the selected pieces of the model: one load operation over the pieces'
    /// nodes. Undo removes it. Raises property changes for its settings.
    /// </summary>
    public partial class AddLoadToSelectedModel : UndoableAction, INotifyPropertyChanged
    {
        protected readonly CAD3DProject _project;
        protected readonly LoadConditions _conditions;
        private readonly List<EntityPiece> _pieces;
        private LoadOperationNode _operation;
        private List<LoadConditions.LoadType> _loadTypes = new List<LoadConditions.LoadType>();

        public AddLoadToSelectedModel(CAD3DProject project, LoadConditions conditions, IGravityDirection gravityDirection, IExcessPorePressure excessPorePressure, List<EntityPiece> edited_subents = null)
            : base("Add Load")
        {
            _project = project;
            _conditions = conditions;
            GravityDirection = gravityDirection;
            ExcessPorePressure = excessPorePressure;
            _pieces = edited_subents ?? new List<EntityPiece>();
            AddLoadTypes();
            Affects.Add("Mesh", false);
            Affects.Add("Results", true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public IGravityDirection GravityDirection { get; private set; }

        public IExcessPorePressure ExcessPorePressure { get; private set; }

        /// <summary>The load types offered.</summary>
        public List<LoadConditions.LoadType> LoadTypes
        {
            get { return _loadTypes; }
            set
            {
                _loadTypes = value ?? new List<LoadConditions.LoadType>();
                RaisePropertyChanged("LoadTypes");
            }
        }

        /// <summary>Fills LoadTypes; by default every load type.</summary>
        public virtual void AddLoadTypes()
        {
            LoadTypes = Enum.GetValues(typeof(LoadConditions.LoadType)).Cast<LoadConditions.LoadType>().ToList();
        }

        public virtual LoadConditions.eLoadAction LoadAction { get; set; }

        public virtual bool UseLoadActions
        {
            get { return false; }
        }

        public override bool Do()
        {
            CAD3DGraph graph = _project.GeomGraph;
            List<GeometryNode> parents = _pieces.Select(p => p.ViewIndependentNode).Where(n => n != null).Distinct().ToList();
            if (_operation == null)
            {
                _operation = new LoadOperationNode(Guid.NewGuid().ToString(), "<load>", parents, _pieces, _conditions, new BoundaryApplicationDuration(), graph);
                if (!_operation.perform())
                {
                    Log = "Failed to apply the load.";
                    return false;
                }
            }
            foreach (GeometryNode p in parents)
            {
                p.attachOperation(_operation);
            }
            _project.AddPropertyData(_conditions);
            bool ok = graph.addExistingNode(_operation);
            Log = ok ? "" : "Failed to add the load.";
            return ok;
        }

        public override bool Undo()
        {
            bool ok = _project.GeomGraph.removeSubTreeFromGraph(_operation);
            _project.RemovePropertyData(_conditions);
            Log = ok ? "" : "Failed to remove the load.";
            return ok;
        }
    }

    /// <summary>
    /// Geometry edits of the modelling framework. The graph only tests an action's kind to set its
    /// Affects flags; the edits themselves are not part of this stand-in.
    /// </summary>
    public abstract partial class GeometryEditAction : UndoableAction
    {
        protected GeometryEditAction(string name)
            : base(name)
        {
        }
    }

    public abstract partial class SetExternalAction : GeometryEditAction { protected SetExternalAction(string name) : base(name) { } }
    public abstract partial class AddToExternalAction : GeometryEditAction { protected AddToExternalAction(string name) : base(name) { } }
    public abstract partial class ExternalProcessingAction : GeometryEditAction { protected ExternalProcessingAction(string name) : base(name) { } }
    public abstract partial class UnPartitionExternalAction : GeometryEditAction { protected UnPartitionExternalAction(string name) : base(name) { } }
    public abstract partial class ExternalGraphSimplificationAction : GeometryEditAction { protected ExternalGraphSimplificationAction(string name) : base(name) { } }
    public abstract partial class ImportGeometryActionBase : GeometryEditAction { protected ImportGeometryActionBase(string name) : base(name) { } }

    /// <summary>Adds a primitive node; _role is the role it is added with.</summary>
    public abstract partial class AddPrimitiveGeomAction : GeometryEditAction
    {
        public string _role;

        protected AddPrimitiveGeomAction(string name, string role)
            : base(name)
        {
            _role = role;
        }
    }

    public abstract partial class ExtrudeGeomAction : GeometryEditAction { protected ExtrudeGeomAction(string name) : base(name) { } }
    public abstract partial class AddGeomCopyAction : GeometryEditAction { protected AddGeomCopyAction(string name) : base(name) { } }
    public abstract partial class LoftGeomAction : GeometryEditAction { protected LoftGeomAction(string name) : base(name) { } }
    public abstract partial class SectionGeomByPlanesAction : GeometryEditAction { protected SectionGeomByPlanesAction(string name) : base(name) { } }
    public abstract partial class ReverseCurveGeomAction : GeometryEditAction { protected ReverseCurveGeomAction(string name) : base(name) { } }
    public abstract partial class ExtractBoundingCurveGeomAction : GeometryEditAction { protected ExtractBoundingCurveGeomAction(string name) : base(name) { } }
    public abstract partial class UnionGeomAction : GeometryEditAction { protected UnionGeomAction(string name) : base(name) { } }
    public abstract partial class DifferenceGeomAction : GeometryEditAction { protected DifferenceGeomAction(string name) : base(name) { } }
    public abstract partial class IntersectGeomAction : GeometryEditAction { protected IntersectGeomAction(string name) : base(name) { } }
    public abstract partial class SplitGeomAction : GeometryEditAction { protected SplitGeomAction(string name) : base(name) { } }
    public abstract partial class TransformGeomAction : GeometryEditAction { protected TransformGeomAction(string name) : base(name) { } }
    public abstract partial class CreatePolygonsFromPolylinesAction : GeometryEditAction { protected CreatePolygonsFromPolylinesAction(string name) : base(name) { } }
    public abstract partial class CopyMultipleGeomAction : GeometryEditAction { protected CopyMultipleGeomAction(string name) : base(name) { } }
    public abstract partial class RevolveGeomAction : GeometryEditAction { protected RevolveGeomAction(string name) : base(name) { } }
    public abstract partial class EditPrimitiveGeomAction : GeometryEditAction { protected EditPrimitiveGeomAction(string name) : base(name) { } }
    public abstract partial class ExtrudeEditGeomAction : GeometryEditAction { protected ExtrudeEditGeomAction(string name) : base(name) { } }
    public abstract partial class SweepEditGeomAction : GeometryEditAction { protected SweepEditGeomAction(string name) : base(name) { } }
    public abstract partial class SegmentEditGeomAction : GeometryEditAction { protected SegmentEditGeomAction(string name) : base(name) { } }
    public abstract partial class EditTransformGeomAction : GeometryEditAction { protected EditTransformGeomAction(string name) : base(name) { } }
    public abstract partial class SweepGeomAction : GeometryEditAction { protected SweepGeomAction(string name) : base(name) { } }
    public abstract partial class AddAnnotationAction : GeometryEditAction { protected AddAnnotationAction(string name) : base(name) { } }
    public abstract partial class SegmentGeomAction : GeometryEditAction { protected SegmentGeomAction(string name) : base(name) { } }
    public abstract partial class RemeshGeomAction : GeometryEditAction { protected RemeshGeomAction(string name) : base(name) { } }
    public abstract partial class MergeGeomAction : GeometryEditAction { protected MergeGeomAction(string name) : base(name) { } }
    public abstract partial class CreateVolumeAction : GeometryEditAction { protected CreateVolumeAction(string name) : base(name) { } }
    public abstract partial class SplitSurfaceAction : GeometryEditAction { protected SplitSurfaceAction(string name) : base(name) { } }
    public abstract partial class FastCollapseVolumeAction : GeometryEditAction { protected FastCollapseVolumeAction(string name) : base(name) { } }

    /// <summary>Edits the project summary (title, author ...); changes neither mesh nor results.</summary>
    public abstract partial class UpdateProjectSummaryAction : UndoableAction
    {
        protected UpdateProjectSummaryAction(string name)
            : base(name)
        {
        }
    }
}
