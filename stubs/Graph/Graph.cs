// Stand-in for the outside library namespace RFC (the model graph): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>
    /// The observable node list of a graph. PreviewCollectionChanged is raised before each change.
    /// </summary>
    public class NodeCollection : ObservableCollection<CAD3DNode>
    {
        public event NotifyCollectionChangedEventHandler PreviewCollectionChanged;

        protected override void InsertItem(int index, CAD3DNode item)
        {
            PreviewCollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            PreviewCollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, this[index], index));
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            PreviewCollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            base.ClearItems();
        }

        protected override void SetItem(int index, CAD3DNode item)
        {
            PreviewCollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, this[index], index));
            base.SetItem(index, item);
        }
    }

    /// <summary>
    /// The registry of graph roles: a key, the role name nodes carry, and the node types the role
    /// may be given to.
    /// </summary>
    public class RoleRegistry
    {
        private class RoleEntry
        {
            public string Name;
            public Type[] Types;
        }

        private readonly Dictionary<string, RoleEntry> _roles = new Dictionary<string, RoleEntry>();

        /// <summary>Registers (or replaces) a role.</summary>
        public void Add(string key, string name, Type[] applicableTypes)
        {
            _roles[key] = new RoleEntry { Name = name, Types = applicableTypes ?? Type.EmptyTypes };
        }

        /// <summary>The role name for a key; the key itself when it is not registered.</summary>
        public string Get(string key)
        {
            RoleEntry e;
            return _roles.TryGetValue(key, out e) ? e.Name : key;
        }

        public void SetApplicableTypes(string key, Type[] types)
        {
            RoleEntry e;
            if (!_roles.TryGetValue(key, out e))
            {
                e = new RoleEntry { Name = key };
                _roles[key] = e;
            }
            e.Types = types ?? Type.EmptyTypes;
        }

        /// <summary>Role names whose applicable types accept the given node type.</summary>
        public List<string> GetRolesFor(Type nodeType)
        {
            return _roles.Values.Where(e => e.Types.Any(t => t.IsAssignableFrom(nodeType))).Select(e => e.Name).ToList();
        }
    }

    /// <summary>Makes node names unique within a graph.</summary>
    public class NodeNameRegistry
    {
        private readonly Dictionary<string, string> _names = new Dictionary<string, string>();

        /// <summary>Registers a name for uid: the prefix followed by the first free number.</summary>
        public string AddOrMakeUniqueName(string uid, string prefix)
        {
            HashSet<string> used = new HashSet<string>(_names.Values);
            int i = 1;
            string name = prefix + i;
            while (used.Contains(name))
            {
                i++;
                name = prefix + i;
            }
            _names[uid] = name;
            return name;
        }
    }

    /// <summary>
    /// Display settings of the graph's CAD view. Plain stand-in: keeps what is set, draws nothing.
    /// </summary>
    public partial class GeometryDisplaySettings
    {
        public string RoleForCADInteraction { get; set; }

        public EntityLevel EntityLevelSelectionFilter { get; set; }

        public void OnNodesPreviewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        public void OnNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
    }

    /// <summary>Workspace for temporary geometry with its own undo history.</summary>
    public class TemporaryGeometry
    {
        private readonly Project _project;
        private UndoRedoManager _undoRedoManager;

        public TemporaryGeometry(Project project)
        {
            _project = project;
        }

        public UndoRedoManager UndoRedoManager
        {
            get
            {
                if (_undoRedoManager == null)
                {
                    _undoRedoManager = new UndoRedoManager(_project);
                }
                return _undoRedoManager;
            }
        }
    }

    /// <summary>
    /// The model graph: the nodes of a project, their roles, the external volume, the global
    /// offset and the queries over leaves.
    /// </summary>
    public partial class CAD3DGraph : PropertyChangedRaiser
    {
        public const string GLOBAL_OFFSET = "GlobalOffset";
        public const string SURFACE_GROUP_NAME = "Surfaces";
        private const int LONG_NODE_LIST_THRESHOLD = 20;

        private static readonly RoleRegistry _roles = CreateRoles();

        protected GeometryNode _external;
        private readonly Project _project;
        private readonly NodeCollection _nodes = new NodeCollection();
        private readonly List<ICollectionView> _nodeViews = new List<ICollectionView>();
        private readonly Dictionary<string, PropertyData> _defaultProperties = new Dictionary<string, PropertyData>();
        private Vector3D _globalOffset = new Vector3D(0, 0, 0);
        private int _longOperationDepth;
        private PropertyData _defaultPropertyData;

        public CAD3DGraph(Project project, ILongActionHandler longActionHandler, GeometrySettings settings)
        {
            _project = project;
            LongActionHandler = longActionHandler;
            Settings = settings;
            GeometryDisplayControl = new GeometryDisplaySettings();
            TemporaryGeom = new TemporaryGeometry(project);
            NodeNames = new NodeNameRegistry();
            Magnitudes = new Dictionary<string, double>();
            BoxMin = new Point3D(0, 0, 0);
            BoxMax = new Point3D(0, 0, 0);
            load_leaf_nodes_when_changed = true;
        }

        private static RoleRegistry CreateRoles()
        {
            RoleRegistry r = new RoleRegistry();
            string[][] builtIn =
            {
                new[] { "GEOLOGY_ROLE", "Geology" },
                new[] { "GEOLOGY_ROLE_PREDIVIDED", "Geology Predivided" },
                new[] { "CONSTRUCTION_ROLE", "Construction" },
                new[] { "EXCAVATION_ROLE", "Excavation" },
                new[] { "BOUNDARY_ROLE", "Boundary" },
                new[] { "SUPPORT_TAB_ROLE", "Support" },
                new[] { "PWP_POINT_SET", "Pore Pressure Points" },
                new[] { "LOAD_ROLE", "Load" },
                new[] { "WATER_LOAD_ROLE", "Water Load" },
                new[] { "BOLT_ROLE", "Bolt" },
                new[] { "WATERSURFACE_ROLE", "Water Surface" },
                new[] { "WATERTABLE_ROLE", "Water Table" },
                new[] { "PIEZOSURFACE_ROLE", "Piezometric Surface" },
                new[] { "DRAWDOWNSURFACE_ROLE", "Drawdown Surface" },
                new[] { "PROBLEM_ROLE", "Problem" },
                new[] { "PREVIEW_ROLE", "Preview" },
                new[] { "INVALID_GEOM_ROLE", "Invalid Geometry" },
                new[] { "CLEANED_GEOM_ROLE", "Cleaned Geometry" },
                new[] { "ANNOTATION_ROLE", "Annotation" },
                new[] { "COMPUTE_TAB", "Compute" },
                new[] { "SURFACES_ROLE", "Surface" },
                new[] { "NURB_CONTROL_POINT_GRID_ROLE", "Control Point Grid" },
                new[] { "SLOPELIMIT_ROLE", "Slope Limit" },
                new[] { "SLOPELIMITAREA_ROLE", "Slope Limit Area" },
                new[] { "SLOPELIMITENTITY_ROLE", "Slope Limit Entity" },
                new[] { "SLOPELIMITZSURFACE_ROLE", "Slope Limit Z Surface" },
                new[] { "SLOPELIMITNPSURFACE_ROLE", "Slope Limit Non Projection Surface" },
                new[] { "RESULT_ROLE", "Result" },
                new[] { "PRELIMINARY_RESULT_ROLE", "Preliminary Result" },
                new[] { "BOREHOLE_ROLE", "Borehole" },
                new[] { "BOREHOLE_SURFACE_ROLE", "Borehole Surface" },
                new[] { "TENSIONCRACK_ROLE", "Tension Crack" },
                new[] { "ANISOTROPICSURFACE_ROLE", "Anisotropic Surface" },
                new[] { "WEAKLAYERSURFACE_ROLE", "Weak Layer" },
                new[] { "MULTIPLANAR_ROLE", "Multi-planar Surface" },
                new[] { "GRID_SEARCH_ROLE", "Grid Search" },
                new[] { "POINT_CLOUD_SURFACE_DATA_ROLE", "Point Cloud Surface Data" },
                new[] { "SECTION_ROLE", "Section" },
                new[] { "VISUALIZATION_ROLE", "Visualization" },
                new[] { "OPERATION_ROLE", "Operation" },
                new[] { "BLOCK_MODEL", "Block Model" },
                new[] { "DISCRETE_FUNCTION_POINT_SET", "Discrete Function Points" },
            };
            foreach (string[] kv in builtIn)
            {
                r.Add(kv[0], kv[1], Type.EmptyTypes);
            }
            return r;
        }

        #region Roles

        /// <summary>The shared role registry.</summary>
        public static RoleRegistry Roles
        {
            get { return _roles; }
        }

        public static string GEOLOGY_ROLE_PREDIVIDED { get { return Roles.Get("GEOLOGY_ROLE_PREDIVIDED"); } }
        public static string CONSTRUCTION_ROLE { get { return Roles.Get("CONSTRUCTION_ROLE"); } }
        public static string EXCAVATION_ROLE { get { return Roles.Get("EXCAVATION_ROLE"); } }
        public static string BOUNDARY_ROLE { get { return Roles.Get("BOUNDARY_ROLE"); } }
        public static string SUPPORT_TAB_ROLE { get { return Roles.Get("SUPPORT_TAB_ROLE"); } }
        public static string PWP_POINT_SET { get { return Roles.Get("PWP_POINT_SET"); } }
        public static string LOAD_ROLE { get { return Roles.Get("LOAD_ROLE"); } }
        public static string BOLT_ROLE { get { return Roles.Get("BOLT_ROLE"); } }
        public static string WATERSURFACE_ROLE { get { return Roles.Get("WATERSURFACE_ROLE"); } }
        public static string WATERTABLE_ROLE { get { return Roles.Get("WATERTABLE_ROLE"); } }
        public static string PIEZOSURFACE_ROLE { get { return Roles.Get("PIEZOSURFACE_ROLE"); } }
        public static string DRAWDOWNSURFACE_ROLE { get { return Roles.Get("DRAWDOWNSURFACE_ROLE"); } }
        public static string PROBLEM_ROLE { get { return Roles.Get("PROBLEM_ROLE"); } }
        public static string PREVIEW_ROLE { get { return Roles.Get("PREVIEW_ROLE"); } }
        public static string INVALID_GEOM_ROLE { get { return Roles.Get("INVALID_GEOM_ROLE"); } }
        public static string CLEANED_GEOM_ROLE { get { return Roles.Get("CLEANED_GEOM_ROLE"); } }
        public static string ANNOTATION_ROLE { get { return Roles.Get("ANNOTATION_ROLE"); } }
        public static string COMPUTE_TAB { get { return Roles.Get("COMPUTE_TAB"); } }
        public static string SURFACE_ROLE { get { return Roles.Get("SURFACES_ROLE"); } }
        public static string NURB_CONTROL_POINT_GRID_ROLE { get { return Roles.Get("NURB_CONTROL_POINT_GRID_ROLE"); } }
        public static string SLOPELIMIT_ROLE { get { return Roles.Get("SLOPELIMIT_ROLE"); } }
        public static string SLOPELIMITAREA_ROLE { get { return Roles.Get("SLOPELIMITAREA_ROLE"); } }
        public static string SLOPELIMITENTITY_ROLE { get { return Roles.Get("SLOPELIMITENTITY_ROLE"); } }
        public static string SLOPELIMITZSURFACE_ROLE { get { return Roles.Get("SLOPELIMITZSURFACE_ROLE"); } }
        public static string SLOPELIMITNPSURFACE_ROLE { get { return Roles.Get("SLOPELIMITNPSURFACE_ROLE"); } }
        public static string RESULT_ROLE { get { return Roles.Get("RESULT_ROLE"); } }
        public static string PRELIMINARY_RESULT_ROLE { get { return Roles.Get("PRELIMINARY_RESULT_ROLE"); } }
        public static string BOREHOLE_ROLE { get { return Roles.Get("BOREHOLE_ROLE"); } }
        public static string BOREHOLE_SURFACE_ROLE { get { return Roles.Get("BOREHOLE_SURFACE_ROLE"); } }
        public static string TENSIONCRACK_ROLE { get { return Roles.Get("TENSIONCRACK_ROLE"); } }
        public static string ANISOTROPICSURFACE_ROLE { get { return Roles.Get("ANISOTROPICSURFACE_ROLE"); } }
        public static string WEAKLAYERSURFACE_ROLE { get { return Roles.Get("WEAKLAYERSURFACE_ROLE"); } }
        public static string MULTIPLANAR_ROLE { get { return Roles.Get("MULTIPLANAR_ROLE"); } }
        public static string GRID_SEARCH_ROLE { get { return Roles.Get("GRID_SEARCH_ROLE"); } }
        public static string POINT_CLOUD_SURFACE_DATA_ROLE { get { return Roles.Get("POINT_CLOUD_SURFACE_DATA_ROLE"); } }
        public static string SECTION_ROLE { get { return Roles.Get("SECTION_ROLE"); } }
        public static string VISUALIZATION_ROLE { get { return Roles.Get("VISUALIZATION_ROLE"); } }
        public static string OPERATION_ROLE { get { return Roles.Get("OPERATION_ROLE"); } }

        public static bool IsSlopeLimitRole(string role)
        {
            return role == SLOPELIMIT_ROLE || role == SLOPELIMITAREA_ROLE || role == SLOPELIMITENTITY_ROLE || role == SLOPELIMITZSURFACE_ROLE || role == SLOPELIMITNPSURFACE_ROLE;
        }

        public static bool IsWaterSurfaceRole(string role)
        {
            return role == WATERSURFACE_ROLE || role == WATERTABLE_ROLE || role == PIEZOSURFACE_ROLE || role == DRAWDOWNSURFACE_ROLE;
        }

        /// <summary>
        /// The roles a node may be switched to: those registered for its type, or its own role
        /// when none is.
        /// </summary>
        public virtual List<string> GetApplicableRoles(CAD3DNode node)
        {
            List<string> roles = Roles.GetRolesFor(node.GetType());
            if (roles.Count == 0 && node.Role != null)
            {
                roles.Add(node.Role);
            }
            return roles;
        }

        public virtual string GetInitialGeometryRole(string cur_view_tab)
        {
            return "Geology";
        }

        #endregion

        #region Project and settings

        public IStagedProject StagedProject
        {
            get { return _project as IStagedProject; }
        }

        public ILongActionHandler LongActionHandler { get; private set; }

        public GeometrySettings Settings { get; private set; }

        public GeometryDisplaySettings GeometryDisplayControl { get; private set; }

        public TemporaryGeometry TemporaryGeom { get; private set; }

        public NodeNameRegistry NodeNames { get; private set; }

        /// <summary>Greatest load magnitude per load operation UID, for scaling the load glyphs.</summary>
        public Dictionary<string, double> Magnitudes { get; private set; }

        /// <summary>Scale applied to load glyphs: one over the greatest magnitude.</summary>
        public double LoadScaleFactor { get; private set; } = 1.0;

        /// <summary>While dormant the graph sends no change notifications of its own.</summary>
        public bool IsDormant { get; set; }

        public bool load_leaf_nodes_when_changed { get; set; }

        public WaterSurfaceData borehole_water_settings { get; set; }

        public DischargeSectionData discharge_property { get; set; }

        public virtual BoreholeContainer borehole_container
        {
            get { return null; }
        }

        #endregion

        #region Nodes

        /// <summary>All nodes of the graph.</summary>
        public NodeCollection Nodes
        {
            get { return _nodes; }
        }

        /// <summary>The node list for code that changes it.</summary>
        protected NodeCollection NodesWritable
        {
            get { return _nodes; }
        }

        /// <summary>The geometry nodes of the graph, in node order.</summary>
        public IEnumerable<GeometryNode> GeometryNodeEnumerator
        {
            get { return _nodes.OfType<GeometryNode>(); }
        }

        public GeometryNode External
        {
            get { return _external; }
        }

        public bool hasNode(string uid)
        {
            return _nodes.Any(n => n.UID == uid);
        }

        public CAD3DNode getNodeFromID(string uid)
        {
            return _nodes.FirstOrDefault(n => n.UID == uid);
        }

        /// <summary>Registers a filtered view over Nodes so it is refreshed when nodes change.</summary>
        protected void registerNodeCollectionView(ICollectionView view)
        {
            if (view != null && !_nodeViews.Contains(view))
            {
                _nodeViews.Add(view);
            }
        }

        protected void refreshNodeCollectionViews()
        {
            foreach (ICollectionView v in _nodeViews)
            {
                v.Refresh();
            }
        }

        protected virtual void OnNodesPreviewCollectionChangedForGeometry(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        protected virtual void OnNodesCollectionChangedForGeometry(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_longOperationDepth == 0)
            {
                refreshNodeCollectionViews();
            }
        }

        public bool getShouldBeginLongNodeListOperation(int count)
        {
            return count > LONG_NODE_LIST_THRESHOLD;
        }

        /// <summary>Starts a batch of node changes; views are refreshed once when it ends.</summary>
        public void beginLongNodeListOperation()
        {
            _longOperationDepth++;
        }

        public void endLongNodeListOperation()
        {
            if (_longOperationDepth > 0)
            {
                _longOperationDepth--;
            }
            if (_longOperationDepth == 0)
            {
                refreshNodeCollectionViews();
            }
        }

        /// <summary>
        /// Puts a node back into the graph with its descendants, re-linking it to its parents.
        /// </summary>
        public virtual bool addExistingNode(CAD3DNode node)
        {
            if (node == null)
            {
                return false;
            }
            foreach (CAD3DNode p in node.Parents.ToList())
            {
                if (!p.Children.Contains(node))
                {
                    p.Children.Add(node);
                }
            }
            addSubTree(node);
            computeBoundingBox();
            return true;
        }

        /// <summary>Adds a node whose links are already set (used while reading files).</summary>
        public virtual bool addExistingConnectedNode(CAD3DNode node)
        {
            if (node == null)
            {
                return false;
            }
            if (!_nodes.Contains(node))
            {
                node.GeomGraph = this;
                _nodes.Add(node);
            }
            return true;
        }

        private void addSubTree(CAD3DNode node)
        {
            if (!_nodes.Contains(node))
            {
                node.GeomGraph = this;
                _nodes.Add(node);
            }
            foreach (CAD3DNode c in node.Children.ToList())
            {
                if (!c.Parents.Contains(node))
                {
                    c.Parents.Add(node);
                }
                addSubTree(c);
            }
        }

        /// <summary>
        /// Removes a node and everything derived from it. The node is unlinked from its parents'
        /// children but keeps its own links, so addExistingNode can put it back.
        /// </summary>
        public virtual bool removeSubTreeFromGraph(CAD3DNode node, IList<CAD3DNode> removedNodes = null)
        {
            if (node == null || !_nodes.Contains(node))
            {
                return false;
            }
            foreach (CAD3DNode p in node.Parents)
            {
                p.Children.Remove(node);
            }
            IList<CAD3DNode> sorted;
            topoSort(new[] { node }, true, true, out sorted);
            foreach (CAD3DNode n in sorted)
            {
                if (_nodes.Remove(n))
                {
                    removedNodes?.Add(n);
                }
                if (n == _external)
                {
                    _external = null;
                }
            }
            computeBoundingBox();
            return true;
        }

        /// <summary>Removes a node and its subtree wherever it sits in the graph.</summary>
        public virtual bool removeArbitrarySubTreeFromGraph(CAD3DNode node, IList<CAD3DNode> removedNodes = null)
        {
            return removeSubTreeFromGraph(node, removedNodes);
        }

        /// <summary>Removes the imprint a hidden helper surface left on other nodes.</summary>
        public virtual void removeSurfaceImprintWritable(CAD3DNode node)
        {
        }

        /// <summary>Adds a new primitive node with the property in every stage.</summary>
        public virtual PrimitiveGeomNode addPrimitive(Entity origEnt, Entity cleanEnt, string name, string role, PropertyData appliedProperty, LabelModel label, bool requiresSubEntities, bool initializeLater, PrimitiveParameters parameters = null)
        {
            PrimitiveGeomNode n = new PrimitiveGeomNode(Guid.NewGuid().ToString(), name, origEnt, cleanEnt, label, this, requiresSubEntities, initializeLater, parameters);
            n.Role = role;
            if (appliedProperty != null)
            {
                n.ApplyPropertyForAllStages(appliedProperty);
            }
            _nodes.Add(n);
            computeBoundingBox();
            return n;
        }

        public PrimitiveGeomNode addPrimitive(Entity origEnt, Entity cleanEnt, string name, string role, PropertyData appliedProperty, bool requiresSubEntities, bool initializeLater)
        {
            return addPrimitive(origEnt, cleanEnt, name, role, appliedProperty, null, requiresSubEntities, initializeLater, null);
        }

        /// <summary>Runs an operation again against new parents; true when it succeeds.</summary>
        public virtual bool reapplyOperation(OperationNode oldOp, Dictionary<CAD3DNode, CAD3DNode> oldToNewNodeMap)
        {
            if (oldOp == null)
            {
                return false;
            }
            if (oldToNewNodeMap != null)
            {
                foreach (CAD3DNode p in oldOp.Parents.ToList())
                {
                    CAD3DNode np;
                    if (oldToNewNodeMap.TryGetValue(p, out np) && np != p)
                    {
                        oldOp.removeParent(p);
                        oldOp.addParent(np);
                    }
                }
            }
            return oldOp.perform();
        }

        /// <summary>
        /// Sorts the nodes topologically (parents before children). With includeDescendants the
        /// descendants of the given nodes are included. Returns false when a cycle is found.
        /// </summary>
        public static bool topoSort(IEnumerable<CAD3DNode> nodes, bool includeDescendants, bool parentsFirst, out IList<CAD3DNode> sorted)
        {
            List<CAD3DNode> result = new List<CAD3DNode>();
            HashSet<CAD3DNode> set = new HashSet<CAD3DNode>();
            Stack<CAD3DNode> stack = new Stack<CAD3DNode>(nodes.Where(n => n != null));
            while (stack.Count > 0)
            {
                CAD3DNode n = stack.Pop();
                if (set.Add(n) && includeDescendants)
                {
                    foreach (CAD3DNode c in n.Children)
                    {
                        stack.Push(c);
                    }
                }
            }
            Dictionary<CAD3DNode, int> inDegree = set.ToDictionary(n => n, n => n.Parents.Count(p => set.Contains(p)));
            Queue<CAD3DNode> ready = new Queue<CAD3DNode>(set.Where(n => inDegree[n] == 0));
            while (ready.Count > 0)
            {
                CAD3DNode n = ready.Dequeue();
                result.Add(n);
                foreach (CAD3DNode c in n.Children)
                {
                    if (set.Contains(c) && --inDegree[c] == 0)
                    {
                        ready.Enqueue(c);
                    }
                }
            }
            bool acyclic = result.Count == set.Count;
            if (!acyclic)
            {
                result.AddRange(set.Where(n => !result.Contains(n)));
            }
            if (!parentsFirst)
            {
                result.Reverse();
            }
            sorted = result;
            return acyclic;
        }

        #endregion

        #region Leaves

        /// <summary>Geometry nodes with no children; with includeHidden false, hidden helpers are skipped.</summary>
        public IEnumerable<GeometryNode> getLeaves(bool includeHidden)
        {
            return GeometryNodeEnumerator.Where(n => n.Children.Count == 0 && (includeHidden || !n.hide_from_visibility_tree));
        }

        /// <summary>
        /// Leaves of the model: geometry nodes whose children are only nodes that may hang below a
        /// model leaf.
        /// </summary>
        public IEnumerable<GeometryNode> getModelLeaves()
        {
            return GeometryNodeEnumerator.Where(n => n.Children.All(c => c is IValidChildNodeOfModelLeaf || c is PropertyApplicatorNode));
        }

        /// <summary>Volume nodes whose children, if any, are only property applicators (supports, loads).</summary>
        public IEnumerable<GeometryNode> getVolumeLeaves()
        {
            return GeometryNodeEnumerator.Where(n => n.Children.All(c => c is PropertyApplicatorNode) && isVolumeRole(n.Role));
        }

        public virtual IEnumerable<GeometryNode> getVolumeAndBoreholeLeaves()
        {
            return GeometryNodeEnumerator.Where(n => n.Children.All(c => c is PropertyApplicatorNode || c is BoreholeApplicationNode));
        }

        /// <summary>Leaves under the external volume (the external itself when it is undivided).</summary>
        public IEnumerable<GeometryNode> getExternalVolumeLeaves()
        {
            return getVolumeAndBoreholeLeaves().Where(n => n.IsExternal || n.IsExternalPiece).ToList();
        }

        /// <summary>Nodes a cutting plane may section.</summary>
        public virtual IEnumerable<GeometryNode> GetCutableNodes()
        {
            return getModelLeaves();
        }

        private static bool isVolumeRole(string role)
        {
            return role == "Geology" || role == EXCAVATION_ROLE || role == CONSTRUCTION_ROLE || role == GEOLOGY_ROLE_PREDIVIDED;
        }

        #endregion

        #region External volume

        public static void SetIsExternal(CAD3DNode node, bool isExternal)
        {
            if (node != null)
            {
                node.IsExternal = isExternal;
            }
        }

        public static void SetIsExternalPiece(CAD3DNode node, bool isExternalPiece)
        {
            if (node != null)
            {
                node.IsExternalPiece = isExternalPiece;
            }
        }

        public static void SetIsExternalDivided(CAD3DNode node, bool isExternalDivided)
        {
            if (node != null)
            {
                node.IsExternalDivided = isExternalDivided;
            }
        }

        public static bool GetIsExternalDivided(GeometryNode node)
        {
            return node != null && node.IsExternalDivided;
        }

        /// <summary>Marks the nodes and their descendants as external pieces (or not).</summary>
        protected virtual void updateIsExternalPiece(bool isExternal, params CAD3DNode[] nodes)
        {
            if (nodes == null)
            {
                return;
            }
            IList<CAD3DNode> sorted;
            topoSort(nodes, true, true, out sorted);
            foreach (CAD3DNode n in sorted)
            {
                SetIsExternalPiece(n, isExternal);
            }
        }

        /// <summary>Makes newExt the external volume; false when it already is.</summary>
        public virtual bool setExternal(GeometryNode newExt)
        {
            if (_external == newExt)
            {
                return false;
            }
            GeometryNode old = _external;
            if (old != null)
            {
                updateIsExternalPiece(false, old);
                SetIsExternal(old, false);
            }
            if (newExt != null)
            {
                if (!_nodes.Contains(newExt))
                {
                    throw new Exception("Attempting to set a non-existent node as External.");
                }
                SetIsExternal(newExt, true);
                updateIsExternalPiece(true, newExt);
            }
            _external = newExt;
            RaisePropertyChanged("External", old, newExt);
            return true;
        }

        public virtual bool setExternal(Project proj, GeometryNode newExt, out IList<OperationNode> oldSubTrees, bool remove_divided = true)
        {
            IList<OperationNode> newSubTrees;
            return setExternal(proj, newExt, out oldSubTrees, out newSubTrees, remove_divided);
        }

        /// <summary>
        /// Makes newExt the external volume and strips the operations that divided the old one;
        /// the removed operations are reported in oldSubTrees.
        /// </summary>
        public virtual bool setExternal(Project proj, GeometryNode newExt, out IList<OperationNode> oldSubTrees, out IList<OperationNode> newSubTrees, bool remove_divided = true)
        {
            oldSubTrees = new List<OperationNode>();
            newSubTrees = new List<OperationNode>();
            if (_external != null && remove_divided)
            {
                foreach (OperationNode op in _external.Children.OfType<OperationNode>().Where(c => c is IExternalModifier || c is PropertyApplicatorNode).ToList())
                {
                    oldSubTrees.Add(op);
                    removeSubTreeFromGraph(op);
                }
            }
            return setExternal(newExt);
        }

        /// <summary>Drops the cached exterior mesh after an action that changes the model.</summary>
        public virtual void InvalidateExternalShell(UndoableAction action)
        {
        }

        #endregion

        #region Affects

        /// <summary>Whether changing the node invalidates the given cache ("Mesh", "Results" ...).</summary>
        public virtual bool NodeAffects(CAD3DNode node, string property)
        {
            return node != null && RoleAffects(node.Role, property);
        }

        public virtual bool RoleAffects(string role, string property)
        {
            return role != CONSTRUCTION_ROLE && role != ANNOTATION_ROLE && role != PREVIEW_ROLE && role != RESULT_ROLE;
        }

        /// <summary>True when any of the nodes affects the given cache.</summary>
        protected bool NodesAffect(IEnumerable<GeometryNode> nodes, string property)
        {
            return nodes != null && nodes.Any(n => NodeAffects(n, property));
        }

        public virtual void SetAffectsFlagsForCommonActions(UndoableAction action, object extra_param = null)
        {
        }

        public virtual bool CanTransformNode(GeometryNode g)
        {
            return g != null;
        }

        #endregion

        #region Default properties

        /// <summary>The property given to new geometry.</summary>
        public PropertyData DefaultPropertyData
        {
            get { return _defaultPropertyData; }
            set
            {
                if (_defaultPropertyData != value)
                {
                    PropertyData old = _defaultPropertyData;
                    _defaultPropertyData = value;
                    RaisePropertyChanged("DefaultPropertyData", old, value);
                }
            }
        }

        public PropertyData GetCurrentDefaultProperty()
        {
            return _defaultPropertyData;
        }

        /// <summary>The property shown for a node that has none of its own.</summary>
        public virtual PropertyData GetDefaultProperty(CAD3DNode node)
        {
            return GetDefaultProperty(node?.Role);
        }

        /// <summary>The default property of a role.</summary>
        public PropertyData GetDefaultProperty(string role)
        {
            PropertyData p;
            if (role != null && _defaultProperties.TryGetValue(role, out p))
            {
                return p;
            }
            return _defaultPropertyData;
        }

        /// <summary>A display property with the given name and colour, created once per name.</summary>
        protected PropertyData GetDefaultProperty(string name, Color colour)
        {
            PropertyData p;
            if (!_defaultProperties.TryGetValue(name, out p))
            {
                p = CreateDisplayProperty(name, colour);
                _defaultProperties[name] = p;
            }
            return p;
        }

        /// <summary>A plain display property: a name and a colour.</summary>
        private static PropertyData CreateDisplayProperty(string name, Color colour)
        {
            return new MaterialProperty(name, colour, "Display Property", null);
        }

        #endregion

        #region Bounding box, offset, scale

        public Point3D BoxMin { get; protected set; }

        public Point3D BoxMax { get; protected set; }

        /// <summary>Recomputes BoxMin/BoxMax over the clean entities of the geometry nodes.</summary>
        public virtual void computeBoundingBox()
        {
            bool any = false;
            double x0 = 0, y0 = 0, z0 = 0, x1 = 0, y1 = 0, z1 = 0;
            foreach (GeometryNode n in GeometryNodeEnumerator)
            {
                Entity e = n.CleanEntity;
                if (e == null || e.BoxMin == null || e.BoxMax == null)
                {
                    continue;
                }
                if (!any)
                {
                    x0 = e.BoxMin.X; y0 = e.BoxMin.Y; z0 = e.BoxMin.Z;
                    x1 = e.BoxMax.X; y1 = e.BoxMax.Y; z1 = e.BoxMax.Z;
                    any = true;
                }
                else
                {
                    x0 = Math.Min(x0, e.BoxMin.X); y0 = Math.Min(y0, e.BoxMin.Y); z0 = Math.Min(z0, e.BoxMin.Z);
                    x1 = Math.Max(x1, e.BoxMax.X); y1 = Math.Max(y1, e.BoxMax.Y); z1 = Math.Max(z1, e.BoxMax.Z);
                }
            }
            BoxMin = new Point3D(x0, y0, z0);
            BoxMax = new Point3D(x1, y1, z1);
        }

        /// <summary>Offset between the stored coordinates and world coordinates.</summary>
        public Vector3D GlobalOffset
        {
            get { return _globalOffset; }
            set
            {
                Vector3D old = _globalOffset;
                _globalOffset = value ?? new Vector3D(0, 0, 0);
                RaisePropertyChanged(GLOBAL_OFFSET, old, _globalOffset);
                foreach (GeometryNode n in GeometryNodeEnumerator.ToList())
                {
                    n.OnGraphGlobalOffsetChanged(this, new PropertyChangedExtendedEventArgs(GLOBAL_OFFSET, old, _globalOffset));
                }
            }
        }

        /// <summary>Sets the offset without raising change events (used while reading files).</summary>
        public void loadGlobalOffsetWithoutNotify(Vector3D offset)
        {
            _globalOffset = offset ?? new Vector3D(0, 0, 0);
        }

        /// <summary>The entity moved into world coordinates (a copy when clone is true).</summary>
        public Entity ApplyGlobalOffset(Entity ent, bool clone)
        {
            return moveEntity(ent, clone, 1.0);
        }

        /// <summary>The entity moved back from world coordinates (a copy when clone is true).</summary>
        public Entity RemoveGlobalOffset(Entity ent, bool clone)
        {
            return moveEntity(ent, clone, -1.0);
        }

        private Entity moveEntity(Entity ent, bool clone, double sign)
        {
            if (ent == null)
            {
                return null;
            }
            Entity e = clone ? (Entity)ent.Clone() : ent;
            if (_globalOffset.X != 0 || _globalOffset.Y != 0 || _globalOffset.Z != 0)
            {
                e.Translate(sign * _globalOffset.X, sign * _globalOffset.Y, sign * _globalOffset.Z);
            }
            return e;
        }

        /// <summary>Recomputes the load glyph scale from the greatest magnitude.</summary>
        public void computeScaleFactors(bool notify)
        {
            double max = Magnitudes.Count > 0 ? Magnitudes.Values.Max(v => Math.Abs(v)) : 0.0;
            LoadScaleFactor = max > 0 ? 1.0 / max : 1.0;
            if (notify)
            {
                RaisePropertyChanged("LoadScaleFactor");
            }
        }

        /// <summary>Asks the view to fit the model; the stand-in has no view.</summary>
        public void suggestZoomFit()
        {
        }

        /// <summary>Frees cached display geometry; the stand-in keeps none.</summary>
        public void release_nonpersistent_geometry_in_memory()
        {
        }

        #endregion

        /// <summary>The undoable action that deletes the given nodes.</summary>
        public virtual UndoableAction DeleteMultipleNodesAction(IReadOnlyList<CAD3DNode> nodes)
        {
            RFC.DeleteMultipleNodesAction action = new RFC.DeleteMultipleNodesAction(nodes, this);
            action.Setup();
            return action;
        }
    }
}
