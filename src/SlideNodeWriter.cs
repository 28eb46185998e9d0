/*
 * Serializes a project's geometry graph into a hierarchical document, adding Slide3 node types on
 * top of the base NodeWriter. WriteHeader writes the root label and geometry node version
 * metadata. WriteBody walks project.GeomGraph.Nodes on the GUI thread and opens one document
 * object per node. It then calls WriteNode, which tries the base writer first and otherwise
 * dispatches on the type string to a Create method that writes into _shCurrentNodeObject. The
 * order of writes inside each Create method is the stored layout, so any reader must consume the
 * fields in the same sequence.
 */
using devDept.Geometry;
using RFC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;

namespace Slide3
{
    public class SlideNodeWriter : NodeWriter
    {
        public const string SLIDE_MODEL_GRAPH_FILE_VERSION_LABEL = "SLIDE_MODEL_GRAPH_FILE_VERSION";
        public const double SLIDE_MODEL_GRAPH_FILE_VERSION = 2.007;

        /// <summary>
        /// Root element label that WriteHeader passes to WriteHeaderWithRootLabel.
        /// </summary>
        public const string SLIDE_MODEL_GRAPH_FILE_ROOT_LABEL = "SLIDE_MODEL_GRAPH";

        public SlideNodeWriter(Project project_) : base(project_) { }

        /// <summary>
        /// Opens the document under the model graph root label, then records the geometry node
        /// version (1.001) with the F3 format string, the standard three-decimal fixed-point
        /// format.
        /// </summary>
        override protected void WriteHeader(System.IO.Stream geometry_stream)
        {

            WriteHeaderWithRootLabel(geometry_stream, SLIDE_MODEL_GRAPH_FILE_ROOT_LABEL);
            _shDoc.addVersionMetadata(PersisterConstants.SLIDE3_GEOMETRY_NODE_VERSION_LABEL, PersisterConstants.SLIDE3_GEOMETRY_NODE_VERSION, "F3");

        }


