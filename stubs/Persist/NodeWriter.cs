// Stand-in for the framework's writer of the model graph (namespace RFC): one serialized object per node.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC.IO;

namespace RFC
{
    /// <summary>
    /// Writes the model graph. The document's root object holds the header (whether geometries are
    /// kept in the archive database, the global offset x, y, z, then the UID of the external volume
    /// or the null marker) followed by one object per node, labelled with the node type. Framework
    /// node types are written here; derived writers add their own in WriteNode and walk the graph
    /// in WriteBody.
    /// <para>Layouts (NodeReader reads them back in the same order):</para>
    /// <list type="bullet">
    /// <item>common node data: UID, name, role, parent count and UIDs, child count and UIDs;</item>
    /// <item>common geometry data: common node data, original and clean entity, label (always the
    /// null marker), external-divided flag, count of (stage UID, property ID) pairs and the pairs,
    /// selected flag, sub-entity marker (-1);</item>
    /// <item>an entity is a database key (or the null marker) when geometries go to the database,
    /// otherwise the entity itself as written by EyeshotBinWriter.</item>
    /// </list>
    /// </summary>
    public abstract partial class NodeWriter
    {
        /// <summary>Root label used when a reader is given none.</summary>
        public const string MODEL_GRAPH_FILE_ROOT_LABEL = "MODEL_GRAPH";

        /// <summary>Root label of a geometry record in the archive database.</summary>
        public const string GEOMETRY_ROOT_LABEL = "GEOMETRY";

        /// <summary>Marker written in place of a missing property, label or entity.</summary>
        protected const string NullMarker = "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}";

        /// <summary>Tag written before the sub-entity indices of a boundary application.</summary>
        internal const string SubEntityIdxTagValue = "HasSubEntityPieceIdxs";

        protected CAD3DProject project;
        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shRootObject;
        protected SerialHierarchicalObjectElement _shCurrentNodeObject;

        private bool _useDatabase;
        private readonly Dictionary<string, Entity> _pendingGeometries = new Dictionary<string, Entity>();

        public NodeWriter(Project project_)
        {
            project = project_ as CAD3DProject;
        }

        /// <summary>Opens the document and writes the graph header.</summary>
        protected abstract void WriteHeader(Stream geometry_stream);

        /// <summary>Writes every node; runs as a long action (sender is the background worker).</summary>
        protected abstract void WriteBody(object sender, DoWorkEventArgs e);

        /// <summary>Writes the graph to a file, with the geometries inside the node data.</summary>
        public void SaveGeometryNodes(string geomFileName)
        {
            using (FileStream stream = File.Create(geomFileName))
            {
                SaveGeometryNodes(stream, false);
            }
        }

        /// <summary>
        /// Writes the graph to the stream (left open). With use_database the node data only names the
        /// geometries, which save_geometries_in_database then stores.
        /// </summary>
        public void SaveGeometryNodes(Stream stream, bool use_database)
        {
            _useDatabase = use_database;
            _pendingGeometries.Clear();
            WriteHeader(stream);
            project.LongActionHandler.SetupLongAction("Writing geometry nodes", false);
            project.LongActionHandler.DoLongAction(WriteBody, null);
            _shDoc.endSave(true);
        }

