// Stand-in for the outside library namespace RFC (model graph nodes): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC.StageFactors;

namespace RFC
{
    /// <summary>
    /// A node of the model graph: identity, name, role and the parent/child links to other nodes.
    /// </summary>
    public abstract partial class CAD3DNode : PropertyChangedRaiser
    {
        private string _name;
        private string _role;
        private bool _isSelected;

        protected CAD3DNode(string uid, string name, CAD3DGraph graph)
        {
            UID = uid;
            _name = name;
            GeomGraph = graph;
            FileLabel = GetType().Name;
            Parents = new ObservableCollection<CAD3DNode>();
            Children = new ObservableCollection<CAD3DNode>();
        }

        public string UID { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    string old = _name;
                    _name = value;
                    RaisePropertyChanged("Name", old, value);
                }
            }
        }

        public string Role
        {
            get { return _role; }
            set
            {
                if (_role != value)
                {
                    string old = _role;
                    _role = value;
                    RaisePropertyChanged("Role", old, value);
                }
            }
        }

        /// <summary>Type key written to files for this node.</summary>
        public string FileLabel { get; set; }

        public CAD3DGraph GeomGraph { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected", !value, value);
                }
            }
        }

        /// <summary>Set by the graph for the external volume and the pieces under it.</summary>
        public bool IsExternal { get; internal set; }
        public bool IsExternalPiece { get; internal set; }
        public bool IsExternalDivided { get; internal set; }

        public ObservableCollection<CAD3DNode> Parents { get; private set; }

        public ObservableCollection<CAD3DNode> Children { get; private set; }

        /// <summary>Links p as a parent of this node (both directions, once).</summary>
        public virtual void addParent(CAD3DNode p)
        {
            if (p == null)
            {
                return;
            }
            if (!Parents.Contains(p))
            {
                Parents.Add(p);
            }
            if (!p.Children.Contains(this))
            {
                p.Children.Add(this);
            }
        }

        /// <summary>Links c as a child of this node (both directions, once).</summary>
        public virtual void addChild(CAD3DNode c)
        {
            if (c != null)
            {
                c.addParent(this);
            }
        }

        public virtual void removeParent(CAD3DNode p)
        {
            Parents.Remove(p);
            p?.Children.Remove(this);
        }

        public virtual void removeChild(CAD3DNode c)
        {
            Children.Remove(c);
            c?.Parents.Remove(this);
        }

        /// <summary>Unlinks every child from this node.</summary>
        public virtual void clearChildren()
        {
            foreach (CAD3DNode c in Children.ToList())
            {
                c.Parents.Remove(this);
            }
            Children.Clear();
        }

        /// <summary>The role under which the node is grouped in the views; by default its own role.</summary>
        public virtual string GetGroupRole()
        {
            return Role;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A node that carries geometry: the original entity, the cleaned entity used for analysis and
    /// the properties applied to it per stage.
    /// </summary>
    public partial class GeometryNode : CAD3DNode, IGraphGeometryNode
    {
        private Entity _origEntity;
        private Entity _cleanEntity;
        private bool? _isVisibleOverride;

        public GeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater)
            : this(uid, name, origEntity, cleanEntity, null, graph, requiresSubEntities, initializeLater)
        {
        }

        public GeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph)
            : this(uid, name, origEntity, cleanEntity, label, graph, false, false)
        {
        }

        public GeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater)
            : base(uid, name, graph)
        {
            _origEntity = origEntity;
            _cleanEntity = cleanEntity ?? origEntity;
            Label = label;
            AppliedProperties = new StageDictionary<PropertyData>(graph?.StagedProject, null);
            if (requiresSubEntities)
            {
                Sub = new SubEntityList(this, initializeLater);
            }
        }

        /// <summary>The original entity (as given to the constructor or rebuilt from the clean one).</summary>
        public Entity OriginalEntity
        {
            get { return _origEntity; }
        }

        public Entity CleanEntity
        {
            get { return _cleanEntity; }
            set
            {
                if (_cleanEntity != value)
                {
                    Entity old = _cleanEntity;
                    _cleanEntity = value;
                    RaisePropertyChanged("CleanEntity", old, value);
                }
            }
        }

        public LabelModel Label { get; set; }

        /// <summary>The sub-entity pieces (faces, edges, vertices); null when the node has none.</summary>
        public SubEntityList Sub { get; protected set; }

        /// <summary>Applied properties per stage.</summary>
        public StageDictionary<PropertyData> AppliedProperties { get; protected set; }

        /// <summary>The operation that produced this node, if any.</summary>
        public OperationNode ParentOperation
        {
            get { return Parents.OfType<OperationNode>().FirstOrDefault(); }
        }

        /// <summary>Visibility forced by an action; null when not forced.</summary>
        public bool? IsVisibleOverride
        {
            get { return _isVisibleOverride; }
            set
            {
                _isVisibleOverride = value;
                RaisePropertyChanged("IsVisibleOverride");
            }
        }

        public bool hide_from_visibility_tree { get; set; }

        public bool IsSubEntityDormant { get; private set; }

        public double Volume { get; private set; }

        public virtual void ApplyProperty(Stage s, PropertyData p)
        {
            PropertyData old = AppliedProperties.ContainsStage(s) ? AppliedProperties[s] : null;
            AppliedProperties[s] = p;
            RaisePropertyChanged("AppliedProperty", old, p);
        }

        /// <summary>Applies p to every stage of the project.</summary>
        public virtual void ApplyPropertyForAllStages(PropertyData p)
        {
            IStagedProject proj = GeomGraph?.StagedProject;
            if (proj == null)
            {
                return;
            }
            foreach (Stage s in proj.Stages)
            {
                ApplyProperty(s, p);
            }
        }

        /// <summary>
        /// Applies p to the stages from installation up to (not including) removal; the other
        /// stages get no property.
        /// </summary>
        public virtual void ApplyPropertyForStages(PropertyData p, Stage installationStage, Stage removalStage)
        {
            IStagedProject proj = GeomGraph?.StagedProject;
            if (proj == null)
            {
                return;
            }
            List<Stage> stages = proj.Stages.ToList();
            int first = installationStage == null || installationStage == Stage.BEFORE_FIRST ? 0 : stages.IndexOf(installationStage);
            int last = removalStage == null || removalStage == Stage.AFTER_LAST ? stages.Count : stages.IndexOf(removalStage);
            if (first < 0)
            {
                first = 0;
            }
            if (last < 0)
            {
                last = stages.Count;
            }
            for (int i = 0; i < stages.Count; i++)
            {
                ApplyProperty(stages[i], i >= first && i < last ? p : null);
            }
        }

        public virtual void ApplyProperties(IEnumerable<KeyValuePair<Stage, PropertyData>> properties)
        {
            foreach (KeyValuePair<Stage, PropertyData> kv in properties)
            {
                ApplyProperty(kv.Key, kv.Value);
            }
        }

        /// <summary>Adds an operation as a child of this node.</summary>
        public virtual void attachOperation(OperationNode op)
        {
            addChild(op);
        }

        /// <summary>Removes an operation from the children of this node.</summary>
        public virtual void detachOperation(OperationNode op)
        {
            removeChild(op);
        }

        public virtual void setCleanEntity(Entity ent, bool updateSubEntities, bool notify)
        {
            if (notify)
            {
                CleanEntity = ent;
            }
            else
            {
                _cleanEntity = ent;
            }
        }

        public virtual void updateOriginalEntityFromClean(bool notify)
        {
            _origEntity = _cleanEntity;
            if (notify)
            {
                RaisePropertyChanged("OrigEntity");
            }
        }

        public void SetSubEntityDormant(bool dormant)
        {
            IsSubEntityDormant = dormant;
        }

        public void UpdateVolume(double volume)
        {
            Volume = volume;
        }

        /// <summary>True when no other node is derived from this one.</summary>
        public bool IsEndNode()
        {
            return Children.Count == 0;
        }

        /// <summary>Centre of the clean entity's bounding box.</summary>
        public Point3D Center
        {
            get
            {
                if (_cleanEntity == null || _cleanEntity.BoxMin == null || _cleanEntity.BoxMax == null)
                {
                    return new Point3D(0, 0, 0);
                }
                Point3D a = _cleanEntity.BoxMin;
                Point3D b = _cleanEntity.BoxMax;
                return new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
            }
        }

        /// <summary>The point moved from model coordinates into world coordinates (by the graph's global offset).</summary>
        public Point3D getGloballyOffsetPoint(Point3D p)
        {
            Vector3D o = GeomGraph?.GlobalOffset;
            if (p == null || o == null)
            {
                return p;
            }
            return new Point3D(p.X + o.X, p.Y + o.Y, p.Z + o.Z);
        }

        public virtual bool getShouldUseViewForExport()
        {
            return false;
        }

        /// <summary>Called when the graph's global offset changes.</summary>
        public virtual void OnGraphGlobalOffsetChanged(object sender, PropertyChangedExtendedEventArgs args)
        {
        }

        /// <summary>
        /// Ties a freshly read entity to the node that owns it (the entity's user data). Nothing
        /// reads that tie back, so the stand-in keeps none.
        /// </summary>
        public static void SetEntityData(Entity ent, GeometryNode node)
        {
        }
    }

    /// <summary>Geometry node that the user created directly.</summary>
    public partial class PrimitiveGeomNode : GeometryNode
    {
        public PrimitiveGeomNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, null, graph, requiresSubEntities, initializeLater)
        {
        }

        public PrimitiveGeomNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater, PrimitiveParameters parameters)
            : base(uid, name, origEntity, cleanEntity, null, graph, requiresSubEntities, initializeLater)
        {
            Parameters = parameters;
        }

        public PrimitiveGeomNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, graph, requiresSubEntities, initializeLater)
        {
        }

        public PrimitiveGeomNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater, PrimitiveParameters parameters)
            : base(uid, name, origEntity, cleanEntity, label, graph, requiresSubEntities, initializeLater)
        {
            Parameters = parameters;
        }

        /// <summary>The parameters the primitive was built from, if any.</summary>
        public PrimitiveParameters Parameters { get; set; }
    }

    /// <summary>Geometry node produced by an operation node.</summary>
    public partial class DerivedGeometryNode : GeometryNode
    {
        public DerivedGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, OperationNode parent, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater)
            : this(uid, name, origEntity, cleanEntity, null, parent, graph, requiresSubEntities, initializeLater)
        {
        }

        public DerivedGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, OperationNode parent, CAD3DGraph graph, bool requiresSubEntities, bool initializeLater)
            : base(uid, name, origEntity, cleanEntity, label, graph, requiresSubEntities, initializeLater)
        {
            if (parent != null)
            {
                addParent(parent);
            }
        }
    }

    /// <summary>
    /// A node that derives geometry nodes (its children) from its parents.
    /// </summary>
    public partial class OperationNode : CAD3DNode
    {
        public OperationNode(string uid, string name, CAD3DGraph graph)
            : base(uid, name, graph)
        {
            Role = CAD3DGraph.OPERATION_ROLE;
        }

        /// <summary>Message of the last perform.</summary>
        public string Log;

        /// <summary>Whether a construction parent used only by this operation may be deleted with it.</summary>
        public bool IsParentDeletable { get; set; }

        /// <summary>Rebuilds the children from the parents; true on success.</summary>
        public virtual bool perform()
        {
            return true;
        }
    }

    /// <summary>Primitive nodes with their own special meaning (results, grids ...).</summary>
    public partial interface ISpecialPrimitiveGeomNode
    {
    }

    /// <summary>Nodes that can carry tags.</summary>
    public partial interface ITaggable
    {
    }

    /// <summary>Nodes that may hang below a model leaf and still leave it a leaf.</summary>
    public partial interface IValidChildNodeOfModelLeaf
    {
    }

    /// <summary>A graph node that carries geometry.</summary>
    public partial interface IGraphGeometryNode
    {
    }

    /// <summary>Operations that modify the external volume (dividers, splitters ...).</summary>
    public partial interface IExternalModifier
    {
    }
}
