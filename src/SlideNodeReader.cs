/*
 * Turns the stored nodes of a Slide3 model graph into live CAD3DNode objects, one node at a time.
 * ReadNode lets the base NodeReader try each node type first, then matches the type string against
 * Slide-specific types and calls one private loader per type; result, query and mesh types, and
 * any unknown type, are reported as skipped instead. Each loader reads the common data through
 * base helpers, reads its own fields in sequence from _shCurrentNodeObject, builds the node inside
 * LongActionHandler.ExecOnGUI, and applies the stored per-stage properties looked up in stages and
 * propertyData. UpdateBCConnections hides some geometry parents of load and bolt operation nodes,
 * and the section overrides build SectionPlaneNode and SlideMultiSectionOperationNode objects from
 * stored or supplied section data.
 */
using RFC;
using RFC.StageFactors;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Xml;
using Point = System.Windows.Point;

namespace Slide3
{
    /// <summary>
    /// Reader for Slide model graphs. It adds loaders for Slide node types on top of NodeReader and
    /// relies on the base members project, cad_project, stages, propertyData, _shDoc and
    /// _shCurrentNodeObject, which are filled in by the base reader.
    /// </summary>
    public class SlideNodeReader : NodeReader
    {
        /// <summary>
        /// All state comes from the base reader. This constructor only hands the project on.
        /// </summary>
        public SlideNodeReader(Project project_) : base(project_)
        { }

        /// <summary>
        /// Returns a node, or sets skipNode, for one stored node of type nodeType. Every path shown
        /// returns true, so callers learn that a node was dropped from skipNode, not from the
        /// return value. The parents and children lists are filled with the UIDs the loaders read
        /// from the common node data.
        /// </summary>
        protected override bool ReadNode(string nodeType, out CAD3DNode newn, out bool skipNode, out List<string> parents, out List<string> children, GeometryNodesReadArgs readArgs)
        {
            parents = new List<string>();
            children = new List<string>();
            newn = null;

            // The base reader gets the first chance. If it builds the node, the same Arxive step
            // used at the end of this method is applied to that node, and the base reader's skip
            // flag is passed on through skipNode.
            if (base.ReadNode(nodeType, out newn, out skipNode, out parents, out children, readArgs))
            {
                if(newn is GeometryNode)
                    ((newn as GeometryNode).AppliedProperties).Arxive();

                return true;
            }

            // Set here because the base call above has already written its own value to skipNode.
            // Each Slide loader below keeps false, and only the ignore cases and the default
            // branch turn it back to true.
            skipNode = false;

            // The string must match the stored type name exactly. Some types are listed under two
            // names, with and without the "Slide." prefix, and both names lead to the same loader.
            switch (nodeType)
            {
                case "BoreholeApplicationNode":
                    newn = LoadBoreholeApplicationNode(out parents, out children);
                    break;
                case "BoreholeNode":
                    newn = LoadBoreholeNode(out parents, out children);
                    break;
                case "PredividedExternalPieceNode":
                    newn = LoadPredividedExternalPieceNode(out parents, out children);
                    break;
                case "ExternalSplitterNode":
                    newn = LoadExternalSplitterNode(out parents, out children);
                    break;
                case "ExternalPresplittedNode":
                    newn = LoadExternalPresplittedNode(out parents, out children);
                    break;
                case "BoltOperationNode":
                case "Slide.BoltOperationNode":
                    newn = LoadBoltOperationNode(out parents, out children);
                    break;
                case "BoltGeometryNode":
                    newn = LoadBoltGeometryNode(out parents, out children);
                    break;
                case "LoadOperationNode":
                    // Load nodes and the section loaders take parents and children by ref, not
                    // out, because those lists were already created at the top of this method.
                    newn = LoadLoadOperationNode(ref parents, ref children);
                    break;
                case "LoadGeometryNode":
                    newn = LoadLoadGeometryNode(ref parents, ref children);
                    break;
                case "PWPPointSetNode":
                    newn = LoadPWPPointSetNode(out parents, out children);
                    break;
                case "Slide.WP_LoadNode":
                case "WP_LoadNode":
                    newn = LoadWP_LoadNode(out parents, out children);
                    break;
                case "WP_LoadOperationNode":
                    newn = LoadWP_LoadOperationNode(out parents, out children);
                    break;
                case "UserDefSurfaceNode":
                    newn = LoadSurfaceNode(out parents, out children);
                    break;
                case "NurbCPGrid":
                    newn = LoadNurbCPGridNode(out parents, out children);
                    break;
                case "AnisotropicSurfaceOperationNode":
                    newn = LoadAnisotropicSurfaceOperationNode(out parents, out children);
                    break;
                case "AnisotropicSurfaceGeometryNode":
                    newn = LoadAnisotropicSurfaceGeometryNode(out parents, out children);
                    break;
                case "AnisotropicSurfaceByLocationNode":
                    newn = LoadAnisotropicSurfaceByLocationNode(out parents, out children);
                    break;
                case "SlopeLimitOperationNode": 
                    newn = LoadSlopeLimitOperationNode(out parents, out children);
                    break;
                case "SlopeLimitGeometryNode": 
                    newn = LoadSlopeLimitGeometryNode(out parents, out children);
                    break;
                case "SlopeLimitAreaNode":
                    newn = LoadSlopeLimitAreaNode(out parents, out children);
                    break;
                case "SlopeLimitEntityNode":
                    newn = LoadSlopeLimitEntityNode(out parents, out children);
                    break;
                case "SlopeLimitZLimitSurfaceNode":
                    newn = LoadSlopeLimitZLimitSurfaceNode(out parents, out children);
                    break;
                case "SlopeLimitNonProjectionSurfaceNode":
                    newn = LoadSlopeLimitNonProjectionSurfaceNode(out parents, out children);
                    break;
                case "FocusSearchGeometryNode":
                    newn = LoadFocusSearchGeometryNode(out parents, out children);
                    break;
                case "WeakLayerSurfaceOperationNode":
                    newn = LoadWeakLayerOperationNode(out parents, out children);
                    break;
                case "WeakLayerSurfaceGeometryNode":
                    newn = LoadWeakLayerGeometryNode(out parents, out children);
                    break;
                case "WeakLayerSurfaceByLocationNode":
                    newn = LoadWeakLayerSurfaceByLocationNode(out parents, out children);
                    break;
                case "MultiplanarSurfaceOperationNode":
                    newn = LoadMultiPlanarSurfaceOperationNode(out parents, out children);
                    break;
                case "MultiplanarSurfaceGeometryNode":
                    newn = LoadMultiPlanarSurfaceGeometryNode(out parents, out children);
                    break;
                case "UserDefinedSurfaceOperationNode":
                    newn = LoadUserDefinedOperationNode(out parents, out children);
                    break;
                case "UserDefinedSurfaceGeometryNode":
                    newn = LoadUserDefinedGeometryNode(out parents, out children);
                    break;
                case "GridSearchGeometryNode":
                    newn = LoadGridSearchNode(out parents, out children);
                    break;
                case "TensionCrackOperationNode":
                    newn = LoadTensionCrackOperationNode(out parents, out children);
                    break;
                case "TensionCrackGeometryNode":
                    newn = LoadTensionCrackGeometryNode(out parents, out children);
                    break;
                case "TensionCrackByLocationNode":
                    newn = LoadTensionCrackByLocationNode(out parents, out children);
                    break;
                case "MultiplanarIntersectedPlanesNode":
                    newn = LoadMultiPlanarIntersectionGeometryNode(out parents, out children);
                    break;
                case "SlideSectionNode":
                    newn = LoadSectionNode(ref parents, ref children);
                    break;
                case "SlideMultiSectionOperationNode":
                    newn = LoadMultiSectionOperationNode(ref parents, ref children);
                    break;
                case "SlideSectionCutNode":
                    newn = LoadSlideSectionCutNode(out parents, out children);
                    break;
                //Ignore nodes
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
                case "AllResultNode":
                case "BombardmentNode":
                case "CuttingPlaneResultNode":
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
                    // These types are dropped on load. newn stays null, so the Arxive step after
                    // the switch does nothing for them, and the node's stored data is not read
                    // here.
                    skipNode = true;
                    break;
                case "ImportedBoltGeometryNode":
                    // The bolt property library comes from the project only when it is a
                    // SlideProject; otherwise the ?. operator passes null to the loader.
                    newn = LoadImportedBoltGeometryNode(ref parents, ref children, (project as SlideProject)?.BoltPropsLibrary);
                    break;
                default:
                    // Unknown types return at once with skipNode set and newn null, so the Arxive
                    // step below is never reached for them.
                    skipNode = true;
                    return true;
            }

            // Only geometry nodes carry AppliedProperties. Operation and plain nodes, and a null
            // newn, fail the type test and are returned unchanged.
            if(newn is GeometryNode)
                ((newn as GeometryNode).AppliedProperties).Arxive();

            return true;
        }