        /// <summary>Stores the geometries named by the last SaveGeometryNodes(stream, true) in the database.</summary>
        public void save_geometries_in_database(ArchiveDatabase database)
        {
            database.clear();
            foreach (KeyValuePair<string, Entity> geometry in _pendingGeometries)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    SerialHierarchicalDocumentWithMetadata doc = new SerialHierarchicalDocumentWithMetadata();
                    string log = null;
                    SerialHierarchicalObjectElement root = doc.beginSave(memory, GEOMETRY_ROOT_LABEL, ref log);
                    new EyeshotBinWriter(doc, root, project as ICAD3DProject).WriteElements(new Entity[] { geometry.Value });
                    doc.endSave(true);
                    using (Stream target = database.serialize_overwrite(geometry.Key))
                    {
                        memory.Position = 0;
                        memory.CopyTo(target);
                    }
                }
            }
            _pendingGeometries.Clear();
        }

        /// <summary>Opens the document with the given root label and writes the graph header.</summary>
        protected void WriteHeaderWithRootLabel(Stream geometry_stream, string rootLabel)
        {
            _shDoc = new SerialHierarchicalDocumentWithMetadata();
            string log = null;
            _shRootObject = _shDoc.beginSave(geometry_stream, rootLabel, ref log);
            _shRootObject.Write(_useDatabase);
            Vector3D offset = project.GeomGraph.GlobalOffset;
            _shRootObject.Write(offset.X);
            _shRootObject.Write(offset.Y);
            _shRootObject.Write(offset.Z);
            _shRootObject.Write(project.GeomGraph.External == null ? NullMarker : project.GeomGraph.External.UID);
        }

        /// <summary>
        /// Writes the data of a framework node type into _shCurrentNodeObject. Returns false when the
        /// type is not one the base writer handles.
        /// </summary>
        protected virtual bool WriteNode(string nodeType, CAD3DNode node)
        {
            if (node == null)
            {
                return false;
            }
            switch (nodeType.Substring(nodeType.LastIndexOf('.') + 1))
            {
                case "PrimitiveGeomNode":
                case "DerivedGeometryNode":
                case "SplittedGeometryNode":
                case "WaterSurfaceGeometryNode":
                case "WaterSurfaceByLocationNode":
                    CreateCommonGeometryNodeData(node as GeometryNode);
                    return true;
                case "BoundaryApplicationGeometryNode":
                    CreateBoundaryApplicationGeometryNode(node as GeometryNode);
                    return true;
                case "PredividedExternalPieceNode":
                    PredividedExternalPieceNode piece = node as PredividedExternalPieceNode;
                    CreateCommonGeometryNodeData(piece);
                    _shCurrentNodeObject.Write(piece.Volume);
                    _shCurrentNodeObject.Write("");
                    return true;
                case "PropertyApplicatorNode":
                    CreatePropertyApplicatorNode(node as PropertyApplicatorNode);
                    return true;
                case "WaterSurfaceOperationNode":
                    WaterSurfaceOperationNode water = node as WaterSurfaceOperationNode;
                    CreateCommonNodeData(water);
                    _shCurrentNodeObject.Write(water.WaterSurfaceProperty == null ? NullMarker : water.WaterSurfaceProperty.ID);
                    _shCurrentNodeObject.Write(water.IsParentDeletable);
                    return true;
                case "SectionPlaneNode":
                    CreateSectionPlaneNode(node as SectionPlaneNode);
                    return true;
                case "ExternalSplitterNode":
                case "ExternalPresplittedNode":
                case "UnionNode":
                case "DifferenceNode":
                case "IntersectionNode":
                case "SplitterNode":
                    CreateCommonNodeData(node);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Writes the common data and the plane of a section plane node.</summary>
        protected virtual void CreateSectionPlaneNode(SectionPlaneNode section_plane_node)
        {
            CreateCommonNodeData(section_plane_node);
            SectionPlaneNodeData data = section_plane_node.section_data;
            _shCurrentNodeObject.Write(data.display_name ?? "");
            _shCurrentNodeObject.Write(data.color.R);
            _shCurrentNodeObject.Write(data.color.G);
            _shCurrentNodeObject.Write(data.color.B);
            _shCurrentNodeObject.Write(data.x);
            _shCurrentNodeObject.Write(data.y);
            _shCurrentNodeObject.Write(data.strike_degrees);
        }

        /// <summary>UID, name, role, then the counted parent UIDs and child UIDs.</summary>
        protected void CreateCommonNodeData(CAD3DNode n)
        {
            _shCurrentNodeObject.Write(n.UID);
            _shCurrentNodeObject.Write(n.Name ?? "");
            _shCurrentNodeObject.Write(n.Role ?? "");
            List<CAD3DNode> parents = n.Parents.Where(p => p != null).ToList();
            _shCurrentNodeObject.Write(parents.Count);
            foreach (CAD3DNode p in parents)
            {
                _shCurrentNodeObject.Write(p.UID);
            }
            List<CAD3DNode> children = n.Children.Where(c => c != null).ToList();
            _shCurrentNodeObject.Write(children.Count);
            foreach (CAD3DNode c in children)
            {
                _shCurrentNodeObject.Write(c.UID);
            }
        }

        /// <summary>Common node data, both entities, then the geometry node's settings.</summary>
        protected void CreateCommonGeometryNodeData(GeometryNode n)
        {
            CreateCommonNodeData(n);
            WriteEntity(n.OriginalEntity, n.UID + ".original");
            WriteEntity(n.CleanEntity, n.UID + ".clean");
            WriteGeometrySettings(n);
            _shCurrentNodeObject.Write(-1);
        }

        /// <summary>The common geometry data of a node whose entities are not stored.</summary>
        protected void CreateNoEntityGeometryNodeData(GeometryNode n)
        {
            CreateCommonNodeData(n);
            WriteGeometrySettings(n);
        }

        /// <summary>Common geometry data, the entity level applied on, then the tagged sub-entity indices.</summary>
        protected void CreateBoundaryApplicationGeometryNode(GeometryNode n)
        {
            CreateCommonGeometryNodeData(n);
            BoundaryApplicationGeometryNode b = n as BoundaryApplicationGeometryNode;
            _shCurrentNodeObject.Write(b == null ? 0 : (int)b.AppliedOn);
            List<int> idx = b == null || b.SubEntityPieceIdx == null ? new List<int>() : b.SubEntityPieceIdx.ToList();
            _shCurrentNodeObject.Write(SubEntityIdxTagValue);
            _shCurrentNodeObject.Write(idx.Count);
            foreach (int i in idx)
            {
                _shCurrentNodeObject.Write(i);
            }
        }

        /// <summary>
        /// Common node data, the counted sub-entity pieces (owner UID, entity, level, index), the
        /// applied property ID and the installation and removal stage UIDs.
        /// </summary>
        protected void CreatePropertyApplicatorNode(PropertyApplicatorNode n)
        {
            CreateCommonNodeData(n);
            List<EntityPiece> pieces = n.SubEntityPieces ?? new List<EntityPiece>();
            _shCurrentNodeObject.Write(pieces.Count);
            foreach (EntityPiece piece in pieces)
            {
                _shCurrentNodeObject.Write(piece.Node == null ? "" : piece.Node.UID);
                new EyeshotBinWriter(_shDoc, _shCurrentNodeObject, project as ICAD3DProject).WriteElements(new Entity[] { piece.Entity });
                _shCurrentNodeObject.Write((int)piece.EntityLevel);
                _shCurrentNodeObject.Write(piece.Index);
            }
            _shCurrentNodeObject.Write(n.AppliedProperty == null ? NullMarker : n.AppliedProperty.ID);
            _shCurrentNodeObject.Write(n.Duration == null || n.Duration.InstallationStage == null ? Stage.BEFORE_FIRST.UID : n.Duration.InstallationStage.UID);
            _shCurrentNodeObject.Write(n.Duration == null || n.Duration.RemovalStage == null ? Stage.AFTER_LAST.UID : n.Duration.RemovalStage.UID);
        }

        /// <summary>A property applicator followed by the load application parameters.</summary>
        protected void CreateLoadOperationNode(LoadOperationNode n)
        {
            CreatePropertyApplicatorNode(n);
            if (n.bc_application_parameters == null)
            {
                n.bc_application_parameters = new BCApplicationWizardParameters();
                n.bc_application_parameters.mode = BCGeometryApplicationMode.ExistingGeometry;
            }
            n.bc_application_parameters.Write(_shCurrentNodeObject);
        }

        protected void CreateLoadGeometryNode(LoadGeometryNode n)
        {
            CreateBoundaryApplicationGeometryNode(n);
        }

        protected void CreateBoreholeApplicationNode(BoreholeApplicationNode n)
        {
            CreateCommonNodeData(n);
        }

        /// <summary>Common node data, the external-divided and selected flags, then the borehole property ID.</summary>
        protected void CreateBoreholeNode(BoreholeNode n)
        {
            CreateCommonNodeData(n);
            _shCurrentNodeObject.Write(CAD3DGraph.GetIsExternalDivided(n));
            _shCurrentNodeObject.Write(n.IsSelected);
            _shCurrentNodeObject.Write(n.BoreholeProperty == null ? NullMarker : n.BoreholeProperty.ID);
        }

        /// <summary>Common node data, then the ID of the section's data.</summary>
        protected void CreateSectionNode(SectionNode n)
        {
            CreateCommonNodeData(n);
            _shCurrentNodeObject.Write(n.SectionData == null ? NullMarker : n.SectionData.ID);
        }

        /// <summary>Common node data, then the counted IDs of the sections' data.</summary>
        protected void CreateMultiSectionOperationNode(MultiSectionOperationNode n)
        {
            CreateCommonNodeData(n);
            List<SingleSectionData> sections = n.Sections == null ? new List<SingleSectionData>() : n.Sections.Where(s => s != null).ToList();
            _shCurrentNodeObject.Write(sections.Count);
            foreach (SingleSectionData s in sections)
            {
                _shCurrentNodeObject.Write(s.ID);
            }
        }

        private void WriteGeometrySettings(GeometryNode n)
        {
            _shCurrentNodeObject.Write(NullMarker);
            _shCurrentNodeObject.Write(CAD3DGraph.GetIsExternalDivided(n));
            List<Tuple<string, string>> applied = new List<Tuple<string, string>>();
            IStagedProject staged = project as IStagedProject;
            if (staged != null)
            {
                foreach (Stage stage in staged.Stages)
                {
                    if (n.AppliedProperties.TryGetValue(stage, out PropertyData property))
                    {
                        applied.Add(Tuple.Create(stage.UID, property == null ? NullMarker : property.ID));
                    }
                }
            }
            _shCurrentNodeObject.Write(applied.Count);
            foreach (Tuple<string, string> pair in applied)
            {
                _shCurrentNodeObject.Write(pair.Item1);
                _shCurrentNodeObject.Write(pair.Item2);
            }
            _shCurrentNodeObject.Write(n.IsSelected);
        }

        private void WriteEntity(Entity entity, string key)
        {
            if (!_useDatabase)
            {
                new EyeshotBinWriter(_shDoc, _shCurrentNodeObject, project as ICAD3DProject).WriteElements(new Entity[] { entity });
                return;
            }
            if (entity == null)
            {
                _shCurrentNodeObject.Write(NullMarker);
                return;
            }
            _shCurrentNodeObject.Write(key);
            _pendingGeometries[key] = entity;
        }
    }
}
