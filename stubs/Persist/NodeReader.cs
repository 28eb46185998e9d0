// Stand-in for the framework's reader of the model graph (namespace RFC): rebuilds the nodes saved by NodeWriter.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC.IO;

namespace RFC
{
    /// <summary>Arguments of a geometry node read.</summary>
    public partial class GeometryNodesReadArgs
    {
        /// <summary>Number of node objects read so far.</summary>
        public int numNodes;
    }

    /// <summary>
    /// Reads the model graph written by NodeWriter (see its layouts): the header, then one object
    /// per node, labelled with the node type. Framework node types are rebuilt here; derived
    /// readers add their own types in ReadNode. Nodes are linked once all are read.
    /// </summary>
    public abstract partial class NodeReader
    {
        /// <summary>Marker written in place of a missing property, label or entity.</summary>
        protected const string NullMarker = "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}";

        /// <summary>Extra results of a read that a caller may ask for after ReadGeometryNodes.</summary>
        public class SupplementaryData
        {
            /// <summary>The messages logged during the read.</summary>
            public List<string> LogMessages = new List<string>();
        }

        protected Project project;
        protected ICAD3DProject cad_project;
        protected IStagedProject staged_project;
        protected StageList stages = new StageList();
        protected PropertyList propertyData = new PropertyList();
        protected IDNodeMap nodes = new IDNodeMap();

        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shRootObject;
        protected SerialHierarchicalObjectElement _shCurrentNodeObject;

        private readonly List<string> _logMessages = new List<string>();
        private readonly List<Tuple<CAD3DNode, List<string>, List<string>>> _parentsChildren = new List<Tuple<CAD3DNode, List<string>, List<string>>>();
        private bool _useDatabase;

        public NodeReader(Project project_)
        {
            project = project_;
            cad_project = project_ as ICAD3DProject;
            staged_project = project_ as IStagedProject;
        }

        /// <summary>Where the geometries of an archive are kept.</summary>
        public ArchiveDatabase geometry_database { get; set; }

        /// <summary>When set, nodes are rebuilt without loading their entities.</summary>
        public bool OnlyLoadNodeMetaData { get; set; }

        /// <summary>Reads the graph from a file written by NodeWriter.SaveGeometryNodes(string).</summary>
        public bool ReadGeometryNodes(string geomFileName, out string log)
        {
            if (geomFileName == null || !File.Exists(geomFileName))
            {
                log = "Could not open geometry definition file \"" + geomFileName + "\"";
                return false;
            }
            using (FileStream stream = File.OpenRead(geomFileName))
            {
                return ReadGeometryNodes(stream, out log);
            }
        }

        /// <summary>Copies what the last read collected into data.</summary>
        public void getSupplementaryData(SupplementaryData data)
        {
            data.LogMessages.AddRange(_logMessages);
        }

        protected void addLogMessageIfNotAlreadyPresent(string message)
        {
            if (!_logMessages.Contains(message))
            {
                _logMessages.Add(message);
            }
        }

        /// <summary>Restores the links that depend on boundary-condition settings after the graph is linked.</summary>
        protected abstract void UpdateBCConnections(ICAD3DProject project);

        /// <summary>Reads a section plane node.</summary>
        protected abstract CAD3DNode LoadSectionPlaneNode(out List<string> parents, out List<string> children);

        /// <summary>Creates the section node for the given section data.</summary>
        protected abstract CAD3DNode InstantiateSectionNode(string UID, string name, SingleSectionData singleSectionData);

        /// <summary>Creates the operation node that joins the given sections.</summary>
        protected abstract CAD3DNode InstantiateMultiSectionOperationNode(string UID, string name, IList<SingleSectionData> lstChildren);

        /// <summary>Opens the document and its root object; a null label means the framework's default label.</summary>
        protected virtual void ReadHeader(Stream stream, string rootLabel, out string log)
        {
            if (rootLabel == null)
            {
                rootLabel = NodeWriter.MODEL_GRAPH_FILE_ROOT_LABEL;
            }
            _shDoc = new SerialHierarchicalDocumentWithMetadata();
            _shRootObject = _shDoc.beginLoad(stream, rootLabel, out log);
        }

