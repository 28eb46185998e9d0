/*
 * Deletes a set of nodes from the project as one undoable action, built on the shared multi-node
 * delete. Setup runs in the constructor and refuses the whole deletion when an anisotropic surface
 * node is still used by a material's strength function. Sub-actions are then chosen by node type:
 * water, pore-water point-set and borehole nodes get their own delete actions, result and
 * visualisation nodes are taken out of their graph at once, and the rest go to the base handling.
 * Do and Undo run the base behaviour, then signal overlay and table updates for the kinds of nodes
 * deleted.
 */
using RFCCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Slide3
{
    public class DeleteMultipleNodesAction : RFC.DeleteMultipleNodesAction
    {
        private readonly SlideProject _proj;
        private readonly SlideModelGraph _graph;

        public DeleteMultipleNodesAction(SlideProject proj, IReadOnlyList<RFC.CAD3DNode> nodes) : base(nodes, proj.GeomGraph)
        {
            _proj = proj;
            _graph = proj.SlideModelGraph;
            // Setup runs here so IsOK and ErrorMsg are known before Do. The Results flag is read
            // afterwards because it depends on the sub-actions that setup built.
            IsOK = SetupAction(out string error_str);
            ErrorMsg = error_str;
            bool affects_results = getAnySubActionsAffectKey("Results");
            Affects.ContainsKey("Results");
            Affects["Results"] = affects_results;
        }

        protected override bool SetupAction(out string error_str)
        {
            // Both anisotropic node kinds are gathered, since either can be named by a
            // surface-based function data point.
            var anisotropicNodes = _nodes.Where(x => x is RFC.AnisotropicSurfaceGeometryNode || x is RFC.AnisotropicSurfaceByLocationNode).ToList();

            if (anisotropicNodes != null && anisotropicNodes.Any())
            {
                // Check to make sure that we don't delete anisotropic surfaces that are used by materials
                var intersectingAnisoNodes = new List<string>();

                // A material blocks the delete when its strength is a
                // GeneralizedAnisotropicStrength whose selected function, found by UUID, is
                // defined by SURFACE and has a data point whose SurfaceID equals a node's UID.
                // Example: if materials Clay and Sand both use a deleted surface, the message ends
                // with "used by: Clay, Sand".
                foreach(MaterialData m in _proj.MaterialsLibrary)
                {
                    if(m.Strength is GeneralizedAnisotropicStrength strength)
                    {
                        var gaf = _proj.functionLibrary.GeneralizedAnisotropicFunctions.FirstOrDefault(x => x.UUID == strength.SelectedFunctionID);

                        if(gaf != null && gaf.anisotropyDefinition == AnisotropyDefinition.SURFACE)
                        {
                            foreach (var dp in gaf.DataPoints)
                            {
                                if (anisotropicNodes.Any(x => x.UID == dp.SurfaceID))
                                {
                                    intersectingAnisoNodes.Add(m.Name);
                                    // One match is enough, and the break keeps each material name
                                    // in the list once.
                                    break;
                                }
                            }
                        }                       
                    }
                }

                if (intersectingAnisoNodes.Any())
                {
                    error_str = "Cannot delete anisotropic surface because it is being used by: " + string.Join(", ", intersectingAnisoNodes);
                    return false;
                }
            }

            // The base setup runs only when no material blocks the delete.
            return base.SetupAction(out error_str);
        }

        /// <summary>
        /// Cases are tested top to bottom, so a node matching more than one type is handled by the
        /// first case it matches.
        /// </summary>
        protected override void AddSubActions(IList<RFC.CAD3DNode> sortedNodes, HashSet<RFC.CAD3DNode> uniqueNodesToDelete)
        {
            foreach (var n in sortedNodes)
            {
                // Null entries in the sorted list are skipped.
                if (n == null)
                {
                    continue;
                }
                RFC.UndoableAction deleteNodeAction = null;
                RFC.CAD3DNode nodeToDelete = null;
                switch (n)
                {
                    case RFC.WaterSurfaceByLocationNode locNode:
                        nodeToDelete = n;
                        // The set stops a node already covered from getting a second delete
                        // action; the node is added to it only once the action is made, below.
                        if (!uniqueNodesToDelete.Contains(nodeToDelete))
                        {
                            deleteNodeAction = new DeleteWaterByLocationAction(_graph, locNode);
                        }
                        break;
                    case RFC.WaterSurfaceGeometryNode wsNode:
                        nodeToDelete = n;
                        if (!uniqueNodesToDelete.Contains(nodeToDelete))
                        {
                            deleteNodeAction = new DeleteWaterBySurfaceAction(_graph, wsNode);
                        }
                        break;
                    case RFC.WaterSurfaceOperationNode wsOpNode:
                        nodeToDelete = n;
                        if (!uniqueNodesToDelete.Contains(nodeToDelete))
                        {
                            deleteNodeAction = new DeleteWaterOperationAction(_graph, wsOpNode);
                        }
                        break;
                    case RFC.PWPPointSetNode pNode:
                        nodeToDelete = n;
                        if (!uniqueNodesToDelete.Contains(nodeToDelete))
                        {
                            deleteNodeAction = new DeletePWPWaterAction(_graph, pNode);
                        }
                        break;
                    case RFC.BoreholeNode boreholeNode:
                        nodeToDelete = n;
                        if (!uniqueNodesToDelete.Contains(nodeToDelete))
                        {
                            SlideProject proj = _graph.SlideProj;
                            // Boreholes are deleted from the model graph's borehole container,
                            // using the first stage.
                            deleteNodeAction = new RFC.DeleteBoreholeAction(proj, boreholeNode, proj.SlideModelGraph.BoreholeContainer, proj.Stages[0]);
                        }
                        break;

                    // results
                    case SurfaceResultNode surfaceResultNode:
                        // Result and visualisation nodes are marked and taken out of their own
                        // graph right away, and no sub-action is recorded for them.
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(surfaceResultNode);
                        // If these nodes are deleted, set FOSMap and MMO menus to be disabled and hide the overlay
                        (_graph.StagedProject as SlideProject)?.SignalMinContoursResultsMapDeleted();
                        break;

                    case BombardmentNode bombardmentNode:
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(bombardmentNode);
                        break;

                    case AllResultNode allResultNode:
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(allResultNode);
                        // If these nodes are deleted, set FOSMap and MMO menus to be disabled and hide the overlay
                        (_graph.StagedProject as SlideProject)?.SignalAllResultsMapDeleted();
                        break;

                    case CuttingPlaneResultNode cuttingPlaneResultNode:
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(cuttingPlaneResultNode);
                        (_graph.StagedProject as SlideProject)?.SignalContourPlaneMapDeleted();
                        break;

                    case RFC.VisualizationNode visualizationNode:
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(visualizationNode);
                        break;

                    case RFC.ElevationMapNode elevationMapNode:
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(elevationMapNode);
                        (_graph.StagedProject as SlideProject)?.SignalElevationMapDeleted();
                        break;

                    case SurfaceSafetyMapNode surfaceSafetyMapNode:
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(surfaceSafetyMapNode);
                        (_graph.StagedProject as SlideProject)?.SignalSafetyResultsMapDeleted();
                        break;

                    case GridSearchGeometryNode gridSearchGeometryNode:
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(gridSearchGeometryNode);
                        (_graph.StagedProject as SlideProject)?.SignalGridSearchResultsMapDeleted();
                        break;

                    case SlideBoltGeometryNode slideBoltGeometryNode:
                        uniqueNodesToDelete.Add(n);
                        n.GeomGraph.removeSubTreeFromGraph(slideBoltGeometryNode);
                        (_graph.StagedProject as SlideProject)?.SignalBoltForceResultsMapDeleted();
                        break;

                    default:
                        // Any other node type falls back to the base class, which gets the same
                        // set to keep duplicates out.
                        AddSubAction(n, uniqueNodesToDelete);
                        break;
                }

                // A node is recorded in the set only when a dedicated action was created for it.
                if (deleteNodeAction != null)
                {
                    uniqueNodesToDelete.Add(nodeToDelete);
                    _deleteSubActions.Add(deleteNodeAction);
                }

            }
        }

        public override bool Do()
        {
            // Table and overlay signals are sent after the base work, so they see the graph after
            // the change.
            var ret = base.Do();
            updateTables();
            return ret;
        }

        public override bool Undo()
        {
            var ret = base.Undo();
            updateTables();
            return ret;
        }

        protected void updateTables()
        {
            if (_graph.StagedProject is SlideProject proj)
            {
                // One signal per deleted node, picked by the first type that matches; a
                // GeometryNode that is also one of the earlier types gets only that earlier
                // signal.
                foreach (var n in _nodes)
                {
                    if (n is RFC.BoltGeometryNode)
                    {
                        proj.SignalBoltOverlayTableUpdate();
                    }
                    else if (n is RFC.SeismicDataNode)
                    {
                        proj.SignalSeismicOverlayUpdate();
                    }
                    else if (n is SurfaceResultNode)
                    {
                        // The MMO and FOS overlays are removed only once no SurfaceResultNode is
                        // left in the geometry graph, so deleting one of several keeps them.
                        if (proj.GeomGraph.Nodes.OfType<SurfaceResultNode>().Count() == 0)
                        {
                            proj.SignalRemoveMMOOverlay();
                            proj.SignalRemoveFOSOverlay();
                        }
                    }
                    else if (n is RFC.GeometryNode)
                    {
                        proj.SignalMaterialOverlayTableUpdate();
                    }
                }
            }
        }
    }
}