        /// <summary>
        /// Returns true when the node was written, either by the base writer or by one of the
        /// Slide3 cases below. It returns false for the ignored result types and for a null node.
        /// WriteBody does not read this value, so an object is still opened and closed for a node
        /// that returns false.
        /// </summary>
        override protected bool WriteNode(String nodeType, CAD3DNode node)
        {
            // Shared node types are handled by the base writer first, and a type it writes never
            // reaches the Slide3 cases.
            if (base.WriteNode(nodeType, node))
                return true;

            // Each case name is matched against the node's FileLabel or type string and picks the
            // Create method whose write order defines that node's layout.
            switch (nodeType)
            {
                case "BoreholeApplicationNode":
                    BoreholeApplicationNode bhan = node as BoreholeApplicationNode;
                    CreateBoreholeApplicationNode(bhan);
                    break;

                case "BoreholeNode":
                    BoreholeNode bhn = node as BoreholeNode;
                    CreateBoreholeNode(bhn);
                    break;

                case "PWPPointSetNode":
                    PWPPointSetNode pwpn = node as PWPPointSetNode;
                    CreatePWPPointSetNode(pwpn);
                    break;

                case "WP_LoadNode":
                    WP_LoadNode wpn = node as WP_LoadNode;
                    CreateWP_LoadNode(wpn);
                    break;

                case "WP_LoadOperationNode":
                    WP_LoadOperationNode wplon = node as WP_LoadOperationNode;
                    CreateWP_LoadOperationNode(wplon);
                    break;

                case "BoltOperationNode":
                    SlideBoltOperationNode bon = node as SlideBoltOperationNode;
                    CreateBoltOperationNode(bon);
                    break;

                case "BoltGeometryNode":
                    SlideBoltGeometryNode bgn = node as SlideBoltGeometryNode;
                    CreateBoltGeometryNode(bgn);
                    break;


                case "LoadOperationNode":
                    LoadOperationNode lon = node as LoadOperationNode;
                    CreateLoadOperationNode(lon);
                    break;

                case "LoadGeometryNode":
                    LoadGeometryNode lgn = node as LoadGeometryNode;
                    CreateLoadGeometryNode(lgn);
                    break;

                case "UserDefSurfaceNode":
                    SurfaceNode userdefsn = node as SurfaceNode;
                    CreateSurfaceNode(userdefsn);
                    break;

                case "NurbCPGrid":
                    NurbControlPointGridNode rs_nurbs = node as NurbControlPointGridNode;
                    CreateNurbCPGridNode(rs_nurbs);
                    break;

                case "AnisotropicSurfaceOperationNode":
                    AnisotropicSurfaceOperationNode anisotropicSurfaceOperationNode = node as AnisotropicSurfaceOperationNode;
                    CreateAnisotropicSurfaceOperationNode(anisotropicSurfaceOperationNode);
                    break;

                case "AnisotropicSurfaceGeometryNode":
                    AnisotropicSurfaceGeometryNode anisotropicSurfaceGeometryNode = node as AnisotropicSurfaceGeometryNode;
                    CreateAnisotropicSurfaceGeometryNode(anisotropicSurfaceGeometryNode);
                    break;

                case "AnisotropicSurfaceByLocationNode":
                    AnisotropicSurfaceByLocationNode anisotropicSurfaceByLocationNode = node as AnisotropicSurfaceByLocationNode;
                    CreateAnisotropicSurfaceByLocationNode(anisotropicSurfaceByLocationNode);
                    break;

                case "SlopeLimitOperationNode":
                    SlopeLimitOperationNode linop = node as SlopeLimitOperationNode;
                    CreateSlopeLimitOperationNode(linop);
                    break;

                case "SlopeLimitGeometryNode":
                    SlopeLimitGeometryNode slgn = node as SlopeLimitGeometryNode;
                    CreateSlopeLimitGeometryNode(slgn);
                    break;

                case "FocusSearchGeometryNode":
                    FocusSearchGeometryNode fgn = node as FocusSearchGeometryNode;
                    CreateFocusSearchGeometryNode(fgn);
                    break;

                case "WeakLayerSurfaceOperationNode":
                    WeakLayerSurfaceOperationNode weakLayerSurfaceOperationNode = node as WeakLayerSurfaceOperationNode;
                    CreateWeakLayerOperationNode(weakLayerSurfaceOperationNode);
                    break;

                case "WeakLayerSurfaceGeometryNode":
                    WeakLayerSurfaceGeometryNode weakLayerSurfaceGeometryNode = node as WeakLayerSurfaceGeometryNode;
                    CreateWeakLayerGeometryNode(weakLayerSurfaceGeometryNode);
                    break;

                case "WeakLayerSurfaceByLocationNode":
                    WeakLayerSurfaceByLocationNode weakLayerSurfaceByLocationNode = node as WeakLayerSurfaceByLocationNode;
                    CreateWeakLayerByLocationNode(weakLayerSurfaceByLocationNode);
                    break;

                case "MultiplanarSurfaceOperationNode":
                    MultiplanarSurfaceOperationNode dn = node as MultiplanarSurfaceOperationNode;
                    CreateMultiPlanarOperationNode(dn);
                    break;

                case "MultiplanarSurfaceGeometryNode":
                    MultiplanarSurfaceGeometryNode msgn = node as MultiplanarSurfaceGeometryNode;
                    CreateMultiPlanarGeometryNode(msgn);
                    break;

                case "UserDefinedSurfaceOperationNode":
                    UserDefinedSurfaceOperationNode os = node as UserDefinedSurfaceOperationNode;
                    CreateUserDefinedOperationNode(os);
                    break;

                case "UserDefinedSurfaceGeometryNode":
                    UserDefinedSurfaceGeometryNode sgn = node as UserDefinedSurfaceGeometryNode;
                    CreateUserDefinedGeometryNode(sgn);
                    break;

                case "TensionCrackOperationNode":
                    TensionCrackOperationNode tcon = node as TensionCrackOperationNode;
                    CreateTensionCrackOperationNode(tcon);
                    break;


                case "TensionCrackGeometryNode":
                    TensionCrackGeometryNode tcgn = node as TensionCrackGeometryNode;
                    CreateTensionCrackGeometryNode(tcgn);
                    break;

                case "TensionCrackByLocationNode":
                    TensionCrackByLocationNode tcbln = node as TensionCrackByLocationNode;
                    CreateTensionCrackByLocationNode(tcbln);
                    break;

                // These slope limit variants compile as arguments to CreateSlopeLimitGeometryNode,
                // so they share its layout of common geometry data only.
                case "SlopeLimitAreaNode":
                    SlopeLimitAreaNode slan = node as SlopeLimitAreaNode;
                    CreateSlopeLimitGeometryNode(slan);
                    break;

                case "SlopeLimitEntityNode":
                    SlopeLimitEntityNode sleg = node as SlopeLimitEntityNode;
                    CreateSlopeLimitGeometryNode(sleg);
                    break;

                case "SlopeLimitNonProjectionSurfaceNode":
                    SlopeLimitNonProjectionSurfaceNode slnpg = node as SlopeLimitNonProjectionSurfaceNode;
                    CreateSlopeLimitGeometryNode(slnpg);
                    break;

                case "SlopeLimitZLimitSurfaceNode":
                    SlopeLimitZLimitSurfaceNode slzlg = node as SlopeLimitZLimitSurfaceNode;
                    CreateSlopeLimitGeometryNode(slzlg);
                    break;

                case "GridSearchGeometryNode":
                    GridSearchGeometryNode ggn = node as GridSearchGeometryNode;
                    CreateGridSearchGeometryNode(ggn);
                    break;

                case "MultiplanarIntersectedPlanesNode":
                    MultiplanarIntersectedPlanesNode qn = node as MultiplanarIntersectedPlanesNode;
                    CreateMultiPlanarIntersectedGeometryNode(qn);
                    break;

                case "SlideSectionNode":
                    SlideSectionNode ssn = node as SlideSectionNode;
                    CreateSectionNode(ssn);
                    break;

                case "SlideMultiSectionOperationNode":
                    SlideMultiSectionOperationNode smson = node as SlideMultiSectionOperationNode;
                    CreateMultiSectionOperationNode(smson);
                    break;


                case "SlideSectionCutNode":
                    SlideSectionCutNode sscn = node as SlideSectionCutNode;
                    CreateSlideSectionCutNode(sscn);
                    break;

                //ignored types
                case "SurfaceResultNode":
                case "AllResultNode":
                case "BombardmentNode":
                case "CuttingPlaneResultNode":
                case "SurfaceSafetyMapNode":
                case "DiscreteFunctionPointSetNode":
                case "BlockModelNode":

                    // Result and block model node types add nothing to the document here, and the
                    // false return tells the caller that no Slide3 data was written for them.
                    return false;

                // Shared types that don't have any new Slide3 properties.
                case "PlaneQueryNode":
                case "PolylineQueryNode":
                case "FluidFlowQueryNode":
                case "StressRibbonQueryNode":
                case "IsosurfaceNode":
                case "DischargeSectionQueryOperationNode":
                case "DischargeSectionQueryGeometryNode":
                case "YieldedElementSet":
                case "ExteriorQueryNode":
                case "ExcavationQueryNode":
                case "ModelFacetQueryOperationNode":
                case "ModelFacetQueryNode":
                case "BoltContourOperationNode":
                case "BoltContourGeometryNode":
                case "PWPInterpolationSurfaceOperationNode":
                case "PWPInterpolationSurfaceGeometryNode":
                case "DischargeSectionOperationNode":
                case "DischargeSectionGeometryNode":
                case "MeshRefinementNode":
                case "MeshGeometryNode":
                case "MeshOperationNode":
                case "MeshOperationNode2017":
                case "SSRGeomNode":
                case "SSRExcludeGeomNode":

                // The shared query, mesh and discharge types above fall through to this default
                // because they carry no Slide3-only fields. Only the null check applies to them.
                default:
                    if (node == null) return false;
                    break;
            }

            // A dispatched case counts as written only when the node reference is non-null.
            return node != null;
        }