        /// <summary>Reads the whole graph from the stream, adds the nodes to the graph and links them.</summary>
        public bool ReadGeometryNodes(Stream stream, out string log)
        {
            _logMessages.Clear();
            _parentsChildren.Clear();
            nodes = new IDNodeMap();
            stages = new StageList();
            propertyData = new PropertyList();
            foreach (Stage s in staged_project.Stages)
            {
                stages.Add(s);
            }
            foreach (PropertyData pd in cad_project.PropertyLibrary)
            {
                propertyData.Add(pd);
                // A multi-section's child sections are kept in it, not in the library.
                foreach (SingleSectionData child in (pd as MultiSectionData)?.Sections ?? new List<SingleSectionData>())
                {
                    propertyData.Add(child);
                }
            }
            if (project is CAD3DProject excavating)
            {
                propertyData.Add(excavating.ExcavatedMaterialOb());
            }

            ReadHeader(stream, null, out log);
            if (_shRootObject == null)
            {
                log = string.IsNullOrEmpty(log) ? "The geometry data is not a model graph." : log;
                return false;
            }
            try
            {
                _useDatabase = _shRootObject.ReadBoolean();
                double x = _shRootObject.ReadDouble();
                double y = _shRootObject.ReadDouble();
                double z = _shRootObject.ReadDouble();
                cad_project.GeomGraph.loadGlobalOffsetWithoutNotify(new Vector3D(x, y, z));
                string externalUID = _shRootObject.ReadString();

                GeometryNodesReadArgs args = new GeometryNodesReadArgs();
                while (!_shRootObject.getIsEndOfObject())
                {
                    _shCurrentNodeObject = _shRootObject.ReadObjectElement();
                    args.numNodes++;
                    ReadNode(_shCurrentNodeObject.Label, out CAD3DNode node, out bool skipNode, out List<string> parents, out List<string> children, args);
                    if (!skipNode && node != null)
                    {
                        nodes.Add(node);
                        _parentsChildren.Add(Tuple.Create(node, parents ?? new List<string>(), children ?? new List<string>()));
                    }
                    project.LongActionHandler.KeepAlive(1000);
                }
                _shDoc.endLoad(false);
                _shCurrentNodeObject = null;

                LinkNodes();
                if (nodes.Contains(externalUID))
                {
                    cad_project.GeomGraph.setExternal(nodes[externalUID] as GeometryNode);
                }
                UpdateBCConnections(cad_project);
            }
            catch (Exception e)
            {
                log = "Could not read the geometry nodes: " + e.Message;
                return false;
            }
            log = _logMessages.Count == 0 ? null : string.Join(Environment.NewLine, _logMessages);
            return true;
        }

        private void LinkNodes()
        {
            foreach (Tuple<CAD3DNode, List<string>, List<string>> family in _parentsChildren)
            {
                CAD3DNode node = family.Item1;
                foreach (string id in family.Item2)
                {
                    if (nodes.Contains(id) && !node.Parents.Any(p => p != null && p.UID == id))
                    {
                        node.addParent(nodes[id]);
                    }
                }
                foreach (string id in family.Item3)
                {
                    if (nodes.Contains(id) && !node.Children.Any(c => c != null && c.UID == id))
                    {
                        node.addChild(nodes[id]);
                    }
                }
                if (!cad_project.GeomGraph.Nodes.Contains(node))
                {
                    cad_project.GeomGraph.addExistingConnectedNode(node);
                }
            }
            cad_project.GeomGraph.computeBoundingBox();
        }

