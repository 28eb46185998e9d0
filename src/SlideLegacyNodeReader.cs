/*
 * Rebuilds a project's geometry graph from a legacy binary node file. ReadGeometryNodes reads a
 * header, then runs read_geometry_nodes_in_bk as a long action, which reads one tagged record per
 * node from the shared reader and dispatches on the tag to a Load method. Each Load method reads
 * common fields through the LoadCommon helpers, then its own fields in stream order, and builds
 * the node on the GUI thread. Links are kept as ID lists, and sub-entity pieces as PieceData,
 * until every node exists; LoadParentsChildren then resolves them on the GUI thread and computes
 * the graph's bounding box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using System.IO;
using devDept.Eyeshot.Entities;
using RFC;
using System.ComponentModel;
using System.Xml.Linq;
using System.IO.Compression;
using AlphaFS = Alphaleonis.Win32.Filesystem;

namespace Slide3
{
    /// <summary>
    /// Reads a whole legacy node file in one pass. An instance collects state across calls: nodes
    /// read so far, their pending links, and sub-entity pieces. Call ReadGeometryNodes once per
    /// file; a second call would append to the same collections.
    /// </summary>
    public class SlideLegacyNodeReader
    {
        /// <summary>
        /// Unresolved sub-entity piece of a SubEntityTransformationNode. The owning node is known
        /// only by ID at read time, so the piece waits here until LoadParentsChildren can look that
        /// node up and build an RFC.EntityPiece.
        /// </summary>
        class PieceData
        {
            /// <summary>
            /// UID of the geometry node that owns the piece. It is resolved through nodes once all
            /// records have been read.
            /// </summary>
            public string SuperEntityID;
            /// <summary>
            /// Piece geometry as read by LegacyEyeshotBinReader.
            /// </summary>
            public Entity Piece;
            /// <summary>
            /// Level of the piece, read as an int and cast to EntityLevel.
            /// </summary>
            public EntityLevel Level;
        }
        /// <summary>
        /// Same object as cad_project and staged_project, seen through different interfaces; the
        /// constructor fills those two by casting this one.
        /// </summary>
        protected Project project;
        protected ICAD3DProject cad_project;
        protected IStagedProject staged_project;

        /// <summary>
        /// Stages copied from the project so stored stage UIDs can be checked with Contains and
        /// resolved with the indexer.
        /// </summary>
        private StageList stages = new StageList();
        /// <summary>
        /// Property library copied from the project. Property UIDs stored in the file are resolved
        /// against it.
        /// </summary>
        private PropertyList propertyData = new PropertyList();
        /// <summary>
        /// Every node built so far, keyed by UID. Later records use it to look up earlier ones, and
        /// LoadParentsChildren uses it to resolve links by ID.
        /// </summary>
        private IDNodeMap nodes = new IDNodeMap();
        /// <summary>
        /// Sub-entity pieces keyed by the UID of the SubEntityTransformationNode that read them.
        /// They are applied only after every node exists, because a piece may name an owner that
        /// appears later in the file.
        /// </summary>
        Dictionary<string, List<PieceData>> operationPieces = new Dictionary<string, List<PieceData>>();
        /// <summary>
        /// One entry per node that was read: the node, its parent UIDs and its child UIDs.
        /// LoadParentsChildren consumes the list after the whole file has been read, because links
        /// may point forward.
        /// </summary>
        List<Tuple<CAD3DNode, List<string>, List<string>>> parentsChildren = new List<Tuple<CAD3DNode, List<string>, List<string>>>();

        /// <summary>
        /// The project must implement both IStagedProject and ICAD3DProject. The casts are
        /// dereferenced right away, so a project missing either interface fails here with a
        /// NullReferenceException.
        /// </summary>
        public SlideLegacyNodeReader(Project project_, double version_)
        {
            this.project = project_;
            version = version_;
            // Both casts use `as`, which yields null instead of throwing when the interface is
            // missing.
            staged_project = project as IStagedProject;
            cad_project = project as ICAD3DProject;
            // Copying stages and properties into local lists fixes the lookup set for the whole
            // read. Later changes to the project's collections do not affect how stored UIDs
            // resolve.
            foreach (Stage s in staged_project.Stages)
            {
                stages.Add(s);
            }
            foreach (PropertyData pd in cad_project.PropertyLibrary)
            {
                propertyData.Add(pd);
            }
        }

        /// <summary>
        /// Format version supplied by the caller. It selects optional fields, for example the
        /// primitive parameters (version at least 2.003) and the extrusion close flag (version at
        /// least 2.0012), and it is passed on to the FromSerial and fromSerialObject calls.
        /// </summary>
        private double version;
        /// <summary>
        /// Shared binary cursor. ReadGeometryNodes opens it, and every Load method reads from its
        /// current position, so records must be consumed strictly in order and each read must match
        /// the file layout exactly.
        /// </summary>
        private BinaryReader reader;
        /// <summary>
        /// Passed to SlideBoltApplicationProperties.fromSerialObject when a bolt geometry node is
        /// read. It must be set before ReadGeometryNodes is called.
        /// </summary>
        public bool is_rs3_file = false;
        /// <summary>
        /// Finalizer that disposes the reader if the field still holds one.
        /// </summary>
        ~SlideLegacyNodeReader()
        {
            if (reader != null)
                reader.Dispose();
        }

        /// <summary>
        /// Carries the node count from the header to the worker through DoWorkEventArgs.Argument.
        /// </summary>
        class GeometryNodesReadArgs
        {
            public int numNodes;

            public GeometryNodesReadArgs()
            {
                numNodes = 0;
            }
        }
        /// <summary>
        /// Returns false with a message when the file cannot be opened or read as IOException; any
        /// other exception propagates. The graph is set dormant for the duration of the read.
        /// Control runs: header, node records in a long action, link resolution on the GUI thread,
        /// then marking the leaf node as external.
        /// </summary>
        public bool ReadGeometryNodes(string geomFileName, out string err_message)
        {
            err_message = "";
            // Dormant is switched on before any node is created and switched off only on the
            // successful path at the end.
            cad_project.GeomGraph.IsDormant = true;
            string leaf_node_id = "";
            try
            {
                // Opened through AlphaFS with shared read access. The stream must be seekable,
                // because optional sections are detected by reading a tag and rewinding.
                using (reader = new BinaryReader(AlphaFS.File.Open(geomFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read)))
                {
                    // The header starts with three doubles (X, Y, Z) giving the global offset. It
                    // is loaded into the graph without change notification.
                    Vector3D globalOffset = new Vector3D(0, 0, 0);
                    globalOffset.X = reader.ReadDouble();
                    globalOffset.Y = reader.ReadDouble();
                    globalOffset.Z = reader.ReadDouble();
                    cad_project.GeomGraph.loadGlobalOffsetWithoutNotify(globalOffset);
                    // Number of node records that follow. The worker loop reads exactly this many
                    // records.
                    int numNodes = reader.ReadInt32();
                    // UID of the node that is marked external after linking. It is kept outside
                    // the using block so it is still available after the reader closes.
                    leaf_node_id = reader.ReadString();
                    GeometryNodesReadArgs args = new GeometryNodesReadArgs();
                    args.numNodes = numNodes;
                    // All node records must be read inside the using block, since the worker reads
                    // from the reader field that the block disposes.
                    project.LongActionHandler.SetupLongAction("Reading geometry nodes", true, false);
                    project.LongActionHandler.DoLongAction(read_geometry_nodes_in_bk, args);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // A truncated header raises EndOfStreamException, which derives from IOException
                // and so is reported by the second handler below.
                err_message = "Could not open geometry definition file. Please check if you have permissions to open this file\n\n" + ex.Message;
                return false;
            }
            catch (IOException ex)
            {
                err_message = "Could not open geometry definition file.\n\n" + ex.Message;
                return false;
            }

            // Link resolution runs only after all nodes have been read, because parent and child
            // IDs can refer to records later in the file.
            project.LongActionHandler.SetupLongAction("Establishing relationship between nodes", false, false);
            // The worker does no linking itself; it asks the GUI thread to run
            // LoadParentsChildren, since that code changes graph nodes.
            project.LongActionHandler.DoLongAction((object sender, DoWorkEventArgs e) => { (sender as RFCBackgroundWorker).LongActionHandler.ExecOnGUI(() => LoadParentsChildren()); }, null);

            // The leaf ID from the header is used only if such a node was actually built; a
            // skipped record or an unknown ID leaves the graph's external node unchanged.
            if (nodes.Contains(leaf_node_id))
            {
                cad_project.GeomGraph.setExternal(nodes[leaf_node_id] as GeometryNode);
            }
            // Reached only when both long actions have returned; the earlier return paths exit
            // before this line.
            cad_project.GeomGraph.IsDormant = false;
            return true;
        }

        /// <summary>
        /// Worker body. It reads args.numNodes records; each one is a type tag string, a body, and
        /// a trailing end marker. Node objects are built by the Load methods on the GUI thread,
        /// while the stream is read here. sender may not be an RFCBackgroundWorker, in which case
        /// no progress is reported.
        /// </summary>
        private void read_geometry_nodes_in_bk(object sender, DoWorkEventArgs e)
        {
            RFCBackgroundWorker RFC_bw = sender as RFCBackgroundWorker;
            GeometryNodesReadArgs args = e.Argument as GeometryNodesReadArgs;
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            // The stopwatch throttles progress reports to about one every 100 ms, so a large file
            // does not flood the UI.
            sw.Restart();
            for (int i = 0; i < args.numNodes; i++)
            {
                // The type tag, a string in angle brackets, selects the Load method; the tag's
                // exact text must match a case label.
                string node_type_access_key = reader.ReadString();
                CAD3DNode n = null;
                List<string> parentIDs = null;
                List<string> childIDs = null;
                // A skipped record produces no node and no link entry. Its end marker is still
                // read below.
                bool skip_piece = false;
                switch (node_type_access_key)
                {
                    // Each non-skipped case fills n, parentIDs and childIDs. A Load method may
                    // replace the lists it was given, as LoadBoreholeNode does.
                    case "<PrimitiveGeomNode>":
                        n = LoadPrimitiveGeomNode(out parentIDs, out childIDs);
                        break;
                    // These tags are recognised but not loaded; no node is registered for them.
                    case "<RFC.InvalidGeomNode>":
                    case "<SSRGeomNode>":
                    case "<SSRExcludeGeomNode>":
                        skip_piece = true;
                        break;
                    case "<DerivedGeometryNode>":
                        n = LoadDerivedGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<SplittedGeometryNode>":
                        n = LoadSplittedGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<BoreholeApplicationNode>":
                        n = LoadBoreholeApplicationNode(out parentIDs, out childIDs);
                        break;
                    case "<BoreholeNode>":
                        n = LoadBoreholeNode(out parentIDs, out childIDs);
                        break;
                    case "<BoreholeSurfaceNode>":
                        n = LoadBoreholeSurfaceNode(out parentIDs, out childIDs);
                        break;
                    case "<PredividedExternalPieceNode>":
                        n = LoadPredividedExternalPieceNode(out parentIDs, out childIDs);
                        break;
                    case "<DisplacementOperationNode>":
                    case "<DisplacementGeometryNode>":
                    case "<GWBCOperationNode>":
                    case "<GWBCGeometryNode>":
                        // this type not allowed any more
                        skip_piece = true;
                        break;
                    case "<BoundaryApplicationGeometryNode>":
                        n = LoadBoundaryApplicationGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<DifferenceNode>":
                        n = LoadDifferenceNode(out parentIDs, out childIDs);
                        break;
                    case "<IntersectionNode>":
                        n = LoadIntersectionNode(out parentIDs, out childIDs);
                        break;
                    case "<LoftNode>":
                        n = LoadLoftNode(out parentIDs, out childIDs);
                        break;
                    case "<ReverseCurveNode>":
                        n = LoadReverseCurveNode(out parentIDs, out childIDs);
                        break;
                    case "<ExtractBoundingCurveNode>":
                        n = LoadExtractBoundingCurveNode(out parentIDs, out childIDs);
                        break;
                    case "<SplitterNode>":
                        n = LoadSplitterNode(out parentIDs, out childIDs);
                        break;
                    case "<ImprintVertexNode>":
                        n = LoadImprintVertexNode(out parentIDs, out childIDs);
                        break;
                    case "<ImprintEdgeNode>":
                        n = LoadImprintEdgeNode(out parentIDs, out childIDs);
                        break;
                    case "<ExternalExtensionNode>":
                        n = LoadExternalExtensionNode(out parentIDs, out childIDs);
                        break;
                    case "<ExternalSplitterNode>":
                        n = LoadExternalSplitterNode(out parentIDs, out childIDs);
                        break;
                    case "<ExternalPresplittedNode>":
                        n = LoadExternalPresplittedNode(out parentIDs, out childIDs);
                        break;
                    case "<ExtrusionNode>":
                        n = LoadExtrusionNode(out parentIDs, out childIDs);
                        break;
                    case "<RevolveNode>":
                        n = LoadRevolveNode(out parentIDs, out childIDs);
                        break;
                    case "<CopyNode>":
                        n = LoadCopyNode(out parentIDs, out childIDs);
                        break;
                    case "<SweepNode>":
                        n = LoadSweepNode(out parentIDs, out childIDs);
                        break;
                    case "<TransformationNode>":
                        n = LoadTransformationNode(out parentIDs, out childIDs);
                        break;
                    case "<SubEntityTransformationNode>":
                        n = LoadSubEntityTransformationNode(out parentIDs, out childIDs);
                        break;
                    case "<UnionNode>":
                        n = LoadUnionNode(out parentIDs, out childIDs);
                        break;
                    case "<CreatePlanarPolygonNode>":
                        n = LoadPlanarPolygonNode(out parentIDs, out childIDs);
                        break;
                    case "<PropertyApplicatorNode>":
                        n = LoadPropertyApplicatorNode(out parentIDs, out childIDs);
                        break;
                    case "<EmbankmentNode>":
                        // not used outside of seedling
                        skip_piece = true;
                        break;
                    case "<SegmentNode>":
                        n = LoadSegmentNode(out parentIDs, out childIDs);
                        break;
                    case "<SectionGeomByPlaneNode>":
                        n = LoadSectionGeomByPlaneNode(out parentIDs, out childIDs);
                        break;
                    case "<PlaneQueryNode>":
                    case "<PolylineQueryNode>":
                    case "<FluidFlowQueryNode>":
                    case "<StressRibbonQueryNode>":
                    case "<IsosurfaceNode>":
                    case "<DischargeSectionQueryOperationNode>":
                    case "<DischargeSectionQueryGeometryNode>":
                    case "<YieldedElementSet>":
                    case "<ExteriorQueryNode>":
                    case "<ExcavationQueryNode>":
                    case "<ModelFacetQueryOperationNode>":
                    case "<ModelFacetQueryNode>":
                    case "<BoltContourOperationNode>":
                    case "<BoltContourGeometryNode>":
                    case "<SurfaceResultNode>":
                    case "<AllResultNode>":
                    case "<BombardmentNode>":
                    case "<CuttingPlaneResultNode>":
                        // not used query nodes
                        skip_piece = true;
                        break;
                    // Both tag spellings map to the same loader.
                    case "<BoltOperationNode>":
                    case "<Slide.BoltOperationNode>":
                        n = LoadBoltOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<BoltGeometryNode>":
                        n = LoadBoltGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<LoadOperationNode>":
                        n = LoadLoadOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<LoadGeometryNode>":
                        n = LoadLoadGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<WaterSurfaceOperationNode>":
                        n = LoadWaterSurfaceOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<WaterSurfaceGeometryNode>":
                        n = LoadWaterSurfaceGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<WaterSurfaceByLocationNode>":
                        n = LoadWaterSurfaceByLocationNode(out parentIDs, out childIDs);
                        break;
                    case "<PWPInterpolationSurfaceOperationNode>":
                    case "<PWPInterpolationSurfaceGeometryNode>":
                    case "<DischargeSectionOperationNode>":
                    case "<DischargeSectionGeometryNode>":
                        // not used for this project, yet
                        skip_piece = true;
                        break;
                    case "<PWPPointSetNode>":
                        n = LoadPWPPointSetNode(out parentIDs, out childIDs);
                        break;
                    case "<Slide.WP_LoadNode>":
                        n = LoadWP_LoadNode(out parentIDs, out childIDs);
                        break;
                    case "<WP_LoadOperationNode>":
                        n = LoadWP_LoadOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<AnnotationNode>":
                        n = LoadAnnotationNode(out parentIDs, out childIDs);
                        break;
                    case "<MeshRefinementNode>":
                        // not supported in this version of slide3
                        skip_piece = true;
                        break;
                    case "<UserDefSurfaceNode>":
                        n = LoadSurfaceNode(out parentIDs, out childIDs);
                        break;
                    case "<NurbCPGrid>":
                        n = LoadNurbCPGridNode(out parentIDs, out childIDs);
                        break;
                    case "<AnisotropicSurfaceOperationNode>":
                        n = LoadAnisotropicSurfaceOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<AnisotropicSurfaceGeometryNode>":
                        n = LoadAnisotropicSurfaceGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<AnisotropicSurfaceByLocationNode>":
                        n = LoadAnisotropicSurfaceByLocationNode(out parentIDs, out childIDs);
                        break;
                    case "<SlopeLimitOperationNode>":
                        n = LoadSlopeLimitOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<SlopeLimitGeometryNode>":
                        n = LoadSlopeLimitGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<SlopeLimitAreaNode>":
                        n = LoadSlopeLimitAreaNode(out parentIDs, out childIDs);
                        break;
                    case "<WeakLayerSurfaceOperationNode>":
                        n = LoadWeakLayerOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<WeakLayerSurfaceGeometryNode>":
                        n = LoadWeakLayerGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<WeakLayerSurfaceByLocationNode>":
                        n = LoadWeakLayerSurfaceByLocationNode(out parentIDs, out childIDs);
                        break;
                    case "<UserDefinedSurfaceOperationNode>":
                        n = LoadUserDefinedOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<UserDefinedSurfaceGeometryNode>":
                        n = LoadUserDefinedGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<GridSearchGeometryNode>":
                        n = LoadGridSearchNode(out parentIDs, out childIDs);
                        break;
                    case "<TensionCrackOperationNode>":
                        n = LoadTensionCrackOperationNode(out parentIDs, out childIDs);
                        break;
                    case "<TensionCrackGeometryNode>":
                        n = LoadTensionCrackGeometryNode(out parentIDs, out childIDs);
                        break;
                    case "<TensionCrackByLocationNode>":
                        n = LoadTensionCrackByLocationNode(out parentIDs, out childIDs);
                        break;
                    // Any unrecognised tag is treated like a skipped type.
                    default:
                        skip_piece = true;
                        break;
                }


                // Registering the node under its UID makes it visible to later records that look
                // up earlier nodes, such as bolt geometry and property applicators.
                if (!skip_piece)
                {
                    nodes.Add(n);
                    // Arxive is called on the applied properties of geometry nodes only; operation
                    // nodes have none.
                    if (n is GeometryNode)
                    {
                        ((n as GeometryNode).AppliedProperties).Arxive();
                    }
                    // Parent and child IDs are stored as read. LoadParentsChildren resolves them
                    // once every node exists.
                    parentsChildren.Add(new Tuple<CAD3DNode, List<string>, List<string>>(n, parentIDs, childIDs));
                }

                // Every record ends with one string. It is read and discarded to move the cursor
                // to the next record's tag.
                reader.ReadString();  // end node
                if (RFC_bw != null)
                {
                    if (sw.ElapsedMilliseconds > 100)
                    {
                        // Percentage of records finished, floored at 1. For example, i = 37 of 200
                        // gives (int)18.5 = 18; on the first record, i = 0 gives 0, which is
                        // raised to 1.
                        int progress_percentage = Math.Max(1, (int)(100 * (i / (double)args.numNodes)));
                        RFC_bw.ReportProgress(progress_percentage);
                        sw.Restart();
                    }
                }
            }
            // A final 100 is always sent, so the bar completes even when the last throttled report
            // was lower.
            if (RFC_bw != null)
            {
                RFC_bw.ReportProgress(100);
            }
        }

        /// <summary>
        /// Must run on the GUI thread after all records have been read. It resolves stored IDs to
        /// nodes, links each pair once, adds unlinked nodes to the graph, hands pieces to their
        /// operations, then recomputes the bounding box. KeepAlive keeps the long action alive
        /// during long loops.
        /// </summary>
        private void LoadParentsChildren()
        {
            // load parents/children after all nodes have been read
            foreach (var fam in parentsChildren)
            {
                // IDs of skipped or missing records are ignored, so a link to an unsupported node
                // type is silently dropped.
                foreach (var p_id in fam.Item2)
                {
                    if (!nodes.Contains(p_id)) continue;
                    // The Any check prevents duplicate links when a parent was already attached,
                    // for example by the other side's child list or by a node constructor.
                    if (fam.Item1.Parents.Any(p => p != null && p.UID == p_id)) continue;
                    fam.Item1.addParent(nodes[p_id]);
                    project.LongActionHandler.KeepAlive(1000);
                }
                // Child IDs follow the same rules as parents: unknown IDs are skipped and existing
                // links are not added twice.
                foreach (var c_id in fam.Item3)
                {
                    if (!nodes.Contains(c_id)) continue;
                    if (fam.Item1.Children.Any(c => c != null && c.UID == c_id)) continue;
                    fam.Item1.addChild(nodes[c_id]);
                    project.LongActionHandler.KeepAlive(1000);
                }
                // Nodes the constructors or linking did not already put in the graph are added
                // here. The Contains test avoids adding any node twice.
                if (!cad_project.GeomGraph.Nodes.Contains(fam.Item1))
                {
                    cad_project.GeomGraph.addExistingConnectedNode(fam.Item1);
                    project.LongActionHandler.KeepAlive(1000);
                }
            }
            // Each key is the UID of a SubEntityTransformationNode read earlier. The pieces name
            // their owning geometry node by SuperEntityID, which is now resolvable because all
            // nodes exist.
            foreach (var sub_ent_op in operationPieces)
            {
                SubEntityTransformationNode sub_ent_op_n = nodes[sub_ent_op.Key] as SubEntityTransformationNode;
                List<RFC.EntityPiece> pieces = new List<RFC.EntityPiece>(sub_ent_op.Value.Count);
                foreach (var piece in sub_ent_op.Value)
                {
                    // The owner is cast through GeometryNode to IGraphGeometryNode. The owner's ID
                    // must name a geometry node that was built, or the cast and the constructor
                    // receive null.
                    RFC.EntityPiece ep = new RFC.EntityPiece((RFC.IGraphGeometryNode)(nodes[piece.SuperEntityID] as GeometryNode), piece.Piece, piece.Level);
                    pieces.Add(ep);
                }
                // The whole list replaces the node's pieces in one call, in the order they were
                // stored in the file.
                sub_ent_op_n.setPieces(pieces);
            }
            // Done last, so the box covers every node added above.
            cad_project.GeomGraph.computeBoundingBox();
        }

        /// <summary>
        /// Returns false for a null entity. Otherwise it returns true for a face only when a legacy
        /// SubEntityList was read, and always for a LinearPath or a Point. Example: a face with sub
        /// == null gives false; a LinearPath gives true even with sub == null.
        /// </summary>
        private bool determine_sub_entity_construction(Entity input, SubEntityList sub)
        {
            bool create_sub = false;
            if (input != null)
            {
                create_sub = (input is IFace && sub != null) || input is LinearPath || input is Point;
            }
            return create_sub;
        }

        /// <summary>
        /// Reads the part that every record begins with: UID, name and role strings, then an int
        /// count of parent UIDs followed by that many strings, then the same for children. Both
        /// lists are sized to their counts, and a count of 0 gives an empty list.
        /// </summary>
        private void LoadCommonNodeData(out string uID, out string name, out string role, out List<string> parents, out List<string> children)
        {
            uID = reader.ReadString();
            name = reader.ReadString();
            role = reader.ReadString();
            // The stored role "External" is loaded as "Geology"; every other role string is kept
            // unchanged.
            if (role == "External")
            {
                role = "Geology";
            }
            int numParents = reader.ReadInt32();
            parents = new List<string>(numParents);
            for (int j = 0; j < numParents; j++)
            {
                parents.Add(reader.ReadString());
            }
            int numChildren = reader.ReadInt32();
            children = new List<string>(numChildren);
            for (int j = 0; j < numChildren; j++)
            {
                children.Add(reader.ReadString());
            }
        }

        /// <summary>
        /// Same stream layout as LoadCommonGeometryNodeData, but without the two entities and the
        /// sub-mesh section. Both entities and sub come back null, so callers must build their
        /// nodes without geometry from the stream.
        /// </summary>
        private void LoadNoEntityCommonGeometryNodeData(out string uID, out string name, out string role, out List<string> parents, out List<string> children, out Entity origEntity, out Entity cleanEntity, out LabelModel label, out bool isExternalDivided, out List<Tuple<string, string>> appliedProperties, out bool isSelected, out SubEntityList sub)
        {
            // entity data
            LoadCommonNodeData(out uID, out name, out role, out parents, out children);

            // geometry data
            origEntity = null;
            // The label comes next in the stream. LoadLabelModel consumes its type string and, for
            // the one known type, its body.
            cleanEntity = null;
            label = LoadLabelModel();
            isExternalDivided = reader.ReadBoolean();
            // Pairs of stage UID and property UID. The sentinel string marks the whole section as
            // absent; otherwise an int count, that many pairs and a closing string follow.
            appliedProperties = new List<Tuple<string, string>>(staged_project.Stages.Count);
            if (reader.ReadString() != "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}")
            {
                int applyPropSize = reader.ReadInt32();
                for (int j = 0; j < applyPropSize; j++)
                {
                    string stgUID = reader.ReadString();
                    string ppUID = reader.ReadString();
                    appliedProperties.Add(new Tuple<string, string>(stgUID, ppUID));
                }
                reader.ReadString();  // end applyProp
            }
            // The stored selection flag is read to keep the stream aligned, then discarded, so
            // every loaded node starts unselected.
            isSelected = reader.ReadBoolean();
            isSelected = false;

            // submesh data
            sub = null;
        }

        /// <summary>
        /// Reads the common record header, then the original and clean entities, the label, the
        /// external-divided flag, per-stage property pairs and the selection flag. For faces it
        /// then reads an optional legacy sub-mesh. Every geometry Load method that calls this reads
        /// its own fields only after this returns.
        /// </summary>
        private void LoadCommonGeometryNodeData(out string uID, out string name, out string role, out List<string> parents, out List<string> children, out Entity origEntity, out Entity cleanEntity, out LabelModel label, out bool isExternalDivided, out List<Tuple<string, string>> appliedProperties, out bool isSelected, out SubEntityList sub)
        {
            // entity data
            LoadCommonNodeData(out uID, out name, out role, out parents, out children);

            // geometry data
            LegacyEyeshotBinReader ly_reader = new LegacyEyeshotBinReader(reader);
            // Original and clean entities are stored back to back, and each may come back null.
            origEntity = ly_reader.LoadElement();
            cleanEntity = ly_reader.LoadElement();
            label = LoadLabelModel();
            isExternalDivided = reader.ReadBoolean();
            appliedProperties = new List<Tuple<string, string>>(staged_project.Stages.Count);
            // The same optional property-pair block as in the no-entity variant: the sentinel
            // string means absent, otherwise a count, the pairs and an end marker.
            if (reader.ReadString() != "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}")
            {
                int applyPropSize = reader.ReadInt32();
                for (int j = 0; j < applyPropSize; j++)
                {
                    string stgUID = reader.ReadString();
                    string ppUID = reader.ReadString();
                    appliedProperties.Add(new Tuple<string, string>(stgUID, ppUID));
                }
                reader.ReadString();  // end applyProp
            }
            // Read and overwritten: loaded nodes never start selected, whatever the file says.
            isSelected = reader.ReadBoolean();
            isSelected = false;

            // submesh data
            if (cleanEntity is IFace)
            {
                // The sub-mesh section is present only when the clean entity is a face. Its first
                // int works as a flag: -1 means no sub-mesh data follows.
                int firstItem = reader.ReadInt32();
                if (firstItem == -1)
                {
                    sub = null;
                    return;
                }
                // Any other first value starts the serialized sub-entity list. It has already been
                // consumed, so it is passed through the map as FirstItem.
                sub = new SubEntityList(null, true);
                // The face is regenerated before the sub-entity list is deserialized against it.
                cleanEntity.Regen(0);
                Dictionary<string, object> map = new Dictionary<string, object>();
                map.Add("REQUIRES_SUBENTITIES", true);
                map.Add("FirstItem", firstItem);
                // The map's REQUIRES_SUBENTITIES flag and FirstItem are read by
                // SubEntityList.fromSerialObject.
                sub.fromSerialObject(reader, version, map);
            }
            else
            {
                sub = null;
            }
        }

        /// <summary>
        /// Boundary-application layout: all common geometry fields, then an int EntityLevel naming
        /// what the application is attached to, then an optional list of sub-entity indices.
        /// </summary>
        private void LoadCommonBoundaryApplicationGeometryNodeData(out string uID,
                                                                   out string name,
                                                                   out string role,
                                                                   out List<string> parents,
                                                                   out List<string> children,
                                                                   out Entity origEntity,
                                                                   out Entity cleanEntity,
                                                                   out LabelModel label,
                                                                   out bool isExternalDivided,
                                                                   out List<Tuple<string, string>> appliedProperties,
                                                                   out bool isSelected,
                                                                   out SubEntityList sub,
                                                                   out EntityLevel applied_on,
                                                                   out List<int> subEntitiesIdx)
        {
            LoadCommonGeometryNodeData(out uID, out name, out role, out parents, out children,
                                       out origEntity, out cleanEntity,
                                       out label, out isExternalDivided, out appliedProperties,
                                       out isSelected, out sub);

            // The level is stored as an int and cast to EntityLevel without range checking.
            applied_on = (EntityLevel)reader.ReadInt32();

            subEntitiesIdx = new List<int>();
            // Peek-and-rewind: the position is saved, one string is read, and if it is not the
            // tag, the stream goes back, so files without the index section still read correctly.
            long savedPos = reader.BaseStream.Position;
            // When the tag is missing, subEntitiesIdx stays an empty list, not null.
            if (reader.ReadString() != "HasSubEntityPieceIdxs")
            {
                // step back
                reader.BaseStream.Position = savedPos;
            }
            else
            {
                // The tag is followed by an int count and that many int indices.
                int numEntityIdxs = reader.ReadInt32();
                subEntitiesIdx = new List<int>(numEntityIdxs);
                for (int j = 0; j < numEntityIdxs; j++)
                {
                    subEntitiesIdx.Add(reader.ReadInt32());
                }
            }
        }

        /// <summary>
        /// Maps a parameter type name to a new parameter object and lets it read its own data. An
        /// unknown name returns null and reads nothing more, so the stream is only correct when the
        /// name is one of the listed types.
        /// </summary>
        private PrimitiveParameters load_primitive_parameters(string param_id, double version)
        {
            PrimitiveParameters pp = null;
            switch (param_id)
            {
                case "BoxParameters":
                    pp = new PrimitiveBoxParameters();
                    break;
                case "CylinderParameters":
                    pp = new PrimitiveCylinderParameters();
                    break;
                case "ConeParameters":
                    pp = new PrimitiveConeParameters();
                    break;
                case "SphereParameters":
                    pp = new PrimitiveSphereParameters();
                    break;
                case "TorusParameters":
                    pp = new PrimitiveTorusParameters();
                    break;
                case "SpringParameters":
                    pp = new PrimitiveSpringParameters();
                    break;
                case "EllipsoidParameters":
                    pp = new PrimitiveEllipsoidParameters();
                    break;
                case "PolylineParameters":
                    pp = new PolylineParameters();
                    break;
            }
            // Only a recognised name consumes further bytes.
            if (pp != null)
            {
                pp.FromSerial(reader, version);
            }
            return pp;
        }

        /// <summary>
        /// Primitive record: common geometry data, then, for version 2.003 or later, a parameter
        /// type string and its body. Older files pass null parameters.
        /// </summary>
        private CAD3DNode LoadPrimitiveGeomNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            // For example, version 2.002 skips this field, while 2.003 reads the type string and
            // hands it to load_primitive_parameters.
            PrimitiveParameters param = version >= 2.003 ? this.load_primitive_parameters(reader.ReadString(), version) : null;
            // Decided from the clean entity and the legacy sub-list, and passed to the constructor
            // so the node creates its own Sub when needed.
            bool create_sub = determine_sub_entity_construction(cleanEntity, sub);

            PrimitiveGeomNode n = null;
            // Node construction and property application happen on the GUI thread. n is read after
            // ExecOnGUI returns, so the call must run the lambda before returning.
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new PrimitiveGeomNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, create_sub, true, param);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                // Stage UIDs that no longer exist in the project are skipped. A property UID equal
                // to the sentinel string applies null to that stage.
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            // Legacy sub-mesh data is copied into the node's Sub only when the node was built with
            // one.
            if (create_sub) n.Sub.BuildFromLegacy(sub);
            return n;
        }

        /// <summary>
        /// Same layout and construction steps as the primitive record, without the parameter block;
        /// the constructor gets null in place of a parent operation.
        /// </summary>
        private CAD3DNode LoadDerivedGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            bool create_sub = determine_sub_entity_construction(cleanEntity, sub);

            DerivedGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new DerivedGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, create_sub, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            if (create_sub) n.Sub.BuildFromLegacy(sub);
            return n;
        }

        /// <summary>
        /// Borehole record: common header, the external-divided and selection flags, and a borehole
        /// property ID. The geometry is not stored; it comes from the project's borehole library
        /// and container.
        /// </summary>
        private CAD3DNode LoadBoreholeNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            // Only two booleans follow the common header; this record type has no entities, label
            // or property pairs.
            bool isExternalDiveded = reader.ReadBoolean();
            bool isSelected = reader.ReadBoolean();
            isSelected = false;
            // Matched by linear search against the borehole library. If no entry has this ID the
            // node is built with null data.
            string borehole_id = reader.ReadString();

            BoreholeData applied_borehole_prop = null;
            SlideProject slideProj = project as SlideProject;
            // The project is cast to SlideProject without a check, so this record type needs a
            // SlideProject.
            foreach (BoreholeData bh in slideProj.BoreholePropsLibrary)
            {
                if (bh.ID == borehole_id)
                {
                    applied_borehole_prop = bh;
                    break;
                }
            }

            BoreholeNode n = null;
            // Both lists read from the file are replaced with empty ones, so LoadParentsChildren
            // adds no links for borehole nodes.
            parents = new List<string>();
            children = new List<string>();
            project.LongActionHandler.ExecOnGUI(() =>
            {
                // The node goes into the model graph's borehole container, not straight into the
                // geometry graph.
                n = new BoreholeNode(UID, applied_borehole_prop, slideProj.SlideModelGraph.BoreholeContainer, true);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDiveded);
                // The role is fixed to the borehole constant, whatever role was stored.
                n.Role = CAD3DGraph.BOREHOLE_ROLE;
                n.ApplyPropertyForAllStages(applied_borehole_prop);
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Borehole surface record: common geometry data followed by two property UIDs for the
        /// positive and negative side materials. Each UID is either the sentinel string, giving
        /// null, or a key into propertyData.
        /// </summary>
        private CAD3DNode LoadBoreholeSurfaceNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            // Positive-side material; the sentinel string gives null.
            string posPropStr = reader.ReadString();
            PropertyData materialPositive;
            if (posPropStr == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}")
            {
                materialPositive = null;
            }
            else
            {
                materialPositive = propertyData[posPropStr];
            }

            // Negative-side material is read the same way, right after the positive one.
            string negPropStr = reader.ReadString();
            PropertyData materialNegative;
            if (negPropStr == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}")
            {
                materialNegative = null;
            }
            else
            {
                materialNegative = propertyData[negPropStr];
            }

            BoreholeSurfaceNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new BoreholeSurfaceNode(UID, Name, origEntity, cleanEntity, label, null, materialPositive, materialNegative, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            // Unlike the primitive path, Sub is filled without a check, so the constructor must
            // always create Sub for this type.
            n.Sub.BuildFromLegacy(sub);
            return n;
        }

        /// <summary>
        /// Predivided piece record: common geometry data followed by one extra string. That string
        /// is read only to move past it and is not passed to the node.
        /// </summary>
        private CAD3DNode LoadPredividedExternalPieceNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            string ext_id = reader.ReadString(); // external_id

            PredividedExternalPieceNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new PredividedExternalPieceNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            n.Sub.BuildFromLegacy(sub);
            return n;
        }

        /// <summary>
        /// Split piece record: common geometry data only. It is built with no parent operation and
        /// a final constructor argument of 0, and its legacy sub-mesh is copied into Sub.
        /// </summary>
        private CAD3DNode LoadSplittedGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            SplittedGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SplittedGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true, 0);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            n.Sub.BuildFromLegacy(sub);
            return n;
        }

        /// <summary>
        /// Boundary application record: the extended common layout, including attached level and
        /// sub-entity indices. Only the construction runs on the GUI thread; entity data, role and
        /// properties are set afterwards on the calling thread.
        /// </summary>
        private CAD3DNode LoadBoundaryApplicationGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            EntityLevel applied_on;
            List<int> subEntitiesIdx;
            LabelModel label;
            SubEntityList sub;
            bool isExternalDivided, isSelected;

            List<Tuple<string, string>> appliedProperties;

            LoadCommonBoundaryApplicationGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub, out applied_on, out subEntitiesIdx);

            BoundaryApplicationGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                // Whether the node keeps a sub-entity list depends only on whether a legacy
                // sub-mesh was read.
                n = new BoundaryApplicationGeometryNode(UID, Name, origEntity, cleanEntity, applied_on, subEntitiesIdx, label,
                                                        cad_project.GeomGraph,
                                                        sub != null, true);
            });
            GeometryNode.SetEntityData(cleanEntity, n);
            n.Role = Role;
            foreach (var Prop in appliedProperties)
            {
                if (!stages.Contains(Prop.Item1)) continue;
                n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
            }
            n.IsSelected = isSelected;
            // The sub-mesh is copied only when the node was built with one.
            if (sub != null) n.Sub.BuildFromLegacy(sub);
            return n;
        }

        /// <summary>
        /// Bolt geometry record: boundary-application layout, then bolt application properties,
        /// start and end point lists, and a bolt-to-face index list, each count-prefixed. The first
        /// parent must be the bolt operation read earlier; it receives the application properties
        /// and becomes the node's operation.
        /// </summary>
        private CAD3DNode LoadBoltGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            EntityLevel appliedOn;
            List<int> subEntitiesIdx;
            LabelModel label;
            List<Tuple<string, string>> appliedProperties;
            bool isExternalDivided, isSelected;
            SubEntityList sub;
            LoadCommonBoundaryApplicationGeometryNodeData(out UID, out Name, out Role, out parents, out children,
                                                          out origEntity, out cleanEntity,
                                                          out label, out isExternalDivided, out appliedProperties,
                                                          out isSelected, out sub,
                                                          out appliedOn, out subEntitiesIdx);

            Dictionary<string, object> map = new Dictionary<string, object>();
            SlideBoltApplicationProperties sbap
                = new SlideBoltApplicationProperties();
            // The bolt properties are read from the stream with the format version and the
            // is_rs3_file flag set before the read.
            sbap.fromSerialObject(reader, version, map, is_rs3_file);

            // Each point list is an int count followed by points read by pointFromBinary. Start
            // and end lists carry separate counts.
            int numBoltStartLoc = reader.ReadInt32();
            List<Point3D> startLocations = new List<Point3D>(numBoltStartLoc);
            for (int j = 0; j < numBoltStartLoc; j++)
            {
                startLocations.Add(reader.pointFromBinary());
            }

            int numBoltEndLoc = reader.ReadInt32();
            List<Point3D> endLocations = new List<Point3D>(numBoltStartLoc);
            for (int j = 0; j < numBoltEndLoc; j++)
            {
                endLocations.Add(reader.pointFromBinary());
            }

            // Face index per bolt, stored as an int count followed by ints.
            int numBoltToFace = reader.ReadInt32();
            List<int> boltToFace = new List<int>(numBoltToFace);
            for (int j = 0; j < numBoltToFace; j++)
            {
                boltToFace.Add(reader.ReadInt32());
            }

            SlideBoltGeometryNode n = null;
            // parents must hold at least one ID, and the first is taken as the operation. The
            // operation must appear earlier in the file, because nodes holds only records read so
            // far.
            string parent_name = parents[0];
            OperationNode parent_node = nodes[parent_name] as OperationNode;
            // The properties are attached only when the parent really is a SlideBoltOperationNode;
            // otherwise they are dropped.
            if (parent_node != null && parent_node is SlideBoltOperationNode)
            {
                (parent_node as SlideBoltOperationNode).SlideBoltAppProps = sbap;
            }
            project.LongActionHandler.ExecOnGUI(() =>
            {
                // The same parent lookup is repeated to pass the operation to the constructor. A
                // non-operation parent gives null.
                n = new SlideBoltGeometryNode(
                    UID, Name, origEntity, cleanEntity,
                    appliedOn, subEntitiesIdx, label,
                    cad_project.GeomGraph,
                    nodes[parent_name] as OperationNode,
                    startLocations, endLocations, boltToFace, true);
            });
            GeometryNode.SetEntityData(cleanEntity, n);
            n.Role = Role;
            foreach (var Prop in appliedProperties)
            {
                if (!stages.Contains(Prop.Item1)) continue;
                n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
            }
            n.IsSelected = isSelected;
            return n;
        }

        /// <summary>
        /// Load geometry record: the boundary-application layout with no extra fields. Entity data,
        /// role and properties are set after construction, outside the GUI-thread call.
        /// </summary>
        private CAD3DNode LoadLoadGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            EntityLevel appliedOn;
            List<int> subEntitiesIdx;
            LabelModel label;
            List<Tuple<string, string>> appliedProperties;
            bool isExternalDivided, isSelected;
            SubEntityList sub;
            LoadCommonBoundaryApplicationGeometryNodeData(out UID, out Name, out Role, out parents, out children,
                                                          out origEntity, out cleanEntity,
                                                          out label, out isExternalDivided, out appliedProperties,
                                                          out isSelected, out sub,
                                                          out appliedOn, out subEntitiesIdx);

            // Unlike most geometry nodes here, the external-divided flag is read but not applied
            // to this node.
            LoadGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new LoadGeometryNode(
                    UID, Name, origEntity, cleanEntity,
                    appliedOn, subEntitiesIdx, label,
                    cad_project.GeomGraph, true);
            });
            GeometryNode.SetEntityData(cleanEntity, n);
            n.Role = Role;
            foreach (var Prop in appliedProperties)
            {
                if (!stages.Contains(Prop.Item1)) continue;
                n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
            }
            n.IsSelected = isSelected;
            return n;
        }

        /// <summary>
        /// Water surface record: common geometry data only. Construction, entity data,
        /// external-divided flag, role and stage properties are all set inside the GUI-thread call.
        /// </summary>
        private CAD3DNode LoadWaterSurfaceGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            WaterSurfaceGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new WaterSurfaceGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Tension crack record: same layout and setup as the water surface record, differing only
        /// in the node type built.
        /// </summary>
        private CAD3DNode LoadTensionCrackGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            TensionCrackGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new TensionCrackGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Water surface by location record: common geometry data; the constructor takes no parent
        /// argument, unlike the plain surface geometry type.
        /// </summary>
        private CAD3DNode LoadWaterSurfaceByLocationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            WaterSurfaceByLocationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new WaterSurfaceByLocationNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Tension crack by location record: same layout and setup as the water surface by location
        /// record.
        /// </summary>
        private CAD3DNode LoadTensionCrackByLocationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            TensionCrackByLocationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new TensionCrackByLocationNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Anisotropic surface by location record: same layout and setup as the other by-location
        /// records.
        /// </summary>
        private CAD3DNode LoadAnisotropicSurfaceByLocationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            AnisotropicSurfaceByLocationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new AnisotropicSurfaceByLocationNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Boolean difference record: only the common header is stored. Its operands arrive later
        /// as parent and child links, so the constructor receives nulls.
        /// </summary>
        private CAD3DNode LoadDifferenceNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            DifferenceNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                // Operands and results are null here; LoadParentsChildren attaches them from the
                // stored IDs.
                n = new DifferenceNode(UID, Name, null, null, false, cad_project.GeomGraph, null, null);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Intersection record: common header only; operands come from the links.
        /// </summary>
        private CAD3DNode LoadIntersectionNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            IntersectionNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new IntersectionNode(UID, Name, null, null, cad_project.GeomGraph, null, null);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Loft record: common header, then an int degree and two booleans for closing the top and
        /// bottom. Sections start as an empty list and are filled by the links.
        /// </summary>
        private CAD3DNode LoadLoftNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            int degree = reader.ReadInt32();
            bool close_top = reader.ReadBoolean();
            bool close_bottom = reader.ReadBoolean();

            LoftNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new LoftNode(UID, Name, new List<ObservableIndexedGeometryNode>(),
                                 degree, close_top, close_bottom, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Reverse curve record: common header only, with an empty input list.
        /// </summary>
        private CAD3DNode LoadReverseCurveNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            ReverseCurveNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new ReverseCurveNode(UID, Name, new List<GeometryNode>(), cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Bounding curve extraction record: common header only, with an empty input list.
        /// </summary>
        private CAD3DNode LoadExtractBoundingCurveNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            ExtractBoundingCurveNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new ExtractBoundingCurveNode(UID, Name, new List<GeometryNode>(), cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Splitter record: common header only; inputs come from the links.
        /// </summary>
        private CAD3DNode LoadSplitterNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            SplitterNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SplitterNode(UID, Name, null, null, cad_project.GeomGraph, null, null);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Vertex imprint record: common header only; the last constructor argument is false.
        /// </summary>
        private CAD3DNode LoadImprintVertexNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            ImprintVertexNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new ImprintVertexNode(UID, Name, null, null, cad_project.GeomGraph, false);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Edge imprint record: common header only.
        /// </summary>
        private CAD3DNode LoadImprintEdgeNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            ImprintEdgeNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new ImprintEdgeNode(UID, Name, null, null, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// External extension record: common header only.
        /// </summary>
        private CAD3DNode LoadExternalExtensionNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            ExternalExtensionNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new ExternalExtensionNode(UID, Name, null, cad_project.GeomGraph, null, null);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// External splitter record: common header only.
        /// </summary>
        private CAD3DNode LoadExternalSplitterNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            ExternalSplitterNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new ExternalSplitterNode(UID, Name, null, null, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// External presplit record: common header only.
        /// </summary>
        private CAD3DNode LoadExternalPresplittedNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            ExternalPresplittedNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new ExternalPresplittedNode(UID, Name, null, null, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Extrusion record: common header, three doubles for the direction, offset, depth, and,
        /// from version 2.0012, a close-volume flag. Older files default that flag to false.
        /// </summary>
        private CAD3DNode LoadExtrusionNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            Vector3D dir = new Vector3D();
            dir.X = reader.ReadDouble();
            dir.Y = reader.ReadDouble();
            dir.Z = reader.ReadDouble();

            double offset = reader.ReadDouble();
            double depth = reader.ReadDouble();
            bool close_volume = false;
            // Note that 2.0012 is less than 2.003, so a file at version 2.002 has this flag but no
            // primitive parameters.
            if (version >= 2.0012)
            {
                close_volume = reader.ReadBoolean();
            }

            ExtrusionNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new ExtrusionNode(UID, Name, null, dir, offset, depth, close_volume, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Revolve record: common header, then start and delta angle, axis (X, Y, Z), centre (X, Y,
        /// Z), an int slice count and a tolerance, all read in exactly this order.
        /// </summary>
        private CAD3DNode LoadRevolveNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            double startAngle = reader.ReadDouble();
            double deltaAngle = reader.ReadDouble();

            Vector3D revolvingAxis = new Vector3D();
            revolvingAxis.X = reader.ReadDouble();
            revolvingAxis.Y = reader.ReadDouble();
            revolvingAxis.Z = reader.ReadDouble();

            Point3D center = new Point3D();
            center.X = reader.ReadDouble();
            center.Y = reader.ReadDouble();
            center.Z = reader.ReadDouble();

            int slices = reader.ReadInt32();
            double tolerance = reader.ReadDouble();

            RevolveNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new RevolveNode(UID, Name, null,
                                    cad_project.GeomGraph,
                                    startAngle, deltaAngle, revolvingAxis, center, slices, tolerance);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Copy record: common header, two points, two vectors, two int copy counts, two spacings,
        /// a 2D flag and one more UID string. That string is passed separately from the node's own
        /// UID.
        /// </summary>
        private CAD3DNode LoadCopyNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            Point3D firstPoint = new Point3D();
            firstPoint.X = reader.ReadDouble();
            firstPoint.Y = reader.ReadDouble();
            firstPoint.Z = reader.ReadDouble();

            Point3D secondPoint = new Point3D();
            secondPoint.X = reader.ReadDouble();
            secondPoint.Y = reader.ReadDouble();
            secondPoint.Z = reader.ReadDouble();

            Vector3D firstVector = new Vector3D();
            firstVector.X = reader.ReadDouble();
            firstVector.Y = reader.ReadDouble();
            firstVector.Z = reader.ReadDouble();

            Vector3D secondVector = new Vector3D();
            secondVector.X = reader.ReadDouble();
            secondVector.Y = reader.ReadDouble();
            secondVector.Z = reader.ReadDouble();

            int firstCopies = reader.ReadInt32();
            int secondCopies = reader.ReadInt32();

            double firstSpacing = reader.ReadDouble();
            double secondSpacing = reader.ReadDouble();

            bool twoD = reader.ReadBoolean();
            // Distinct from the record's own UID; the constructor takes both.
            string uid = reader.ReadString();

            CopyNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new CopyNode(UID, Name, uid, cad_project.GeomGraph, firstPoint, secondPoint, firstVector, secondVector, firstCopies, secondCopies, firstSpacing, secondSpacing, twoD);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Sweep record: common header, close-volume and reverse-path flags, a 2D profile point, a
        /// 3D profile normal and a roll angle.
        /// </summary>
        private CAD3DNode LoadSweepNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            bool close_volume = reader.ReadBoolean();
            bool reverse_path = reader.ReadBoolean();

            double profilePoint_x = reader.ReadDouble();
            double profilePoint_y = reader.ReadDouble();
            Point2D profilePoint = new Point2D(profilePoint_x, profilePoint_y);

            double profileNormal_x = reader.ReadDouble();
            double profileNormal_y = reader.ReadDouble();
            double profileNormal_z = reader.ReadDouble();
            Vector3D profileNormal = new Vector3D(profileNormal_x, profileNormal_y, profileNormal_z);

            double profileRollAngle = reader.ReadDouble();

            SweepNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SweepNode(UID, Name, null, null,
                                  close_volume, reverse_path,
                                  profilePoint,
                                  profileNormal,
                                  profileRollAngle,
                                  cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Transformation record: common header, then either the sentinel string (no matrix) or
        /// another string followed by 16 doubles.
        /// </summary>
        private CAD3DNode LoadTransformationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            Transformation t = null;
            // Any string other than the sentinel means a matrix follows. The string's own content
            // is not used.
            if (reader.ReadString() != "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}")
            {
                // The 16 doubles fill the 4 by 4 matrix row by row: j is the row and k the column,
                // so the fifth value read becomes trans[1, 0].
                double[,] trans = new double[4, 4];
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        trans[j, k] = reader.ReadDouble();
                    }
                }
                t = new Transformation(trans);
            }
            TransformationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new TransformationNode(UID, Name, null, t, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Sub-entity transformation record: common header, an optional matrix as in the
        /// transformation record, then a count-prefixed list of pieces. Each piece is an owner UID,
        /// an entity and an int level. The pieces are held back until LoadParentsChildren.
        /// </summary>
        private CAD3DNode LoadSubEntityTransformationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            Transformation t = null;
            if (reader.ReadString() != "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}")
            {
                double[,] trans = new double[4, 4];
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        trans[j, k] = reader.ReadDouble();
                    }
                }
                t = new Transformation(trans);
            }

            int numPieces = reader.ReadInt32();
            List<PieceData> pieces = new List<PieceData>(numPieces);
            for (int j = 0; j < numPieces; j++)
            {
                PieceData pd = new PieceData();
                // Owners are stored by ID because they may not have been read yet.
                pd.SuperEntityID = reader.ReadString();
                LegacyEyeshotBinReader ly_reader = new LegacyEyeshotBinReader(reader);
                pd.Piece = ly_reader.LoadElement();
                pd.Level = (EntityLevel)reader.ReadInt32();
                pieces.Add(pd);
            }

            // Dictionary.Add throws if two records share this UID.
            operationPieces.Add(UID, pieces);

            SubEntityTransformationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SubEntityTransformationNode(UID, Name, null, null, t, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Union record: common header only.
        /// </summary>
        private CAD3DNode LoadUnionNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            UnionNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new UnionNode(UID, Name, null, cad_project.GeomGraph, null, null);
            });
            n.Role = Role;
            return n;
        }


        private void LoadSegmentPath(out SegmentPath segment_path)
        {
            string path_name = reader.ReadString();
            string ref_geom_id = reader.ReadString();
            bool ref_geom_is_path = reader.ReadBoolean();
            bool path_reversed = reader.ReadBoolean();
            double ref_vector_x = reader.ReadDouble();
            double ref_vector_y = reader.ReadDouble();
            double ref_vector_z = reader.ReadDouble();

            GeometryNode ref_geom = null;
            // A forward reference or a skipped record leaves ref_geom null, because nodes holds
            // only what has been read so far.
            if (ref_geom_id != "<none>"
                && nodes.Contains(ref_geom_id))
            {
                ref_geom = nodes[ref_geom_id] as GeometryNode;
            }

            LegacyEyeshotBinReader ly_reader = new LegacyEyeshotBinReader(reader);
            Entity e = ly_reader.LoadElement();

            // The entity is cast with `as`, so a non-curve element gives a null curve.
            segment_path = new SegmentPath(path_name, e as ICurve, ref_geom,
                                           ref_geom_is_path, path_reversed,
                                           new Vector3D(ref_vector_x, ref_vector_y, ref_vector_z));

        }

        /// <summary>
        /// Segment record: common header, a segment path, a count-prefixed list of segment lengths
        /// and a direction-flipped flag.
        /// </summary>
        private CAD3DNode LoadSegmentNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            SegmentPath segment_path;
            LoadSegmentPath(out segment_path);

            int numSegments = reader.ReadInt32();
            List<double> segmentLengths = new List<double>(numSegments);
            for (int j = 0; j < numSegments; j++)
            {
                segmentLengths.Add(reader.ReadDouble());
            }
            bool directionFlipped = reader.ReadBoolean();

            SegmentNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SegmentNode(UID, Name, null, segment_path, segmentLengths, directionFlipped, cad_project.GeomGraph, null, null);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Section-by-plane record: common header only.
        /// </summary>
        private CAD3DNode LoadSectionGeomByPlaneNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            SectionGeomByPlaneNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SectionGeomByPlaneNode(UID, Name, null, null, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }
        /// <summary>
        /// Planar polygon record: common header only. The constructor receives -1 and no inputs.
        /// </summary>
        private CAD3DNode LoadPlanarPolygonNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            CreatePlanarPolygonNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new CreatePlanarPolygonNode(UID, Name, null, -1, cad_project.GeomGraph);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Borehole application record: common header only. The graph is cast to SlideModelGraph to
        /// reach its borehole container.
        /// </summary>
        private CAD3DNode LoadBoreholeApplicationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            BoreholeApplicationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new BoreholeApplicationNode(UID, Name, new List<GeometryNode>(),
                                                (cad_project.GeomGraph as SlideModelGraph).BoreholeContainer);
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// Property applicator record: common header, count-prefixed applied pieces, a property
        /// UID, install and removal stage UIDs, and an optional applied-geometry block. The bolt,
        /// load and WP_Load operation loaders reuse this layout.
        /// </summary>
        private CAD3DNode LoadPropertyApplicatorNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            // load apply_on stuff
            int applyOnSize = reader.ReadInt32();
            // Each piece holds a parent UID, an entity, an int level, then five ints: point index,
            // two values that are read and discarded, face index and path index.
            List<EntityPiece> parentPieces = new List<EntityPiece>(applyOnSize);
            for (int j = 0; j < applyOnSize; j++)
            {
                string parent_id = reader.ReadString();
                LegacyEyeshotBinReader ly_reader = new LegacyEyeshotBinReader(reader);
                Entity piece = ly_reader.LoadElement();
                EntityLevel level = (EntityLevel)reader.ReadInt32();
                int point_index = reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt32();
                int face_index = reader.ReadInt32();
                int path_index = reader.ReadInt32();
                int index = -1;

                // Which stored index is used depends on the piece type. A face uses the face
                // index, a linear path the path index, and a point the point index; any other type
                // keeps -1.
                if (piece is IFace)
                {
                    index = face_index;
                }
                else if (piece is LinearPath)
                {
                    index = path_index;
                }
                else if (piece is Point)
                {
                    index = point_index;
                }
                // The parent is resolved immediately, so the parent geometry must come earlier in
                // the file.
                parentPieces.Add(new RFC.EntityPiece(nodes[parent_id] as GeometryNode, piece, level, index));
            }

            PropertyData appliedProperty = null;
            // The applied property is looked up directly, with no sentinel check.
            string up_pd_unique_id = reader.ReadString();
            appliedProperty = propertyData[up_pd_unique_id];

            BoundaryApplicationDuration duration = new BoundaryApplicationDuration();
            // Stages are stored as UIDs. The special before-first and after-last markers are
            // matched by UID first, since they are not in the copied stage list.
            string instStageUID = reader.ReadString();
            string remStageUID = reader.ReadString();
            if (instStageUID == RFC.Stage.BEFORE_FIRST.UID)
                duration.InstallationStage = RFC.Stage.BEFORE_FIRST;
            else
                duration.InstallationStage = stages[instStageUID];
            if (remStageUID == RFC.Stage.AFTER_LAST.UID)
                duration.RemovalStage = RFC.Stage.AFTER_LAST;
            else
                duration.RemovalStage = stages[remStageUID];

            List<Tuple<Entity, EntityLevel, List<int>>> viewEntities = null;
            // Peek-and-rewind as with sub-entity indices: without the "HasAppliedGeometry" tag the
            // stream goes back and viewEntities stays null.
            long save_last_pos = reader.BaseStream.Position;
            if (reader.ReadString() != "HasAppliedGeometry")
            {
                // step back
                reader.BaseStream.Position = save_last_pos;
            }
            else
            {
                // Each entry is an entity, an int level and a count-prefixed list of int indices.
                int numAttEntities = reader.ReadInt32();
                viewEntities = new List<Tuple<Entity, EntityLevel, List<int>>>(numAttEntities);
                for (int j = 0; j < numAttEntities; j++)
                {
                    LegacyEyeshotBinReader ly_reader = new LegacyEyeshotBinReader(reader);
                    Entity entity = ly_reader.LoadElement();
                    EntityLevel level = (EntityLevel)reader.ReadInt32();
                    int numIndices = reader.ReadInt32();
                    List<int> indices = new List<int>(numIndices);
                    for (int k = 0; k < numIndices; k++)
                    {
                        indices.Add(reader.ReadInt32());
                    }
                    viewEntities.Add(new Tuple<Entity, EntityLevel, List<int>>(entity, level, indices));
                }
            }

            PropertyApplicatorNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                // The constructor overload depends on whether the optional block was present.
                if (viewEntities == null)
                {
                    n = new PropertyApplicatorNode(UID, Name,
                                                   new List<GeometryNode>(), parentPieces,
                                                   appliedProperty,
                                                   duration, cad_project.GeomGraph);
                }
                else
                {
                    n = new PropertyApplicatorNode(UID, Name,
                                                   new List<GeometryNode>(), parentPieces,
                                                   viewEntities,
                                                   appliedProperty,
                                                   duration, cad_project.GeomGraph);
                }
            });
            n.Role = Role;
            return n;
        }

        /// <summary>
        /// The stored layout is identical to a property applicator, so the record is read by that
        /// loader and then rebuilt as a bolt operation from its UID, name, pieces, property,
        /// duration and graph. The intermediate node is not returned, and the bolt properties are
        /// attached later by the bolt geometry record.
        /// </summary>
        private CAD3DNode LoadBoltOperationNode(out List<string> parents, out List<string> children)
        {
            PropertyApplicatorNode n = LoadPropertyApplicatorNode(out parents, out children) as PropertyApplicatorNode;

            SlideBoltOperationNode nn = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                nn = new SlideBoltOperationNode(n.UID, n.Name,
                                                new List<GeometryNode>(), n.SubEntityPieces, null, null,
                                                n.AppliedProperty, null,
                                                n.Duration, n.GeomGraph, null, null, null);
            });
            return nn;
        }

        /// <summary>
        /// Load operation record: read as a property applicator, then rebuilt as a load operation
        /// with the same UID, name, pieces, property, duration and graph.
        /// </summary>
        private CAD3DNode LoadLoadOperationNode(out List<string> parents, out List<string> children)
        {
            PropertyApplicatorNode n = LoadPropertyApplicatorNode(out parents, out children) as PropertyApplicatorNode;

            LoadOperationNode nn = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                nn = new LoadOperationNode(n.UID, n.Name,
                                           new List<GeometryNode>(), n.SubEntityPieces, n.AppliedProperty,
                                           n.Duration, n.GeomGraph, null, null, null);
            });
            return nn;
        }
        /// <summary>
        /// Water surface operation record: common header, a property UID and a parent-deletable
        /// flag. The property is kept only if it is water surface data; any other type gives null.
        /// </summary>
        private CAD3DNode LoadWaterSurfaceOperationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            PropertyData appliedProperty = null;
            string up_pd_unique_id = reader.ReadString();

            // The lookup result is type-tested; the UID is not compared against the sentinel
            // string.
            if (propertyData[up_pd_unique_id] is WaterSurfaceData)
            {
                appliedProperty = propertyData[up_pd_unique_id] as WaterSurfaceData;
            }
            bool isParentDeletable = reader.ReadBoolean();

            WaterSurfaceOperationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new WaterSurfaceOperationNode(UID, Name, appliedProperty, cad_project.GeomGraph, isParentDeletable);
            });
            return n;
        }

        /// <summary>
        /// WP_Load operation record: read as a property applicator, then rebuilt as a WP_Load
        /// operation.
        /// </summary>
        private CAD3DNode LoadWP_LoadOperationNode(out List<string> parents, out List<string> children)
        {
            PropertyApplicatorNode n = LoadPropertyApplicatorNode(out parents, out children) as PropertyApplicatorNode;

            WP_LoadOperationNode nn = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                nn = new WP_LoadOperationNode(n.UID, n.Name,
                                              new List<GeometryNode>(), n.SubEntityPieces, n.AppliedProperty,
                                              n.Duration, n.GeomGraph);
            });
            return nn;
        }

        /// <summary>
        /// Reads a label type string. The sentinel gives null. Only the leader-and-borehole-image
        /// type is built and deserialized; any other type name reads nothing further and returns
        /// null.
        /// </summary>
        private LabelModel LoadLabelModel()
        {
            LabelModel answer = null;
            string label_id = reader.ReadString();
            if (label_id != "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}")
            {
                if (label_id == "RFC.LeaderAndBoreholeImageModel")
                {
                    answer = new LeaderAndBoreholeImageModel();
                    // Label bodies are always deserialized with a fixed 1.001 format version, not
                    // the file's version.
                    answer.fromSerialObject(reader, 1.001, null);
                }
            }
            return answer;
        }

        /// <summary>
        /// WP_Load geometry record: boundary-application layout only. It is set up outside the
        /// GUI-thread call and, like the load geometry node, does not apply the external-divided
        /// flag.
        /// </summary>
        private CAD3DNode LoadWP_LoadNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            EntityLevel appliedOn;
            List<int> subEntitiesIdx;
            LabelModel label;
            List<Tuple<string, string>> appliedProperties;
            bool isExternalDivided, isSelected;
            SubEntityList sub;
            LoadCommonBoundaryApplicationGeometryNodeData(out UID, out Name, out Role, out parents, out children,
                                                          out origEntity, out cleanEntity,
                                                          out label, out isExternalDivided, out appliedProperties,
                                                          out isSelected, out sub,
                                                          out appliedOn, out subEntitiesIdx);

            WP_LoadNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new WP_LoadNode(
                    UID, Name, origEntity, cleanEntity,
                    appliedOn, subEntitiesIdx, label,
                    cad_project.GeomGraph, true);
            });
            GeometryNode.SetEntityData(cleanEntity, n);
            n.Role = Role;
            foreach (var Prop in appliedProperties)
            {
                if (!stages.Contains(Prop.Item1)) continue;
                n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
            }
            n.IsSelected = isSelected;
            return n;
        }

        /// <summary>
        /// Pore pressure point set record: common geometry data. The label, external-divided flag
        /// and sub-mesh are read but not used.
        /// </summary>
        private CAD3DNode LoadPWPPointSetNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            PWPPointSetNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new PWPPointSetNode(UID, Name, origEntity, cleanEntity, cad_project.GeomGraph);
            });
            GeometryNode.SetEntityData(cleanEntity, n);
            n.Role = Role;
            foreach (var Prop in appliedProperties)
            {
                if (!stages.Contains(Prop.Item1)) continue;
                n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
            }
            n.IsSelected = isSelected;
            return n;
        }

        /// <summary>
        /// User-defined surface record: uses the no-entity layout, so origEntity is null when
        /// passed to the constructor. The role is forced to the surface constant and selection is
        /// not set.
        /// </summary>
        private CAD3DNode LoadSurfaceNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            // The stream stores no entities or sub-mesh for this type; reading the full geometry
            // layout here would misalign every later record.
            LoadNoEntityCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            SurfaceNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SurfaceNode(UID, Name, origEntity, cad_project.GeomGraph);
            });
            n.Role = CAD3DGraph.SURFACE_ROLE;
            foreach (var Prop in appliedProperties)
            {
                if (!stages.Contains(Prop.Item1)) continue;
                n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
            }
            return n;
        }

        /// <summary>
        /// NURBS control-point grid record: common geometry data; the constructor's first argument
        /// is null. Role and stage properties are applied, while label, flags and sub-mesh are
        /// ignored.
        /// </summary>
        private CAD3DNode LoadNurbCPGridNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            NurbControlPointGridNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new NurbControlPointGridNode(null, UID, Name, origEntity, cleanEntity, cad_project.GeomGraph);
            });
            n.Role = Role;
            foreach (var Prop in appliedProperties)
            {
                if (!stages.Contains(Prop.Item1)) continue;
                n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
            }
            return n;
        }

        /// <summary>
        /// Anisotropic surface operation record: common header, property UID and parent-deletable
        /// flag. Either anisotropic data type is accepted; any other type gives null.
        /// </summary>
        private CAD3DNode LoadAnisotropicSurfaceOperationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            PropertyData appliedProperty = null;
            string up_pd_unique_id = reader.ReadString();

            if (propertyData[up_pd_unique_id] is AnisotropicSurfaceData)
            {
                appliedProperty = propertyData[up_pd_unique_id] as AnisotropicSurfaceData;
            }
            else if (propertyData[up_pd_unique_id] is AnisotropicSurfaceByLocationData)
            {
                appliedProperty = propertyData[up_pd_unique_id] as AnisotropicSurfaceByLocationData;
            }

            bool isParentDeletable = reader.ReadBoolean();

            AnisotropicSurfaceOperationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new AnisotropicSurfaceOperationNode(UID, Name, appliedProperty, cad_project.GeomGraph, isParentDeletable);
            });
            return n;
        }

        /// <summary>
        /// Tension crack operation record: same layout as the anisotropic one. Either tension crack
        /// data type is accepted; any other type gives null.
        /// </summary>
        private CAD3DNode LoadTensionCrackOperationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            PropertyData appliedProperty = null;
            string up_pd_unique_id = reader.ReadString();

            if (propertyData[up_pd_unique_id] is TensionCrackData)
            {
                appliedProperty = propertyData[up_pd_unique_id] as TensionCrackData;
            }
            else if (propertyData[up_pd_unique_id] is TensionCrackByLocationData)
            {
                appliedProperty = propertyData[up_pd_unique_id] as TensionCrackByLocationData;
            }

            bool isParentDeletable = reader.ReadBoolean();

            TensionCrackOperationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new TensionCrackOperationNode(UID, Name, appliedProperty, cad_project.GeomGraph, isParentDeletable);
            });
            return n;
        }

        /// <summary>
        /// Anisotropic surface geometry record: common geometry data, with all setup inside the
        /// GUI-thread call.
        /// </summary>
        private CAD3DNode LoadAnisotropicSurfaceGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            AnisotropicSurfaceGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new AnisotropicSurfaceGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Slope limit operation record: common header, property UID and parent-deletable flag.
        /// Only slope limit data is kept.
        /// </summary>
        private CAD3DNode LoadSlopeLimitOperationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            PropertyData appliedProperty = null;
            string up_pd_unique_id = reader.ReadString();
            if (propertyData[up_pd_unique_id] is SlopeLimitData)
            {
                appliedProperty = propertyData[up_pd_unique_id] as SlopeLimitData;
            }
            bool isParentDeletable = reader.ReadBoolean();

            SlopeLimitOperationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SlopeLimitOperationNode(UID, Name, appliedProperty, cad_project.GeomGraph, isParentDeletable);
            });
            return n;
        }

        /// <summary>
        /// Slope limit geometry record: common geometry data, with all setup inside the GUI-thread
        /// call.
        /// </summary>
        private CAD3DNode LoadSlopeLimitGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            SlopeLimitGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SlopeLimitGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Slope limit area record: common geometry data. The stored label is read but discarded,
        /// and the node is built with null in its place.
        /// </summary>
        private CAD3DNode LoadSlopeLimitAreaNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            LabelModel tmpLabel;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out tmpLabel, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            SlopeLimitAreaNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new SlopeLimitAreaNode(UID, Name, origEntity, cleanEntity, null, cad_project.GeomGraph, true, null);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Weak layer geometry record: common geometry data, with all setup inside the GUI-thread
        /// call.
        /// </summary>
        private CAD3DNode LoadWeakLayerGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            WeakLayerSurfaceGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new WeakLayerSurfaceGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Weak layer by location record: same layout and setup as the other by-location records.
        /// </summary>
        private CAD3DNode LoadWeakLayerSurfaceByLocationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            WeakLayerSurfaceByLocationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new WeakLayerSurfaceByLocationNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Weak layer operation record: common header, property UID and parent-deletable flag. Only
        /// weak layer data is kept; other types give null.
        /// </summary>
        private CAD3DNode LoadWeakLayerOperationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            PropertyData appliedProperty = null;
            string up_pd_unique_id = reader.ReadString();
            if (propertyData[up_pd_unique_id] is WeakLayerSurfaceData)
            {
                appliedProperty = propertyData[up_pd_unique_id] as WeakLayerSurfaceData;
            }
            bool isParentDeletable = reader.ReadBoolean();

            WeakLayerSurfaceOperationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new WeakLayerSurfaceOperationNode(UID, Name, appliedProperty as WeakLayerSurfaceData, cad_project.GeomGraph, isParentDeletable);
            });
            return n;
        }

        /// <summary>
        /// User-defined surface geometry record: common geometry data, with all setup inside the
        /// GUI-thread call.
        /// </summary>
        private CAD3DNode LoadUserDefinedGeometryNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            UserDefinedSurfaceGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new UserDefinedSurfaceGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// User-defined surface operation record: common header, property UID and parent-deletable
        /// flag. Only user-defined surface data is kept.
        /// </summary>
        private CAD3DNode LoadUserDefinedOperationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            PropertyData appliedProperty = null;
            string up_pd_unique_id = reader.ReadString();
            if (propertyData[up_pd_unique_id] is UserDefinedSurfaceData)
            {
                appliedProperty = propertyData[up_pd_unique_id] as UserDefinedSurfaceData;
            }
            bool isParentDeletable = reader.ReadBoolean();

            UserDefinedSurfaceOperationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new UserDefinedSurfaceOperationNode(UID, Name, appliedProperty as UserDefinedSurfaceData, cad_project.GeomGraph, isParentDeletable);
            });
            return n;
        }

        /// <summary>
        /// Annotation record: common geometry data, then an int annotation type and that type's
        /// parameters. The stored label is discarded.
        /// </summary>
        private CAD3DNode LoadAnnotationNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            LabelModel tmpLabel;
            bool isExternalDivided;
            SubEntityList sub;
            LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out tmpLabel, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            AnnotationNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                // annotation type discriminator comes before parameter serialization
                AnnotationParameters p = AnnotationParameters.CreateNewParameters((RFC.eAnnotationType)reader.ReadInt32());
                p.fromSerialObject(reader, 1.001, null);
                n = new AnnotationNode(UID, Name, origEntity, cleanEntity, cad_project.GeomGraph, p);
                GeometryNode.SetEntityData(cleanEntity, n);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }

        /// <summary>
        /// Grid search record: uses the no-entity layout, so both entities passed to the
        /// constructor are null. The last constructor argument is false.
        /// </summary>
        private CAD3DNode LoadGridSearchNode(out List<string> parents, out List<string> children)
        {
            string UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided, isSelected;
            List<Tuple<string, string>> appliedProperties;
            SubEntityList sub;
            // As with surface records, the stream holds no entities or sub-mesh here, so the
            // no-entity reader keeps the cursor aligned.
            LoadNoEntityCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out sub);

            GridSearchGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI(() =>
            {
                n = new GridSearchGeometryNode(UID, Name, origEntity, cleanEntity, null, label, cad_project.GeomGraph, false);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var Prop in appliedProperties)
                {
                    if (!stages.Contains(Prop.Item1)) continue;
                    n.ApplyProperty(stages[Prop.Item1], Prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : propertyData[Prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            return n;
        }
    }
}