        /// <summary>
        /// Falls back to the root label SLIDE_MODEL_GRAPH when the caller gives none. A caller that
        /// passes its own label, even an empty one, keeps it.
        /// </summary>
        protected override void ReadHeader(Stream stream, string rootLabel, out string log)
        {
            if (rootLabel == null)
            {
                rootLabel = "SLIDE_MODEL_GRAPH";
            }
            base.ReadHeader(stream, rootLabel, out log);
        }

        /// <summary>
        /// Reads only the common node data; no further fields follow for this type. The node is
        /// created with an empty geometry list and the graph's BoreholeContainer.
        /// </summary>
        private CAD3DNode LoadBoreholeApplicationNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Instantiate node on GUI thread
            BoreholeApplicationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                // The graph is cast to SlideModelGraph to reach BoreholeContainer, so this loader
                // works only inside a Slide model graph.
                n = new BoreholeApplicationNode(UID, Name, new List<GeometryNode>(), (cad_project.GeomGraph as SlideModelGraph).BoreholeContainer);
            });
            // n is used right after ExecOnGUI returns, so the delegate must have run by then. Role
            // is set on this thread, after construction.
            n.Role = Role;

            return n;
        }
        /// <summary>
        /// Besides the common node data, a borehole stores two flags and the UID of its borehole
        /// property, read in that order. The property is resolved against the project's borehole
        /// library, not against propertyData.
        /// </summary>
        private CAD3DNode LoadBoreholeNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);
            // These reads take values one after another from the current node object. Their order
            // must match the stored layout, or every later value is read from the wrong place.
            bool isExternalDivided = this._shCurrentNodeObject.ReadBoolean();
            bool isSelected = this._shCurrentNodeObject.ReadBoolean();
            isSelected = false;
            string appliedPropertyUID = this._shCurrentNodeObject.ReadString();
            BoreholeData applied_borehole_prop = null;
            // Linear search over BoreholePropsLibrary by ID; the first match wins. If no entry has
            // this ID, applied_borehole_prop stays null and null is passed to the constructor and
            // to ApplyPropertyForAllStages.
            foreach (BoreholeData prop in (this.project as SlideProject).BoreholePropsLibrary)
            {
                if (prop.ID == appliedPropertyUID)
                {
                    applied_borehole_prop = prop;
                    break;
                }
            }
            //Instantiate node on GUI thread
            BoreholeNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new BoreholeNode(UID, applied_borehole_prop, (cad_project.GeomGraph as SlideModelGraph).BoreholeContainer, true);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                // The Role read from the stored data is not used here. The borehole always gets
                // CAD3DGraph.BOREHOLE_ROLE.
                n.Role = CAD3DGraph.BOREHOLE_ROLE;
                n.ApplyPropertyForAllStages(applied_borehole_prop);
                n.IsSelected = isSelected;            });            return n;
        }
        /// <summary>
        /// Loads a geometry node together with its volume and sub-entity list. The stored string
        /// that follows the common data is read and discarded.
        /// </summary>
        private CAD3DNode LoadPredividedExternalPieceNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            double volume;
            // This overload also returns the stored volume, which is used after the node is built.
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList, out volume);

            // The value is not used, but it must be read so that the reader moves past it in the
            // stored data.
            this._shCurrentNodeObject.ReadString();

            //Instantiate node on GUI thread
            PredividedExternalPieceNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new PredividedExternalPieceNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    // Entries whose stage UID is not in stages are skipped. The marker string
                    // stands for "no property" and turns into null; any other value is looked up
                    // in propertyData by its ID.
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });
            // These steps run after the GUI call and need the finished node. The sub-entity list
            // is rebuilt through _shDoc before the stored volume is set.
            n.Sub.BuildFromVersion(subEntityList, this._shDoc);
            n.UpdateVolume(volume);
            return n;
        }
        /// <summary>
        /// Builds a SlideBoltOperationNode from three sources: bolt application properties, the
        /// generic property-applicator data read by the base helper, and, for newer files, the
        /// wizard parameters.
        /// </summary>
        private CAD3DNode LoadBoltOperationNode(out List<string> parents, out List<string> children)
        {
            // The bolt format version comes from the document's metadata, so reading it does not
            // change the position in the current node's data.
            double boltVersion = this._shDoc.getVersionMetadata("RFC_BOLT_VERSION_LABEL");
            //Load application parameters
            SlideBoltApplicationProperties bolt_prop = new SlideBoltApplicationProperties();
            // Runs before LoadPropertyApplicatorNode. Both draw on the current node object and the
            // document, so moving one past the other would change which values each reads.
            bolt_prop.fromSerialObject(this._shCurrentNodeObject, this._shDoc);

            // The applicator node is only a carrier here. Its UID, name, sub-entity pieces,
            // applied property, duration and graph are copied into the new bolt node and it is not
            // returned.
            PropertyApplicatorNode n = this.LoadPropertyApplicatorNode(out parents, out children) as PropertyApplicatorNode;

            SlideBoltOperationNode nn = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                nn = new SlideBoltOperationNode(n.UID, n.Name, new List<GeometryNode>(), n.SubEntityPieces, null, null, n.AppliedProperty, bolt_prop, n.Duration, n.GeomGraph);
            });

            // If the constructor leaves no wizard parameters, a default set in ExistingGeometry
            // mode is created, so the reads below and UpdateBCConnections always find an object.
            if (nn.bc_application_parameters == null)
            {
                nn.bc_application_parameters = new BCApplicationWizardParameters();
                nn.bc_application_parameters.mode = BCGeometryApplicationMode.ExistingGeometry;
            }

            // Only files whose bolt version is 1.001 or higher store wizard parameters. For a
            // version of 1.0 nothing more is read and the parameters set by the constructor or the
            // default above stay in place.
            if (boltVersion >= 1.001)
            {
                nn.bc_application_parameters.Read(this._shCurrentNodeObject);
            }
            return nn;
        }
        /// <summary>
        /// Besides the common boundary-application data, stores three counted lists: bolt start
        /// points, bolt end points and the face index for each bolt. Each list is a 32-bit count
        /// followed by that many items.
        /// </summary>
        private CAD3DNode LoadBoltGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            EntityLevel appliedOn;
            List<int> subEntitiesIdx;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonBoundaryApplicationGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, 
                out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList,  out appliedOn, out subEntitiesIdx);

            //Read bolt locations to internal format
            //Start points
            int numStartPoints = this._shCurrentNodeObject.ReadInt32();
            // Points are read through _shDoc.pointFromBinary. For example, a count of 2 is
            // followed by two stored points, and the loop adds both before the end-point count is
            // read.
            List<Point3D> startLocations = new List<Point3D>(numStartPoints);
            for (int i = 0; i < numStartPoints; i++)
            {
                startLocations.Add(this._shDoc.pointFromBinary());
            }

            //End points
            int numEndPoints = this._shCurrentNodeObject.ReadInt32();
            List<Point3D> endLocations = new List<Point3D>(numStartPoints);
            for (int i = 0; i < numEndPoints; i++)
            {
                endLocations.Add(this._shDoc.pointFromBinary());
            }
            //Face index
            int numBoltFaceIndices = this._shCurrentNodeObject.ReadInt32();
            // Face indices are plain 32-bit integers read from the node object. A count of zero
            // gives an empty list.
            List<int> boltToFace = new List<int>(numBoltFaceIndices);
            for (int i = 0; i < numBoltFaceIndices; i++)
            {
                boltToFace.Add(this._shCurrentNodeObject.ReadInt32());
            }
            SlideBoltGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                // The node is built on the GUI thread with the three lists. The entity link, role,
                // stage properties and selection are set on the calling thread afterwards.
                n = new SlideBoltGeometryNode(UID, Name, origEntity, cleanEntity, appliedOn, subEntitiesIdx, label, cad_project.GeomGraph, null, startLocations, endLocations, boltToFace, true);
            });
            GeometryNode.SetEntityData(cleanEntity, n);
            n.Role = Role;
            // Each stage entry is applied only when its stage UID is in stages; the marker string
            // applies null, any other ID is looked up in propertyData.
            foreach (var prop in appliedProperties)
            {
                if (stages.Contains(prop.Item1))
                    n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
            }
            n.IsSelected = isSelected;

            return n;
        }
        /// <summary>
        /// Loads a tension crack geometry node. It follows the common pattern: common geometry
        /// data, then on the GUI thread construction, entity link, external-divided flag, role,
        /// per-stage properties and selection.
        /// </summary>
        private CAD3DNode LoadTensionCrackGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            TensionCrackGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new TensionCrackGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Loads a tension crack node placed by location. For files written before geometry node
        /// version 1.0 it logs advice and shifts the stored entities back by the graph's global
        /// offset before the node is built.
        /// </summary>
        private CAD3DNode LoadTensionCrackByLocationNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;

            // Taken from the document's metadata, not from the node's data, so it may be read
            // before the common geometry data without changing the read order.
            double geomNodeVersion = this._shDoc.getVersionMetadata("SLIDE3_GEOMETRY_NODE_VERSION_LABEL");

            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            // A missing version is treated as NaN and falls into the same branch as any version
            // below 1.0. A file marked 1.0 or later skips this block.
            if (double.IsNaN(geomNodeVersion) || geomNodeVersion < 1.0)
            {
                string msg = "This file has been incorrectly saved with a Tension Crack. Please re-divide the External volume:" + Environment.NewLine +
                    "1. Go to Geometry > Clear External." + Environment.NewLine +
                    "2. Select the External volume." + Environment.NewLine +
                    "3. Go to Geometry > Set as External." + Environment.NewLine +
                    "4. Go to Geometry > 3D Boolean > Divide All Geometry." + Environment.NewLine +
                    "Ensure your material assignments, supports, loads, etc., are correct.";
                // The message is added only once, however many such nodes the file holds.
                addLogMessageIfNotAlreadyPresent(msg);

                if (origEntity != null)
                {
                    // Both entities are moved by the negated global offset. With a GlobalOffset of
                    // (100, 0, 0), each entity moves by (-100, 0, 0). Null entities are left
                    // alone.
                    origEntity.Translate(-1.0 * cad_project.GeomGraph.GlobalOffset);
                }
                if (cleanEntity != null)
                {
                    cleanEntity.Translate(-1.0 * cad_project.GeomGraph.GlobalOffset);
                }
            }

            //Instantiate node on GUI thread
            TensionCrackByLocationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new TensionCrackByLocationNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Loads an anisotropic surface node placed by location. All setup, including the per-stage
        /// properties, runs on the GUI thread.
        /// </summary>
        private CAD3DNode LoadAnisotropicSurfaceByLocationNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            AnisotropicSurfaceByLocationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new AnisotropicSurfaceByLocationNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Reads only the common node data and builds the splitter with no geometry. Role is set
        /// after ExecOnGUI returns.
        /// </summary>
        private CAD3DNode LoadExternalSplitterNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Instantiate node on GUI thread
            ExternalSplitterNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new ExternalSplitterNode(UID, Name, null, null, cad_project.GeomGraph);
            });
            n.Role = Role;

            return n;
        }
        /// <summary>
        /// Same as the splitter loader: common node data only, a node with no geometry, and Role
        /// set after construction.
        /// </summary>
        private CAD3DNode LoadExternalPresplittedNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Instantiate node on GUI thread
            ExternalPresplittedNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new ExternalPresplittedNode(UID, Name, null, null, cad_project.GeomGraph);
            });
            n.Role = Role;

            return n;
        }
        /// <summary>
        /// Like the bolt operation loader without the bolt-specific data. The applicator node read
        /// by the base helper only supplies the values copied into the new node.
        /// </summary>
        private CAD3DNode LoadWP_LoadOperationNode(out List<string> parents, out List<string> children)
        {
            //Load property applicator node: this is the base node for a geometry application node
            PropertyApplicatorNode n = this.LoadPropertyApplicatorNode(out parents, out children) as PropertyApplicatorNode;

            //Instantiate node on GUI thread
            WP_LoadOperationNode nn = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                nn = new WP_LoadOperationNode(n.UID, n.Name, new List<GeometryNode>(), n.SubEntityPieces, n.AppliedProperty, n.Duration, n.GeomGraph);
            });

            return nn;
        }
        /// <summary>
        /// Loads a water-pressure load node applied to parts of an entity. The node is built on the
        /// GUI thread, and its entity link, role, stage properties and selection are set after it
        /// returns.
        /// </summary>
        private CAD3DNode LoadWP_LoadNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            EntityLevel appliedOn;
            List<int> subEntitiesIdx;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonBoundaryApplicationGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList, out appliedOn, out subEntitiesIdx);

            //Instantiate node on GUI thread
            WP_LoadNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new WP_LoadNode(UID, Name, origEntity, cleanEntity, appliedOn, subEntitiesIdx, label, cad_project.GeomGraph, true);
            });
            GeometryNode.SetEntityData(cleanEntity, n);
            n.Role = Role;
            foreach (var prop in appliedProperties)
            {
                if (stages.Contains(prop.Item1))
                    n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
            }
            n.IsSelected = isSelected;

            return n;
        }
        /// <summary>
        /// Loads a pore-water-pressure point set node. The external-divided flag and label are read
        /// with the common data but are not passed to this node.
        /// </summary>
        private CAD3DNode LoadPWPPointSetNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            PWPPointSetNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new PWPPointSetNode(UID, Name, origEntity, cleanEntity, cad_project.GeomGraph);
            });
            GeometryNode.SetEntityData(cleanEntity, n);
            n.Role = Role;
            foreach (var prop in appliedProperties)
            {
                if (stages.Contains(prop.Item1))
                    n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
            }
            n.IsSelected = isSelected;

            return n;
        }
        /// <summary>
        /// Reads a section cut: four plane coefficients, the UIDs of the nodes it cuts, and a flag
        /// for surface-result cuts, in that order after the common node data.
        /// </summary>
        private CAD3DNode LoadSlideSectionCutNode(out List<string> parents, out List<string> children)
        {
            //Read node data
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Load plane
            double[] equations = new double[4];
            // The four doubles are passed to Plane in the order they are read, and the plane is
            // then wrapped in a GuidePlane.
            for(Int32 i = 0; i < 4; i++)
                equations[i] = this._shCurrentNodeObject.ReadDouble();
            Plane plane = new Plane(equations);
            GuidePlane gp = new GuidePlane(plane);

            //Relationships
            List<string> cutNodeIDS;
            cutNodeIDS = new List<string>();
            // A 32-bit count followed by that many UID strings. A count of zero gives an empty
            // list.
            int numCutNodeIDS = this._shCurrentNodeObject.ReadInt32();
            for (int i = 0; i < numCutNodeIDS; i++)
            {
                cutNodeIDS.Add(this._shCurrentNodeObject.ReadString());
            }
            // Read last, so it comes after all the UIDs in the stored data.
            bool isSurfaceResultCut = this._shCurrentNodeObject.ReadBoolean();
            //Instantiate node on GUI thread
            SlideSectionCutNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new SlideSectionCutNode(UID, Name, gp, cutNodeIDS, isSurfaceResultCut, null, cad_project.GeomGraph);
            });
            n.Role = Role;

            return n;
        }
        /// <summary>
        /// Reads the geometry data through the no-entity variant of the common loader. Only the
        /// original entity is passed to the SurfaceNode constructor.
        /// </summary>
        private CAD3DNode LoadSurfaceNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity;
            Entity cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadNoEntityCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            SurfaceNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new SurfaceNode(UID, Name, origEntity, cad_project.GeomGraph);
            });
            // The stored Role is not used here. Every loaded surface gets CAD3DGraph.SURFACE_ROLE.
            n.Role = CAD3DGraph.SURFACE_ROLE;
            foreach (var prop in appliedProperties)
            {
                if (stages.Contains(prop.Item1))
                    n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
            }

            return n;
        }
        /// <summary>
        /// Loads a NURBS control-point grid node. The first constructor argument is null and the
        /// label read with the common data is not passed on.
        /// </summary>
        private CAD3DNode LoadNurbCPGridNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            NurbControlPointGridNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new NurbControlPointGridNode(null, UID, Name, origEntity, cleanEntity, cad_project.GeomGraph);
            });
            n.Role = Role;
            foreach (var prop in appliedProperties)
            {
                if (stages.Contains(prop.Item1))
                    n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
            }

            return n;
        }
        /// <summary>
        /// After the common node data come the applied property's ID and the parent-deletable flag.
        /// The property is kept only if it is one of the two anisotropic data types.
        /// </summary>
        private CAD3DNode LoadAnisotropicSurfaceOperationNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Load applied property
            PropertyData appliedProperty = null;
            String appliedPropertyID = this._shCurrentNodeObject.ReadString();
            // If the ID names a property of another type, appliedProperty stays null and the node
            // is built without one.
            if (this.propertyData[appliedPropertyID] is AnisotropicSurfaceData)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as AnisotropicSurfaceData;
            }
            else if (this.propertyData[appliedPropertyID] is AnisotropicSurfaceByLocationData)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as AnisotropicSurfaceByLocationData;
            }
            // Read after the property ID to keep to the stored order, even when the property was
            // rejected.
            bool isParentDeletable = this._shCurrentNodeObject.ReadBoolean();

            //Instantiate node on GUI thread
            AnisotropicSurfaceOperationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new AnisotropicSurfaceOperationNode(UID, Name, appliedProperty, cad_project.GeomGraph, isParentDeletable);
            });

            return n;
        }
        /// <summary>
        /// Same layout as the anisotropic operation loader: property ID, then parent-deletable
        /// flag. It accepts TensionCrackData or TensionCrackByLocationData.
        /// </summary>
        private CAD3DNode LoadTensionCrackOperationNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Load applied property
            PropertyData appliedProperty = null;
            String appliedPropertyID = this._shCurrentNodeObject.ReadString();
            if (this.propertyData[appliedPropertyID] is TensionCrackData)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as TensionCrackData;
            }
            else if (this.propertyData[appliedPropertyID] is TensionCrackByLocationData)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as TensionCrackByLocationData;
            }
            bool isParentDeletable = this._shCurrentNodeObject.ReadBoolean();

            //Instantiate node on GUI thread
            TensionCrackOperationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new TensionCrackOperationNode(UID, Name, appliedProperty, cad_project.GeomGraph, isParentDeletable);
            });

            return n;
        }
        /// <summary>
        /// After the common geometry data comes the ID of a focus search settings property. Only
        /// the clean entity and those settings are passed to the node.
        /// </summary>
        private CAD3DNode LoadFocusSearchGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity;
            Entity cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Load applied property
            PropertyData appliedProperty = null;
            String appliedPropertyID = this._shCurrentNodeObject.ReadString();
            // Any property that is not FocusSearchSettings leaves appliedProperty null, so the
            // node is built without settings.
            if (this.propertyData[appliedPropertyID] is FocusSearchSettings)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as FocusSearchSettings;
            }

            //Instantiate node on GUI thread
            FocusSearchGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new FocusSearchGeometryNode(UID, Name, cleanEntity, appliedProperty as FocusSearchSettings, cad_project.GeomGraph);
            });

            return n;
        }
        /// <summary>
        /// Loads an anisotropic surface geometry node with the common geometry pattern, all set up
        /// on the GUI thread.
        /// </summary>
        private CAD3DNode LoadAnisotropicSurfaceGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            AnisotropicSurfaceGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new AnisotropicSurfaceGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Reads the property ID and the parent-deletable flag after the common node data. Only
        /// SlopeLimitData is accepted; any other type gives null.
        /// </summary>
        private CAD3DNode LoadSlopeLimitOperationNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Load applied property
            PropertyData appliedProperty = null;
            String appliedPropertyID = this._shCurrentNodeObject.ReadString();
            if (this.propertyData[appliedPropertyID] is SlopeLimitData)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as SlopeLimitData;
            }
            bool isParentDeletable = this._shCurrentNodeObject.ReadBoolean();

            //Instantiate node on GUI thread
            SlopeLimitOperationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new SlopeLimitOperationNode(UID, Name, appliedProperty, cad_project.GeomGraph, isParentDeletable);
            });

            return n;
        }
        /// <summary>
        /// Loads a slope limit geometry node with the common geometry pattern; the label is passed
        /// to this node type.
        /// </summary>
        private CAD3DNode LoadSlopeLimitGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            SlopeLimitGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new SlopeLimitGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Loads a slope limit area node. The label is read with the common data but not passed to
        /// this constructor.
        /// </summary>
        private CAD3DNode LoadSlopeLimitAreaNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name;
            string Role;
            Entity origEntity, cleanEntity;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            LabelModel label;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            SlopeLimitAreaNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new SlopeLimitAreaNode(UID, Name, origEntity, cleanEntity, null, cad_project.GeomGraph, true, null);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Same as the slope limit area loader, for the entity variant of the node.
        /// </summary>
        private CAD3DNode LoadSlopeLimitEntityNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name;
            string Role;
            Entity origEntity, cleanEntity;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            LabelModel label;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            SlopeLimitEntityNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new SlopeLimitEntityNode(UID, Name, origEntity, cleanEntity, null, cad_project.GeomGraph, true, null);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Same pattern as the other slope limit loaders, for non-projection surfaces.
        /// </summary>
        private CAD3DNode LoadSlopeLimitNonProjectionSurfaceNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name;
            string Role;
            Entity origEntity, cleanEntity;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            LabelModel label;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            SlopeLimitNonProjectionSurfaceNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new SlopeLimitNonProjectionSurfaceNode(UID, Name, origEntity, cleanEntity, null, cad_project.GeomGraph, true, null);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Same pattern as the other slope limit loaders, for Z-limit surfaces.
        /// </summary>
        private CAD3DNode LoadSlopeLimitZLimitSurfaceNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name;
            string Role;
            Entity origEntity, cleanEntity;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            LabelModel label;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            SlopeLimitZLimitSurfaceNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new SlopeLimitZLimitSurfaceNode(UID, Name, origEntity, cleanEntity, null, cad_project.GeomGraph, true, null);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Reads only the common node data and builds a node with no geometry. Unlike the splitter
        /// loaders, Role is set inside the GUI call.
        /// </summary>
        private CAD3DNode LoadMultiPlanarIntersectionGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Instantiate node on GUI thread
            MultiplanarIntersectedPlanesNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new MultiplanarIntersectedPlanesNode(UID, Name, null, null, cad_project.GeomGraph, true);
                n.Role = Role;
            });

            return n;
        }
        /// <summary>
        /// Loads a multiplanar surface geometry node with the common geometry pattern, all set up
        /// on the GUI thread.
        /// </summary>
        private CAD3DNode LoadMultiPlanarSurfaceGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            MultiplanarSurfaceGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new MultiplanarSurfaceGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Loads a weak layer surface geometry node with the common geometry pattern, all set up on
        /// the GUI thread.
        /// </summary>
        private CAD3DNode LoadWeakLayerGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            WeakLayerSurfaceGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new WeakLayerSurfaceGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Loads a weak layer surface node placed by location. Unlike the tension crack by-location
        /// loader, it does no version check or entity shift.
        /// </summary>
        private CAD3DNode LoadWeakLayerSurfaceByLocationNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            WeakLayerSurfaceByLocationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new WeakLayerSurfaceByLocationNode(UID, Name, origEntity, cleanEntity, label, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Property ID and parent-deletable flag follow the common node data. Only
        /// WeakLayerSurfaceData is kept.
        /// </summary>
        private CAD3DNode LoadWeakLayerOperationNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Load applied property
            PropertyData appliedProperty = null;
            String appliedPropertyID = this._shCurrentNodeObject.ReadString();
            if (this.propertyData[appliedPropertyID] is WeakLayerSurfaceData)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as WeakLayerSurfaceData;
            }
            bool isParentDeletable = this._shCurrentNodeObject.ReadBoolean();

            //Instantiate node on GUI thread
            WeakLayerSurfaceOperationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new WeakLayerSurfaceOperationNode(UID, Name, appliedProperty as WeakLayerSurfaceData, cad_project.GeomGraph, isParentDeletable);
            });

            return n;
        }
        /// <summary>
        /// Property ID and parent-deletable flag follow the common node data. Only
        /// MultiplanarSurfaceData is kept.
        /// </summary>
        private CAD3DNode LoadMultiPlanarSurfaceOperationNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Load applied property
            PropertyData appliedProperty = null;
            String appliedPropertyID = this._shCurrentNodeObject.ReadString();
            if (this.propertyData[appliedPropertyID] is MultiplanarSurfaceData)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as MultiplanarSurfaceData;
            }
            bool isParentDeletable = this._shCurrentNodeObject.ReadBoolean();

            //Instantiate node on GUI thread
            MultiplanarSurfaceOperationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new MultiplanarSurfaceOperationNode(UID, Name, appliedProperty as MultiplanarSurfaceData, cad_project.GeomGraph, isParentDeletable);
            });

            return n;
        }
        /// <summary>
        /// Follows the common geometry pattern, and also copies any stage's UserDefinedSurfaceData
        /// into the node's surface_params.
        /// </summary>
        private CAD3DNode LoadUserDefinedGeometryNode(out List<string> parents, out List<string> children)
        {
            //Load base geometry node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            UserDefinedSurfaceGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new UserDefinedSurfaceGeometryNode(UID, Name, origEntity, cleanEntity, label, null, cad_project.GeomGraph, true);
                GeometryNode.SetEntityData(cleanEntity, n);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                    {
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                        // The NULL_ marker gives null here. The cast yields null for other
                        // data types, which leaves the parameters unchanged.
                        UserDefinedSurfaceData udrs = prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2] as UserDefinedSurfaceData;
                        // When several stages hold UserDefinedSurfaceData, the last one in the
                        // list of applied properties is left in surface_params.
                        if (udrs != null)
                            n.surface_params = udrs;
                    }
                        
                }
                n.IsSelected = isSelected;
            });

            return n;
        }
        /// <summary>
        /// Property ID and parent-deletable flag follow the common node data. Only
        /// UserDefinedSurfaceData is kept.
        /// </summary>
        private CAD3DNode LoadUserDefinedOperationNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);

            //Load applied property
            PropertyData appliedProperty = null;
            String appliedPropertyID = this._shCurrentNodeObject.ReadString();
            if (this.propertyData[appliedPropertyID] is UserDefinedSurfaceData)
            {
                appliedProperty = this.propertyData[appliedPropertyID] as UserDefinedSurfaceData;
            }
            bool isParentDeletable = this._shCurrentNodeObject.ReadBoolean();

            //Instantiate node on GUI thread
            UserDefinedSurfaceOperationNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new UserDefinedSurfaceOperationNode(UID, Name, appliedProperty as UserDefinedSurfaceData, cad_project.GeomGraph, isParentDeletable);
            });

            return n;
        }
        /// <summary>
        /// Reads the geometry data through the no-entity variant of the common loader. This loader
        /// makes no SetEntityData call, and it passes false as the last constructor argument where
        /// most other geometry loaders pass true.
        /// </summary>
        private CAD3DNode LoadGridSearchNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            Entity origEntity, cleanEntity;
            LabelModel label;
            bool isExternalDivided;
            List<Tuple<string, string>> appliedProperties;
            bool isSelected;
            SubEntityList subEntityList;
            this.LoadNoEntityCommonGeometryNodeData(out UID, out Name, out Role, out parents, out children, out origEntity, out cleanEntity, out label, out isExternalDivided, out appliedProperties, out isSelected, out subEntityList);

            //Instantiate node on GUI thread
            GridSearchGeometryNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                n = new GridSearchGeometryNode(UID, Name, origEntity, cleanEntity, null, label, cad_project.GeomGraph, false);
                CAD3DGraph.SetIsExternalDivided(n, isExternalDivided);
                n.Role = Role;
                foreach (var prop in appliedProperties)
                {
                    if (stages.Contains(prop.Item1))
                        n.ApplyProperty(stages[prop.Item1], prop.Item2 == "NULL_{4E4F892B-E902-400B-9928-326F1F8D3D55}" ? null : this.propertyData[prop.Item2]);
                }
                n.IsSelected = isSelected;
            });

            return n;
        }

        /// <summary>
        /// Walks every node in the project's graph. For load and bolt geometry nodes whose first
        /// parent is the matching operation node, it hides the operation node's geometry parents
        /// that are not listed in the wizard's geom_node_ids.
        /// </summary>
        protected override void UpdateBCConnections(ICAD3DProject project)
        {
            foreach (RFC.CAD3DNode node in project.GeomGraph.Nodes)
            {
                //Only loads
                if (node is LoadGeometryNode && node.Parents.Count > 0)
                {
                    // Only the first parent is checked. If it is not a LoadOperationNode, continue
                    // moves to the next graph node, so the bolt block below is not reached for
                    // this node either.
                    LoadOperationNode op_node = node.Parents[0] as LoadOperationNode;
                    if (op_node == null)
                    {
                        continue;
                    }
                    BCApplicationWizardParameters wizard_params = op_node.bc_application_parameters;
                    // Nodes applied to existing geometry or to slope limit sections keep all their
                    // parents visible.
                    if (wizard_params.mode == BCGeometryApplicationMode.ExistingGeometry || wizard_params.mode == BCGeometryApplicationMode.SlopeLimitSections)
                    {
                        continue;
                    }
                    // The set is built from the wizard's stored UIDs; duplicate UIDs collapse to
                    // one entry.
                    HashSet<string> id_hash_set = new HashSet<string>(wizard_params.geom_node_ids);
                    for (int i = 0; i < op_node.Parents.Count; i++)
                    {
                        GeometryNode gnode = op_node.Parents[i] as GeometryNode;
                        // An empty set hides nothing. Otherwise, with UIDs {A} and parents A and
                        // B, only B is marked hide_from_visibility_tree. Parents are never
                        // unhidden here.
                        if (id_hash_set.Count > 0 && !id_hash_set.Contains(gnode.UID))
                        {
                            gnode.hide_from_visibility_tree = true;
                        }

                    }
                }
                // Same rule as for loads, applied to bolt geometry nodes and their
                // SlideBoltOperationNode.
                if (node is SlideBoltGeometryNode && node.Parents.Count > 0)
                {
                    SlideBoltOperationNode op_node = node.Parents[0] as SlideBoltOperationNode;
                    if (op_node == null)
                    {
                        continue;
                    }
                    BCApplicationWizardParameters wizard_params = op_node.bc_application_parameters;
                    if (wizard_params.mode == BCGeometryApplicationMode.ExistingGeometry || wizard_params.mode == BCGeometryApplicationMode.SlopeLimitSections)
                    {
                        continue;
                    }
                    HashSet<string> id_hash_set = new HashSet<string>(wizard_params.geom_node_ids);
                    for (int i = 0; i < op_node.Parents.Count; i++)
                    {
                        GeometryNode gnode = op_node.Parents[i] as GeometryNode;
                        if (id_hash_set.Count > 0 && !id_hash_set.Contains(gnode.UID))
                        {
                            gnode.hide_from_visibility_tree = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a section plane in this order: display name, RGB colour, x, y, strike, result file
        /// name, Slide2 file location, slope direction, the minimum surfaces grouped by analysis
        /// type, two timestamps and a modified flag. It then builds a SectionPlaneNode from them.
        /// </summary>
        protected override CAD3DNode LoadSectionPlaneNode(out List<string> parents, out List<string> children)
        {
            //Load base node
            String UID, Name, Role;
            this.LoadCommonNodeData(out UID, out Name, out Role, out parents, out children);
            string section_display_name = _shCurrentNodeObject.ReadString();
            // Three single bytes give the colour. FromArgb(r, g, b) below makes it fully opaque.
            byte r = _shCurrentNodeObject.ReadByte();
            byte g = _shCurrentNodeObject.ReadByte();
            byte b = _shCurrentNodeObject.ReadByte();
            double x = _shCurrentNodeObject.ReadDouble();
            double y = _shCurrentNodeObject.ReadDouble();
            double strike = _shCurrentNodeObject.ReadDouble();
            string resultFileName = _shCurrentNodeObject.ReadString();
            string slide2FileLocation = _shCurrentNodeObject.ReadString();
            // Read as an enum value from the node object, so the stored value must be one of
            // SlopeDirection's members.
            var slope_direction = _shCurrentNodeObject.ReadEnum<SlideSectionPlaneNodeData.SlopeDirection>();

            // Number of analysis-type groups. Each group stores its own surface count followed by
            // that many surfaces.
            Int32 analysisTypeToMinSurfacesDictCount = this._shCurrentNodeObject.ReadInt32();
            Dictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> analysisTypeToMinSurfacesDict = new Dictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>>();

            for (Int32 i = 0; i < analysisTypeToMinSurfacesDictCount; i++)
            {
                Int32 globalMinimumSurfaceCount = this._shCurrentNodeObject.ReadInt32();
                List<GlobalMinimumSurface> globalMinimumSurfaces = new List<GlobalMinimumSurface>();
                // The group's key is not stored on its own. It is taken from the AnalysisType of
                // the last surface read in the group, and stays None when the group has no
                // surfaces.
                SlideAnalysisTypes analysisType = SlideAnalysisTypes.None;
                for (Int32 j = 0; j < globalMinimumSurfaceCount; j++)
                {
                    GlobalMinimumSurface globalMinimumSurface = new GlobalMinimumSurface();
                    globalMinimumSurface.ID = _shCurrentNodeObject.ReadInt32();
                    globalMinimumSurface.DataMode = _shCurrentNodeObject.ReadInt32();
                    Point3D temp = this._shDoc.pointFromBinary();
                    // Points are stored as 3D points, but only X and Y are kept. A stored (5, 12,
                    // 40) becomes the 2D point (5, 12).
                    globalMinimumSurface.Center = new Point(temp.X, temp.Y);
                    Int32 stubFSCount = this._shCurrentNodeObject.ReadInt32();
                    for (Int32 k = 0; k < stubFSCount; k++)
                    {
                        SlideAnalysisTypes stubKey = this._shCurrentNodeObject.ReadEnum<SlideAnalysisTypes>();
                        // Factor-of-safety values per analysis type, stored as count, then key and
                        // value pairs. A repeated key overwrites the earlier value.
                        globalMinimumSurface.AnalysisTypeToFS[stubKey] = (this._shCurrentNodeObject.ReadDouble());
                    }
                    
                    // Vertex list: a count, then that many stored points, each cut down to X and
                    // Y.
                    Int32 verticesCount = this._shCurrentNodeObject.ReadInt32();
                    for (Int32 k = 0; k < verticesCount; k++)
                    {
                        Point3D position = this._shDoc.pointFromBinary();
                        globalMinimumSurface.Vertices.Add(new Point(position.X, position.Y));
                    }
                    globalMinimumSurface.Radius = (this._shCurrentNodeObject.ReadDouble());
                    globalMinimumSurface.B1 = (this._shCurrentNodeObject.ReadDouble());
                    // Entry point and exit point are read in that order and then cut down to X and
                    // Y.
                    Point3D temp1 = this._shDoc.pointFromBinary();
                    Point3D temp2 = this._shDoc.pointFromBinary();
                    globalMinimumSurface.EntryPoint = new Point(temp1.X, temp1.Y);
                    globalMinimumSurface.ExitPoint = new Point(temp2.X, temp2.Y);
                    globalMinimumSurface.AnalysisType = this._shCurrentNodeObject.ReadEnum<SlideAnalysisTypes>();
                    // Overwritten by every surface, so after the loop it holds the last surface's
                    // type, which becomes the group key below.
                    analysisType = globalMinimumSurface.AnalysisType;
                    globalMinimumSurface.FOS = (this._shCurrentNodeObject.ReadDouble());
                    globalMinimumSurfaces.Add(globalMinimumSurface);
                }
                // Groups that end with the same analysis type share a key, and the later group
                // replaces the earlier one in the dictionary.
                analysisTypeToMinSurfacesDict[analysisType] = globalMinimumSurfaces;
            }
            string resultReadTimeStr = _shCurrentNodeObject.ReadString();
            DateTime resultReadTime = DateTime.MinValue;
            try
            {
                // Parsed with XmlConvert as local time. A string that does not parse leaves
                // DateTime.MinValue.
                resultReadTime = XmlConvert.ToDateTime(resultReadTimeStr, XmlDateTimeSerializationMode.Local);
            }
            catch (Exception) //Just suppress the error and deal with it by setting the DateTime to MinValue
            {
                resultReadTime = DateTime.MinValue;
            }

            string exportTimeStr = _shCurrentNodeObject.ReadString();
            DateTime exportTime = DateTime.MinValue;
            try
            {
                // Same rule as the read time: an export time string that does not parse becomes
                // DateTime.MinValue.
                exportTime = XmlConvert.ToDateTime(exportTimeStr, XmlDateTimeSerializationMode.Local);
            }
            catch (Exception) //Just suppress the error and deal with it by setting the DateTime to MinValue
            {
                exportTime = DateTime.MinValue;
            }

            // The last value stored for a section plane; nothing more is read after it.
            bool modifiedInSlide2 = _shCurrentNodeObject.ReadBoolean();

            var data = new SlideSectionPlaneNodeData()
            {
                display_name = section_display_name,
                color = System.Drawing.Color.FromArgb(r, g, b),
                x = x,
                y = y,
                strike_degrees = strike,
                ResultFileName = resultFileName,
                Slide2FileLocation = slide2FileLocation,
                SlopeFailureDirection = slope_direction,
                AnalysisTypeToMinSurfacesDict = analysisTypeToMinSurfacesDict,
                ResultReadTime = resultReadTime,
                ExportTime = exportTime,
                ModifiedInSlide2 = modifiedInSlide2
            };

            //Instantiate node on GUI thread
            SectionPlaneNode n = null;
            project.LongActionHandler.ExecOnGUI((Action)delegate ()
            {
                // The display name read above is also used as the node's name, so the Name from
                // the common node data is not passed here.
                n = new SectionPlaneNode(UID, section_display_name, cad_project.GeomGraph, data);
            });

            return n;
        }
        /// <summary>
        /// Builds a section plane node from supplied section data instead of from the stream. It
        /// copies the fields into a new SlideSectionPlaneNodeData and converts the colour and slope
        /// direction.
        /// </summary>
        protected override CAD3DNode InstantiateSectionNode(string UID, string name, SingleSectionData singleSectionData)
        {
            // Uses an as cast, so the fields below are read only from SlideSingleSectionData.
            SlideSingleSectionData data = singleSectionData as SlideSingleSectionData;
            var section_plane_node_data = new SlideSectionPlaneNodeData()
            {
                display_name = data.Name,
                color = ColourManagement.ConvertColour(data.Colour),
                x = data.U,
                y = data.V,
                strike_degrees = data.Strike,
                ResultFileName = data.ResultFileName,
                Slide2FileLocation = data.Slide2FileLocation,
                SlopeFailureDirection = (SlideSectionPlaneNodeData.SlopeDirection)data.SlopeFailureDirection,
                // Its own copy of the surfaces, so the shift below leaves the section's surfaces as they are.
                AnalysisTypeToMinSurfacesDict = data.AnalysisTypeToMinSurfacesDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Select(s => new GlobalMinimumSurface(s)).ToList()),
                ResultReadTime = data.ResultReadTime,
                ExportTime = data.ExportTime,
                ModifiedInSlide2 = data.ModifiedInSlide2
            };
            section_plane_node_data.TranslateGlobalMinimumSurfaces(section_plane_node_data.AnalysisTypeToMinSurfacesDict, new Point(0, data.Z)); //We need to translate these to be relative to the Z value of the section.
            return new SectionPlaneNode(UID, name, cad_project.GeomGraph, section_plane_node_data);
        }
        /// <summary>
        /// Creates the multi-section operation node from the given child section data. The third
        /// argument is null.
        /// </summary>
        protected override CAD3DNode InstantiateMultiSectionOperationNode(string UID, string name, IList<SingleSectionData> lstChildren)
        {
            return new SlideMultiSectionOperationNode(UID, name, null, lstChildren, cad_project.GeomGraph);
        }
    }
}