        /// <summary>
        /// Rebuilds one node of a framework type from _shCurrentNodeObject. Returns false when the
        /// type is not one the base reader handles.
        /// </summary>
        protected virtual bool ReadNode(string nodeType, out CAD3DNode newn, out bool skipNode, out List<string> parents, out List<string> children, GeometryNodesReadArgs readArgs)
        {
            newn = null;
            skipNode = false;
            parents = new List<string>();
            children = new List<string>();
            string uid, name, role;
            Entity orig, clean;
            LabelModel label;
            bool divided, selected;
            List<Tuple<string, string>> applied;
            SubEntityList sub;
            CAD3DGraph graph = cad_project.GeomGraph;
            switch (nodeType.Substring(nodeType.LastIndexOf('.') + 1))
            {
                case "PrimitiveGeomNode":
                    LoadCommonGeometryNodeData(out uid, out name, out role, out parents, out children, out orig, out clean, out label, out divided, out applied, out selected, out sub);
                    newn = SetupGeometryNode(new PrimitiveGeomNode(uid, name, orig, clean, label, graph, RequiresSubEntities(clean), true, null), clean, role, divided, applied, selected);
                    return true;
                case "DerivedGeometryNode":
                    LoadCommonGeometryNodeData(out uid, out name, out role, out parents, out children, out orig, out clean, out label, out divided, out applied, out selected, out sub);
                    newn = SetupGeometryNode(new DerivedGeometryNode(uid, name, orig, clean, label, null, graph, RequiresSubEntities(clean), true), clean, role, divided, applied, selected);
                    return true;
                case "SplittedGeometryNode":
                    LoadCommonGeometryNodeData(out uid, out name, out role, out parents, out children, out orig, out clean, out label, out divided, out applied, out selected, out sub);
                    newn = SetupGeometryNode(new SplittedGeometryNode(uid, name, orig, clean, label, null, graph, true, 0), clean, role, divided, applied, selected);
                    return true;
                case "WaterSurfaceGeometryNode":
                    LoadCommonGeometryNodeData(out uid, out name, out role, out parents, out children, out orig, out clean, out label, out divided, out applied, out selected, out sub);
                    newn = SetupGeometryNode(new WaterSurfaceGeometryNode(uid, name, orig, clean, label, null, graph, true), clean, role, divided, applied, selected);
                    return true;
                case "WaterSurfaceByLocationNode":
                    LoadCommonGeometryNodeData(out uid, out name, out role, out parents, out children, out orig, out clean, out label, out divided, out applied, out selected, out sub);
                    newn = SetupGeometryNode(new WaterSurfaceByLocationNode(uid, name, orig, clean, label, graph, true), clean, role, divided, applied, selected);
                    return true;
                case "BoundaryApplicationGeometryNode":
                    LoadCommonBoundaryApplicationGeometryNodeData(out uid, out name, out role, out parents, out children, out orig, out clean, out label, out divided, out applied, out selected, out sub, out EntityLevel appliedOn, out List<int> idx);
                    newn = SetupGeometryNode(new BoundaryApplicationGeometryNode(uid, name, orig, clean, appliedOn, idx, label, graph, false, true), clean, role, divided, applied, selected);
                    return true;
                case "PropertyApplicatorNode":
                    newn = LoadPropertyApplicatorNode(out parents, out children);
                    return true;
                case "WaterSurfaceOperationNode":
                    LoadCommonNodeData(out uid, out name, out role, out parents, out children);
                    WaterSurfaceData water = propertyData[_shCurrentNodeObject.ReadString()] as WaterSurfaceData;
                    bool deletable = _shCurrentNodeObject.ReadBoolean();
                    newn = new WaterSurfaceOperationNode(uid, name, water, graph, deletable);
                    newn.Role = role;
                    return true;
                case "SectionPlaneNode":
                    newn = LoadSectionPlaneNode(out parents, out children);
                    return true;
                case "UnionNode":
                    LoadCommonNodeData(out uid, out name, out role, out parents, out children);
                    newn = new UnionNode(uid, name, null, graph, null, null);
                    newn.Role = role;
                    return true;
                case "DifferenceNode":
                    LoadCommonNodeData(out uid, out name, out role, out parents, out children);
                    newn = new DifferenceNode(uid, name, null, null, false, graph, null, null);
                    newn.Role = role;
                    return true;
                case "IntersectionNode":
                    LoadCommonNodeData(out uid, out name, out role, out parents, out children);
                    newn = new IntersectionNode(uid, name, null, null, graph, null, null);
                    newn.Role = role;
                    return true;
                case "SplitterNode":
                    LoadCommonNodeData(out uid, out name, out role, out parents, out children);
                    newn = new SplitterNode(uid, name, null, null, graph, null, null);
                    newn.Role = role;
                    return true;
                default:
                    return false;
            }
        }