        /// <summary>
        /// Runs as the background worker's DoWork handler. The whole loop runs inside ExecOnGUI, so
        /// node writing happens on the GUI thread. If the sender is not an RFCBackgroundWorker, it
        /// returns at once without reporting progress or setting a Result.
        /// </summary>
        override protected void WriteBody(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            RFCBackgroundWorker bw = sender as RFCBackgroundWorker;
            System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
            s.Restart();
            if (bw == null) return;

            bw.LongActionHandler.ExecOnGUI(new Action(() =>
            {
                for (int i = 0; i < project.GeomGraph.Nodes.Count; ++i)
                {
                    CAD3DNode node = project.GeomGraph.Nodes[i];

                    // GetType().ToString() gives the namespace-qualified type name. The case
                    // labels in WriteNode have no namespace, so they match only when FileLabel
                    // supplies the label, or when the base writer recognises the full name.
                    string nodeType = node.GetType().ToString();

                    if (node.FileLabel != "")
                        nodeType = node.FileLabel;

                    // Every Create method writes into the object opened here, so it must exist
                    // before WriteNode runs and must be closed after WriteNode returns.
                    _shCurrentNodeObject = _shRootObject.beginWriteNewObject(nodeType);

                    WriteNode(nodeType, node);
                    // Some of the node writing doesn't keep the UI alive.
                    bw.LongActionHandler.KeepAlive(1000);

                    // Clearing the reference before the object is ended means no node object is
                    // current between nodes.
                    _shCurrentNodeObject = null;

                    _shRootObject.endWriteNewObject();

                    // Progress is reported only after more than 100 ms have passed since the last
                    // report, which limits how often the UI updates.
                    if (bw != null && s.ElapsedMilliseconds > 100)
                    {
                        // This is the fraction of nodes already finished, with a floor of 1. For
                        // example, with 50 nodes, i = 10 gives 100·10/50 = 20, and i = 0 gives
                        // max(1, 0) = 1. The value never reaches 100 inside the loop because i
                        // stays below Count.
                        int p = Math.Max(1, (int)(100.0 * ((double)(i) / (double)(project.GeomGraph.Nodes.Count))));

                        bw.ReportProgress(p);
                        s.Restart();
                    }

                    bw.LongActionHandler.KeepAlive(1000);
                }
                // After the loop, progress is forced to 100 and Result is set to true. With an
                // empty graph the loop body never runs and progress jumps straight to 100.
                if (bw != null)
                {
                    bw.ReportProgress(100);
                    bw.Result = true;
                }
            }));
            return;

        }

