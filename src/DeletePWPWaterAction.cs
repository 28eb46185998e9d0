/*
 * Undoable deletions of water definitions from the slide model graph: pore-pressure water nodes,
 * water by location nodes, and water surface operations with their geometry. Each Do saves the
 * affected material data through WaterManager before removing nodes. Each Undo puts nodes and
 * property data back and then restores those saved materials, so Undo depends on Do having run
 * first. When the last water table is removed, tension cracks that used the water table are
 * switched to dry by a shared static helper. The Affects entries mark the mesh as untouched and
 * the material overlay as changed, and mark results as changed only when the water is active in
 * some stage.
 */
using System.Collections.Generic;
using System.Linq;

using RFC;

namespace Slide3
{
    /// <summary>
    /// Reuses the generic node deletion of its base and adds saving and restoring of the materials
    /// tied to the deleted water.
    /// </summary>
    class DeletePWPWaterAction : DeleteNodeAction
    {
        private List<MaterialData> to_save;
        public DeletePWPWaterAction(SlideModelGraph graph, CAD3DNode node) :
            base(graph, node)
        {
            // The base affect entries are dropped and replaced, so Results is flagged only when
            // this water is active in a stage; for an operation node the check uses its first
            // child geometry.
            Affects.Clear();
            Affects.Add("Mesh", false);
            Affects.Add("Results", SlideGraph.SlideProj.isWaterActiveInAnyStage(node is OperationNode ? node.Children[0] : node));
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        public override bool Do()
        {
            // An operation node carries the water geometry as its first child, so materials are
            // saved against that child; otherwise the node itself is the geometry.
            if (_node is OperationNode)
            {
                WaterManager.SaveMaterials(SlideGraph.SlideProj, out to_save, _node.Children[0] as GeometryNode);
            }
            else
            {
                WaterManager.SaveMaterials(SlideGraph.SlideProj, out to_save, _node as GeometryNode);
            }

            return base.Do();
        }

        public override bool Undo()
        {
           // The base restores the nodes first, and then the saved materials are written back;
           // this relies on to_save having been filled by Do.
           bool vRet = base.Undo();
           WaterManager.RestoreMaterials(SlideGraph.SlideProj, to_save);
           return vRet;
        }

        /// <summary>
        /// View of the base graph as a SlideModelGraph; the constructor only accepts that type.
        /// </summary>
        public SlideModelGraph SlideGraph
        {
            get { return (SlideModelGraph)_graph; }
        }
    }

    /// <summary>
    /// Removes one water by location node together with the property data it applies in the first
    /// stage, and saves and later restores the materials tied to it.
    /// </summary>
    public class DeleteWaterByLocationAction : UndoableAction
    {
        private SlideModelGraph _graph;
        private WaterSurfaceByLocationNode _node;
        private List<MaterialData> to_save;

        public DeleteWaterByLocationAction(SlideModelGraph graph, WaterSurfaceByLocationNode node)
           : base("Delete Water By Location " + node.Name)
        {
            _graph = graph;
            _node = node;
            Affects.Add("Mesh", false);
            Affects.Add("Results", _graph.SlideProj.isWaterActiveInAnyStage(node));
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        public override bool Do()
        {
            // Materials are saved before the node is removed so that Undo can restore them.
            WaterManager.SaveMaterials(_graph.SlideProj, out to_save, _node);
            Log = "";

            // removeSubTreeFromGraph handles re-graphing and updating the node colors.
            var removedSuccessfully = _graph.removeSubTreeFromGraph(_node, null);
            if (!removedSuccessfully)
            {
                Log = "Failed to remove " + _node.Name;
            }

            // Tension cracks are set to dry only when the removal worked, the node was a water
            // table and no water table remains. For example, deleting one of two tables leaves
            // NumWaterTables at 1 and changes nothing.
            if (removedSuccessfully
             && _node.current_property.role_sub_type == CAD3DGraph.WATERTABLE_ROLE
             && _graph.NumWaterTables == 0)
            {
                DeleteWaterBySurfaceAction.SetWaterTableTensionCracksToDry(_graph.SlideProj);
            }

            // The property data to remove is the one the node applies in the first stage; Undo
            // looks it up the same way to add it back.
            var wpb = _node.AppliedProperties[_graph.StagedProject.Stages[0]] as WaterSurfaceByLocationData;
            _graph.SlideProj.RemovePropertyData(wpb);

            return removedSuccessfully;
        }

        public override bool Undo()
        {
            Log = "";
            // The node goes back into the graph before its property data and materials are
            // restored, which is the reverse of the order in Do.
            var addedSuccessfully = _graph.addExistingNode(_node);
            if (!addedSuccessfully)
            {
                Log = "Failed to add " + _node.Name;
            }

            var wpb = _node.AppliedProperties[_graph.StagedProject.Stages[0]] as WaterSurfaceByLocationData;
            _graph.SlideProj.AddPropertyData(wpb);
            WaterManager.RestoreMaterials(_graph.SlideProj, to_save);

            return addedSuccessfully;
        }
    }