        private static bool RequiresSubEntities(Entity clean)
        {
            return clean is IFace || clean is LinearPath;
        }

        private GeometryNode SetupGeometryNode(GeometryNode n, Entity clean, string role, bool divided, List<Tuple<string, string>> applied, bool selected)
        {
            GeometryNode.SetEntityData(clean, n);
            CAD3DGraph.SetIsExternalDivided(n, divided);
            n.Role = role;
            ApplyProperties(n, applied);
            n.IsSelected = selected;
            return n;
        }

        private void ApplyProperties(GeometryNode n, List<Tuple<string, string>> applied)
        {
            foreach (Tuple<string, string> pair in applied)
            {
                if (stages.Contains(pair.Item1))
                {
                    n.ApplyProperty(stages[pair.Item1], pair.Item2 == NullMarker ? null : propertyData[pair.Item2]);
                }
            }
        }

        /// <summary>UID, name, role, then the counted parent UIDs and child UIDs.</summary>
        protected void LoadCommonNodeData(out string UID, out string Name, out string Role, out List<string> parents, out List<string> children)
        {
            UID = _shCurrentNodeObject.ReadString();
            Name = _shCurrentNodeObject.ReadString();
            Role = _shCurrentNodeObject.ReadString();
            int numParents = _shCurrentNodeObject.ReadInt32();
            parents = new List<string>(numParents);
            for (int i = 0; i < numParents; i++)
            {
                parents.Add(_shCurrentNodeObject.ReadString());
            }
            int numChildren = _shCurrentNodeObject.ReadInt32();
            children = new List<string>(numChildren);
            for (int i = 0; i < numChildren; i++)
            {
                children.Add(_shCurrentNodeObject.ReadString());
            }
        }

        /// <summary>Common node data, both entities, then the geometry node's settings; no sub-entity data is kept.</summary>
        protected void LoadCommonGeometryNodeData(out string UID, out string Name, out string Role, out List<string> parents, out List<string> children,
            out Entity origEntity, out Entity cleanEntity, out LabelModel label, out bool isExternalDivided,
            out List<Tuple<string, string>> appliedProperties, out bool isSelected, out SubEntityList subEntityList)
        {
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);
            origEntity = ReadEntity();
            cleanEntity = ReadEntity();
            ReadGeometrySettings(out label, out isExternalDivided, out appliedProperties, out isSelected);
            _shCurrentNodeObject.ReadInt32();
            subEntityList = null;
        }