        /// <summary>
        /// Writes through the no-entity variant of the geometry data, as grid search nodes do. Most
        /// other geometry nodes here use CreateCommonGeometryNodeData.
        /// </summary>
        protected void CreateSurfaceNode(SurfaceNode n)
        {
            CreateNoEntityGeometryNodeData(n);
        }

        protected void CreateNurbCPGridNode(NurbControlPointGridNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        protected void CreateAnisotropicSurfaceGeometryNode(AnisotropicSurfaceGeometryNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        protected void CreateAnisotropicSurfaceByLocationNode(AnisotropicSurfaceByLocationNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        protected void CreateTensionCrackGeometryNode(TensionCrackGeometryNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        protected void CreateTensionCrackByLocationNode(TensionCrackByLocationNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        protected void CreateSlopeLimitGeometryNode(SlopeLimitGeometryNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        /// <summary>
        /// Writes the common geometry data, followed by the ID of the node's search settings. A
        /// reader must read that ID after the geometry data.
        /// </summary>
        protected void CreateFocusSearchGeometryNode(FocusSearchGeometryNode n)
        {
            CreateCommonGeometryNodeData(n);
            _shCurrentNodeObject.Write(n.settings.ID);
        }


        /// <summary>
        /// Uses the same no-entity layout as user-defined surface nodes.
        /// </summary>
        protected void CreateGridSearchGeometryNode(GridSearchGeometryNode n)
        {
            CreateNoEntityGeometryNodeData(n);
        }


        protected void CreateWeakLayerGeometryNode(WeakLayerSurfaceGeometryNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        protected void CreateWeakLayerByLocationNode(WeakLayerSurfaceByLocationNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        protected void CreateMultiPlanarGeometryNode(MultiplanarSurfaceGeometryNode n)
        {
            CreateCommonGeometryNodeData(n);
        }
        
        /// <summary>
        /// Writes only the common node data, without the geometry data written by the other surface
        /// geometry nodes.
        /// </summary>
        protected void CreateMultiPlanarIntersectedGeometryNode(MultiplanarIntersectedPlanesNode n)
        {
            CreateCommonNodeData(n);
        }

        protected void CreateUserDefinedGeometryNode(UserDefinedSurfaceGeometryNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        /// <summary>
        /// The layout is boundary application geometry, then three blocks, each a count followed by
        /// its items: start points, end points, and the bolt-to-piece index map. The counts are
        /// written separately, so the three lists need not be the same length.
        /// </summary>
        protected void CreateBoltGeometryNode(SlideBoltGeometryNode n)
        {
            CreateBoundaryApplicationGeometryNode(n);

            _shCurrentNodeObject.Write(n.StartLocations.Count);

            foreach (Point3D pt in n.StartLocations)
            {
                // Point coordinates go through the document-level point routine on _shDoc, not
                // through a write on the current node object.
                SerialHierarchicalDocumentWithMetadataExtension.pointToBinary(_shDoc, pt);
            }

            _shCurrentNodeObject.Write(n.EndLocations.Count);

            foreach (Point3D pt in n.EndLocations)
            {
                SerialHierarchicalDocumentWithMetadataExtension.pointToBinary(_shDoc, pt);
            }

            _shCurrentNodeObject.Write(n.BoltIndexToPieceIndex.Count);

            foreach (int idx in n.BoltIndexToPieceIndex)
            {
                _shCurrentNodeObject.Write(idx);
            }
        }

        /// <summary>
        /// A water-pressure load operation stores only the property applicator data.
        /// </summary>
        protected void CreateWP_LoadOperationNode(WP_LoadOperationNode n)
        {
            CreatePropertyApplicatorNode(n);
        }

        protected void CreateWP_LoadNode(WP_LoadNode n)
        {
            CreateBoundaryApplicationGeometryNode(n);
        }

        /// <summary>
        /// PWP point sets store only the common geometry data.
        /// </summary>
        protected void CreatePWPPointSetNode(RFC.PWPPointSetNode n)
        {
            CreateCommonGeometryNodeData(n);
        }

        /// <summary>
        /// The layout is common node data, four plane-equation coefficients, the count of cut
        /// geometry node IDs followed by the IDs, and finally the surface-result flag.
        /// </summary>
        protected void CreateSlideSectionCutNode(SlideSectionCutNode n)
        {
            CreateCommonNodeData(n);

            double[] planeData = n.CutPlane.Plane.Equation.ToArray();

            // Exactly the first four values of the equation array are written, one coefficient per
            // plane equation term.
            for (int i = 0; i < 4; i++)
            {
                _shCurrentNodeObject.Write(planeData[i]);
            }

            _shCurrentNodeObject.Write(n.CutGeometryNodeIDS.Count);

            for (int i = 0; i < n.CutGeometryNodeIDS.Count; i++)
            {
                _shCurrentNodeObject.Write(n.CutGeometryNodeIDS[i]);
            }

            _shCurrentNodeObject.Write(n.IsSurfaceResultCut);
        }


        /// <summary>
        /// Records the bolt version metadata before any bolt data. The bolt application properties
        /// are written before the property applicator data, which is the reverse of the usual
        /// operation-node order.
        /// </summary>
        protected void CreateBoltOperationNode(SlideBoltOperationNode n)
        {
            _shDoc.addVersionMetadata("RFC_BOLT_VERSION_LABEL", 1.001, "F3");
            n.SlideBoltAppProps.toSerialObject(_shCurrentNodeObject, _shDoc);
            CreatePropertyApplicatorNode(n);

            // A node with no wizard parameters gets a default set in bolt-pattern mode. The set is
            // stored on the node itself, so saving also changes the in-memory node.
            if (n.bc_application_parameters == null)
            {
                n.bc_application_parameters = new BCApplicationWizardParameters();
                n.bc_application_parameters.mode = BCGeometryApplicationMode.BOLT_PATTERN;
            }

            // The wizard parameters are always the last field of a bolt operation node.
            n.bc_application_parameters.Write(_shCurrentNodeObject);
        }
        /// <summary>
        /// Surface operation nodes share one layout: common node data, the ID of the property
        /// applied, then whether the parent can be deleted. Weak layer, multiplanar, user-defined,
        /// tension crack and slope limit operation nodes follow the same sequence.
        /// </summary>
        protected void CreateAnisotropicSurfaceOperationNode(AnisotropicSurfaceOperationNode n)
        {
            CreateCommonNodeData(n);

            _shCurrentNodeObject.Write(n.AnisotropicSurfaceProperty.ID);
            _shCurrentNodeObject.Write(n.IsParentDeletable);
        }
        protected void CreateWeakLayerOperationNode(WeakLayerSurfaceOperationNode n)
        {
            CreateCommonNodeData(n);

            _shCurrentNodeObject.Write(n.WeakLayerSurfaceProperty.ID);
            _shCurrentNodeObject.Write(n.IsParentDeletable);
        }

        protected void CreateMultiPlanarOperationNode(MultiplanarSurfaceOperationNode n)
        {
            CreateCommonNodeData(n);

            _shCurrentNodeObject.Write(n.MultiplanarSurfaceProperty.ID);
            _shCurrentNodeObject.Write(n.IsParentDeletable);
        }

        protected void CreateUserDefinedOperationNode(UserDefinedSurfaceOperationNode n)
        {
            CreateCommonNodeData(n);

            _shCurrentNodeObject.Write(n.userDefinedSurfaceProperty.ID);
            _shCurrentNodeObject.Write(n.IsParentDeletable);
        }

        protected void CreateTensionCrackOperationNode(TensionCrackOperationNode n)
        {
            CreateCommonNodeData(n);

            _shCurrentNodeObject.Write(n.TensionCrackProperty.ID);
            _shCurrentNodeObject.Write(n.IsParentDeletable);
        }

        /// <summary>
        /// This uses the same three-field layout as the other operation nodes, with the slope limit
        /// property's ID.
        /// </summary>
        protected void CreateSlopeLimitOperationNode(SlopeLimitOperationNode n)
        {
            CreateCommonNodeData(n);

            _shCurrentNodeObject.Write(n.slopeLimitProperty.ID);
            _shCurrentNodeObject.Write(n.IsParentDeletable);
        }



        /// <summary>
        /// Writes the base section plane data first. The Slide-specific fields are appended only
        /// when the section data is a SlideSectionPlaneNodeData; otherwise nothing extra is
        /// written.
        /// </summary>
        protected override void CreateSectionPlaneNode(SectionPlaneNode section_plane_node)
        {
            base.CreateSectionPlaneNode(section_plane_node);

            SlideSectionPlaneNodeData sp = section_plane_node.section_data as SlideSectionPlaneNodeData;
            if (sp != null)
            {
                _shCurrentNodeObject.Write(sp.ResultFileName);
                _shCurrentNodeObject.Write(sp.Slide2FileLocation);
                _shCurrentNodeObject.WriteEnum(sp.SlopeFailureDirection);
                // The dictionary entry count comes first. Each entry then contributes its own
                // surface count followed by that many surface records.
                _shCurrentNodeObject.Write(sp.AnalysisTypeToMinSurfacesDict.Count);
                foreach (SlideAnalysisTypes type in sp.AnalysisTypeToMinSurfacesDict.Keys)
                {
                    List<GlobalMinimumSurface> examplarList = sp.AnalysisTypeToMinSurfacesDict[type];
                    int minSurfaceCount = examplarList.Count;
                    _shCurrentNodeObject.Write(minSurfaceCount);
                    for (int iMinSurfaces = 0; iMinSurfaces < minSurfaceCount; ++iMinSurfaces)
                    {
                        {
                            // Each surface record is written in this order: ID, data mode, center,
                            // the factor-of-safety count and its analysis type and value pairs,
                            // the vertex count and its vertices, radius, B1, entry point, exit
                            // point, analysis type and FOS.
                            GlobalMinimumSurface examplar = examplarList[iMinSurfaces];
                            _shCurrentNodeObject.Write(examplar.ID);
                            _shCurrentNodeObject.Write(examplar.DataMode);
                            // Two-dimensional coordinates reuse the 3D point routine by building a
                            // Point3D from X and Y only.
                            SerialHierarchicalDocumentWithMetadataExtension.pointToBinary(_shDoc, new Point3D(examplar.Center.X, examplar.Center.Y));
                            _shCurrentNodeObject.Write(examplar.AnalysisTypeToFS.Count);
                            foreach (KeyValuePair<SlideAnalysisTypes, double> pair in examplar.AnalysisTypeToFS)
                            {
                                _shCurrentNodeObject.WriteEnum(pair.Key);
                                _shCurrentNodeObject.Write(pair.Value);
                            }
                            _shCurrentNodeObject.Write(examplar.Vertices.Count);
                            foreach (Point vert in examplar.Vertices)
                            {
                                SerialHierarchicalDocumentWithMetadataExtension.pointToBinary(_shDoc, new Point3D(vert.X, vert.Y));
                            }
                            _shCurrentNodeObject.Write(examplar.Radius);
                            _shCurrentNodeObject.Write(examplar.B1);
                            SerialHierarchicalDocumentWithMetadataExtension.pointToBinary(_shDoc, new Point3D(examplar.EntryPoint.X, examplar.EntryPoint.Y));
                            SerialHierarchicalDocumentWithMetadataExtension.pointToBinary(_shDoc, new Point3D(examplar.ExitPoint.X, examplar.ExitPoint.Y));
                            _shCurrentNodeObject.WriteEnum(examplar.AnalysisType);
                            _shCurrentNodeObject.Write(examplar.FOS);
                        }
                    }
                }
                // Both times are written as XML date-time strings in local-time serialization
                // mode, which includes the local offset in the text.
                _shCurrentNodeObject.Write(XmlConvert.ToString(sp.ResultReadTime, XmlDateTimeSerializationMode.Local));
                _shCurrentNodeObject.Write(XmlConvert.ToString(sp.ExportTime, XmlDateTimeSerializationMode.Local));
                
                // The Slide2 modification flag is the final field of the Slide section data.
                _shCurrentNodeObject.Write(sp.ModifiedInSlide2);
            }
        }
    }
}