    /// <summary>
    /// Deletes a water surface operation node directly; the label uses the name of its first child,
    /// or no name if it has none.
    /// </summary>
    public class DeleteWaterOperationAction : DeleteWaterBySurfaceAction
    {
        public DeleteWaterOperationAction(SlideModelGraph graph, WaterSurfaceOperationNode node)
            : base(graph, node.Children.FirstOrDefault()?.Name)
        {
            // _node is set here because the string base constructor leaves it unset.
            _node = node;
            // The base string constructor does not add Results, so it is added here. Phreatic
            // conditions refer to the geometry nodes, so the children are asked.
            Affects.Add("Results", node.Children.Any(c => _graph.SlideProj.isWaterActiveInAnyStage(c)));
        }
    }

    /// <summary>
    /// Deletes a water surface operation, and with it a construction geometry that only fed this
    /// operation. Callers can start from the geometry node, or from the operation node through the
    /// derived class.
    /// </summary>
    public class DeleteWaterBySurfaceAction : UndoableAction
    {
        protected SlideModelGraph _graph;
        protected WaterSurfaceOperationNode _node;
        protected PrimitiveGeomNode _newGeometry;
        protected List<MaterialData> to_save;

        /// <summary>
        /// Sets only the shared affect entries; callers must set _node and the Results entry, as
        /// both other constructors do.
        /// </summary>
        public DeleteWaterBySurfaceAction(SlideModelGraph graph, string node_name)
           : base("Delete Water Surface " + node_name)
        {
            _graph = graph;
            _newGeometry = null;
            Affects.Add("Mesh", false);
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        public DeleteWaterBySurfaceAction(SlideModelGraph graph, WaterSurfaceGeometryNode node)
           : this(graph, node.Name)
        {
            // The action works on the geometry's parent operation, so removing that operation's
            // subtree takes the geometry with it.
            _node = node.ParentOperation as WaterSurfaceOperationNode;
            Affects.Add("Results", _graph.SlideProj.isWaterActiveInAnyStage(node));
        }

        public override bool Do()
        {
            bool success = true;
            Log = "";

            // Materials are saved only when the operation has exactly one child geometry;
            // otherwise to_save is not filled.
            if (_node != null && _node.Children != null && _node.Children.Count == 1)
            {
                WaterManager.SaveMaterials(_graph.SlideProj, out to_save, _node.Children[0] as GeometryNode);
            }

            // removeSubTreeFromGraph handles re-graphing and updating the node colors.
            success = _graph.removeSubTreeFromGraph(_node, null);
            if (!success)
            {
                Log = "Failed to remove " + _node.Name;
            }

            // Tension cracks turn dry only after a successful removal of a water table that leaves
            // NumWaterTables at 0.
            if (success
             && _node.WaterProperty is WaterSurfaceData wpb)
            {
                var waterSurfaceData = wpb as WaterSurfaceData;
                if (waterSurfaceData.role_sub_type == CAD3DGraph.WATERTABLE_ROLE
                 && _graph.NumWaterTables == 0)
                {
                    SetWaterTableTensionCracksToDry(_graph.SlideProj);
                }
            }

            //If the water is the only operation pointing at a construction geometry remove it
            if (success
             && _node.Parents != null && _node.Parents.Any() && _node.Parents.Count == 1
             && _node.Parents.First() != null && _node.Parents.First() is PrimitiveGeomNode
             && _node.Parents.First().Role == CAD3DGraph.CONSTRUCTION_ROLE
             && _node.IsParentDeletable                                                                // verify we can delete the construction according to its role
             )
            {
                // The parent geometry is kept in a field so that Undo can add it back.
                _newGeometry = _node.Parents.First() as PrimitiveGeomNode;

                // The construction geometry is removed only when it has no children left after the
                // water operation is gone.
                if (!_newGeometry.Children.Any())
                {
                   success = _graph.removeSubTreeFromGraph(_newGeometry, null);
                    if (!success)
                    {
                        Log = "Failed to remove " + _newGeometry.Name;
                    }
                }
            }
            // Undo adds this property data back after it has re-added the node.
            _graph.SlideProj.RemovePropertyData(_node.WaterProperty);

            return success;
        }

        public override bool Undo()
        {
            Log = "";
            // Do the new geometry (if there is one) first, as addExistingNode maintains the world bounding box.
            if (_newGeometry != null)
            {
                var newGSuccess = _graph.addExistingNode(_newGeometry);
                if (!newGSuccess)
                {
                    Log = "Failed to add " + _node.Name;
                }
            }

            // Bring back the node.
            // addExistingNode handles graph updates and node colors.
            var success = _graph.addExistingNode(_node);
            if (!success)
            {
                Log = "Failed to add " + _node.Name;
            }

            // Property data is re-added after the node, and then the materials saved by Do are
            // restored.
            _graph.SlideProj.AddPropertyData(_node.WaterProperty);
            WaterManager.RestoreMaterials(_graph.SlideProj, to_save);

            return success;
        }

        /// <summary>
        /// Switches every tension crack that takes its water level from the water table to dry,
        /// covering operation, by-location and geometry nodes. It then does the same for the
        /// automatic tension crack settings.
        /// </summary>
        public static void SetWaterTableTensionCracksToDry(SlideProject _proj)
        {
            var allNodes = _proj.SlideModelGraph.Nodes;
            var tensionCracks = allNodes.Where(x => x is TensionCrackByLocationNode
                                                 || x is TensionCrackGeometryNode
                                                 || x is TensionCrackOperationNode)
                                        .ToList();

            // set water table levels to dry
            foreach (var tcNode in tensionCracks)
            {
                // Each node matches at most one branch; continue skips the remaining type checks
                // once a change has been made.
                if (tcNode is TensionCrackOperationNode tcOpNode
                 && tcOpNode.TensionCrackProperty is TensionCrackData tcData
                 && tcData.WaterLevelType == TensionCrackData.TensionCrackWaterLevel.USE_WATER_TABLE)
                {
                    tcData.WaterLevelType = TensionCrackData.TensionCrackWaterLevel.DRY;
                    continue;
                }

                if (tcNode is TensionCrackByLocationNode tcBlNode
                 && tcBlNode.current_property.WaterLevelType == TensionCrackData.TensionCrackWaterLevel.USE_WATER_TABLE)
                {
                    tcBlNode.current_property.WaterLevelType = TensionCrackData.TensionCrackWaterLevel.DRY;
                    continue;
                }

                if (tcNode is TensionCrackGeometryNode tcGNode
                 && tcGNode.current_property.WaterLevelType == TensionCrackData.TensionCrackWaterLevel.USE_WATER_TABLE)
                {
                    tcGNode.current_property.WaterLevelType = TensionCrackData.TensionCrackWaterLevel.DRY;
                    continue;
                }
            }

            // The project's automatic tension crack settings are handled on their own, outside the
            // node loop.
            if (_proj.AutomaticTensionCrackSettings.WaterLevelType == TensionCrackData.TensionCrackWaterLevel.USE_WATER_TABLE)
            {
                _proj.AutomaticTensionCrackSettings.WaterLevelType = TensionCrackData.TensionCrackWaterLevel.DRY;
            }
        }

    }
}