        /// <summary>The common geometry data followed by the stored volume.</summary>
        protected void LoadCommonGeometryNodeData(out string UID, out string Name, out string Role, out List<string> parents, out List<string> children,
            out Entity origEntity, out Entity cleanEntity, out LabelModel label, out bool isExternalDivided,
            out List<Tuple<string, string>> appliedProperties, out bool isSelected, out SubEntityList subEntityList, out double volume)
        {
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);
            volume = _shCurrentNodeObject.ReadDouble();
        }

        /// <summary>The common geometry data of a node whose entities are not stored; both entities are null.</summary>
        protected void LoadNoEntityCommonGeometryNodeData(out string UID, out string Name, out string Role, out List<string> parents, out List<string> children,
            out Entity origEntity, out Entity cleanEntity, out LabelModel label, out bool isExternalDivided,
            out List<Tuple<string, string>> appliedProperties, out bool isSelected, out SubEntityList subEntityList)
        {
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);
            origEntity = null;
            cleanEntity = null;
            ReadGeometrySettings(out label, out isExternalDivided, out appliedProperties, out isSelected);
            subEntityList = null;
        }

        /// <summary>Common geometry data, the entity level applied on, then the tagged sub-entity indices.</summary>
        protected void LoadCommonBoundaryApplicationGeometryNodeData(out string UID, out string Name, out string Role, out List<string> parents, out List<string> children,
            out Entity origEntity, out Entity cleanEntity, out LabelModel label, out bool isExternalDivided,
            out List<Tuple<string, string>> appliedProperties, out bool isSelected, out SubEntityList subEntityList,
            out EntityLevel appliedOn, out List<int> subEntitiesIdx)
        {
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);
            appliedOn = (EntityLevel)_shCurrentNodeObject.ReadInt32();
            subEntitiesIdx = new List<int>();
            if (_shCurrentNodeObject.ReadString() == NodeWriter.SubEntityIdxTagValue)
            {
                int count = _shCurrentNodeObject.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    subEntitiesIdx.Add(_shCurrentNodeObject.ReadInt32());
                }
            }
        }

        /// <summary>Reads a property applicator: its pieces, applied property and duration.</summary>
        protected CAD3DNode LoadPropertyApplicatorNode(out List<string> parents, out List<string> children)
        {
            LoadCommonNodeData(out string uid, out string name, out string role, out parents, out children);
            int count = _shCurrentNodeObject.ReadInt32();
            List<EntityPiece> pieces = new List<EntityPiece>(count);
            for (int i = 0; i < count; i++)
            {
                string ownerId = _shCurrentNodeObject.ReadString();
                Entity entity = new EyeshotBinReader(_shDoc, _shCurrentNodeObject).LoadElements()[0];
                EntityLevel level = (EntityLevel)_shCurrentNodeObject.ReadInt32();
                int index = _shCurrentNodeObject.ReadInt32();
                pieces.Add(new EntityPiece(nodes[ownerId] as GeometryNode, entity, level, index));
            }
            PropertyData applied = propertyData[_shCurrentNodeObject.ReadString()];
            BoundaryApplicationDuration duration = new BoundaryApplicationDuration();
            string installation = _shCurrentNodeObject.ReadString();
            string removal = _shCurrentNodeObject.ReadString();
            duration.InstallationStage = installation == Stage.BEFORE_FIRST.UID ? Stage.BEFORE_FIRST : stages[installation];
            duration.RemovalStage = removal == Stage.AFTER_LAST.UID ? Stage.AFTER_LAST : stages[removal];
            PropertyApplicatorNode n = new PropertyApplicatorNode(uid, name, new List<GeometryNode>(), pieces, applied, duration, cad_project.GeomGraph);
            n.Role = role;
            return n;
        }

        /// <summary>Reads a load operation: a property applicator followed by the load application parameters.</summary>
        protected CAD3DNode LoadLoadOperationNode(ref List<string> parents, ref List<string> children)
        {
            PropertyApplicatorNode n = LoadPropertyApplicatorNode(out parents, out children) as PropertyApplicatorNode;
            LoadOperationNode load = new LoadOperationNode(n.UID, n.Name, new List<GeometryNode>(), n.SubEntityPieces, n.AppliedProperty, n.Duration, n.GeomGraph, null, null, null);
            load.Role = n.Role;
            load.bc_application_parameters = new BCApplicationWizardParameters();
            load.bc_application_parameters.Read(_shCurrentNodeObject);
            return load;
        }

        protected CAD3DNode LoadLoadGeometryNode(ref List<string> parents, ref List<string> children)
        {
            LoadCommonBoundaryApplicationGeometryNodeData(out string uid, out string name, out string role, out parents, out children, out Entity orig, out Entity clean,
                out LabelModel label, out bool divided, out List<Tuple<string, string>> applied, out bool selected, out SubEntityList sub, out EntityLevel appliedOn, out List<int> idx);
            return SetupGeometryNode(new LoadGeometryNode(uid, name, orig, clean, appliedOn, idx, label, cad_project.GeomGraph, true), clean, role, divided, applied, selected);
        }

        /// <summary>Reads a section node and lets InstantiateSectionNode build it from its section data.</summary>
        protected CAD3DNode LoadSectionNode(ref List<string> parents, ref List<string> children)
        {
            LoadCommonNodeData(out string uid, out string name, out string role, out parents, out children);
            SingleSectionData data = propertyData[_shCurrentNodeObject.ReadString()] as SingleSectionData;
            CAD3DNode n = InstantiateSectionNode(uid, name, data);
            n.Role = role;
            return n;
        }

        /// <summary>Reads a multi-section operation and lets InstantiateMultiSectionOperationNode build it.</summary>
        protected CAD3DNode LoadMultiSectionOperationNode(ref List<string> parents, ref List<string> children)
        {
            LoadCommonNodeData(out string uid, out string name, out string role, out parents, out children);
            int count = _shCurrentNodeObject.ReadInt32();
            List<SingleSectionData> sections = new List<SingleSectionData>(count);
            for (int i = 0; i < count; i++)
            {
                SingleSectionData data = propertyData[_shCurrentNodeObject.ReadString()] as SingleSectionData;
                if (data != null)
                {
                    sections.Add(data);
                }
            }
            CAD3DNode n = InstantiateMultiSectionOperationNode(uid, name, sections);
            n.Role = role;
            return n;
        }

        /// <summary>
        /// Imported bolt geometry has no node type in this model, so none is ever written; a stored
        /// record is read as common geometry data and dropped.
        /// </summary>
        protected CAD3DNode LoadImportedBoltGeometryNode(ref List<string> parents, ref List<string> children, IEnumerable boltLibrary)
        {
            LoadCommonGeometryNodeData(out string uid, out string name, out string role, out parents, out children, out Entity orig, out Entity clean,
                out LabelModel label, out bool divided, out List<Tuple<string, string>> applied, out bool selected, out SubEntityList sub);
            addLogMessageIfNotAlreadyPresent("Imported bolt geometry \"" + name + "\" was not loaded.");
            return null;
        }

        private void ReadGeometrySettings(out LabelModel label, out bool isExternalDivided, out List<Tuple<string, string>> appliedProperties, out bool isSelected)
        {
            _shCurrentNodeObject.ReadString();
            label = null;
            isExternalDivided = _shCurrentNodeObject.ReadBoolean();
            int count = _shCurrentNodeObject.ReadInt32();
            appliedProperties = new List<Tuple<string, string>>(count);
            for (int i = 0; i < count; i++)
            {
                string stage = _shCurrentNodeObject.ReadString();
                string property = _shCurrentNodeObject.ReadString();
                appliedProperties.Add(Tuple.Create(stage, property));
            }
            isSelected = _shCurrentNodeObject.ReadBoolean();
        }

        private Entity ReadEntity()
        {
            if (!_useDatabase)
            {
                return new EyeshotBinReader(_shDoc, _shCurrentNodeObject).LoadElements()[0];
            }
            string key = _shCurrentNodeObject.ReadString();
            if (key == NullMarker || OnlyLoadNodeMetaData || geometry_database == null || !geometry_database.contains(key))
            {
                return null;
            }
            using (Stream stream = geometry_database.deserialize(key))
            {
                SerialHierarchicalDocumentWithMetadata doc = new SerialHierarchicalDocumentWithMetadata();
                SerialHierarchicalObjectElement root = doc.beginLoad(stream, NodeWriter.GEOMETRY_ROOT_LABEL, out string log);
                Entity entity = new EyeshotBinReader(doc, root).LoadElements()[0];
                doc.endLoad(false);
                return entity;
            }
        }
    }
}
