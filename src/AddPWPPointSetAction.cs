/*
 * Replaces the project's whole set of pore-water point-set properties with a new list and makes
 * the model graph's PWPPointSetNode objects match it, as one undoable step. The constructor
 * snapshots the current library. The first Do swaps the properties, then InitOldAndNewNodes
 * matches existing nodes to the new properties by ID. It rebinds the matches and creates nodes for
 * the rest, and old nodes left unmatched are then removed from the graph. Undo restores the
 * snapshot, drops created nodes, rebinds reused nodes to their old properties and re-adds removed
 * ones, while a redo re-adds the created nodes instead of building them again.
 */
using System.Collections.Generic;
using System.Linq;
using RFC;
using RFCCore;

namespace Slide3
{
    public class AddPWPPointSetAction : RFC.UndoableAction
    {
        /// <summary>
        /// Nodes created by the first Do; null until then, which is how Do tells a first run from a
        /// redo.
        /// </summary>
        List<PWPPointSetNode> added_nodes;
        /// <summary>
        /// Every PWPPointSetNode in the graph at the first Do; aux_reuse on each marks whether a
        /// new property matched it.
        /// </summary>
        List<PWPPointSetNode> old_nodes;
        Dictionary<PropertyData, List<EntityPiece>> selected_entities;
        Dictionary<PropertyData, List<GeometryNode>> selected_nodes;
        SlideProject proj;
        PropertyList water_properties;
        /// <summary>
        /// Snapshot of the library taken at construction and restored by Undo.
        /// </summary>
        PropertyList old_water_properties;

        // constructor for a new action
        public AddPWPPointSetAction(SlideProject proj_, PropertyList water_properties_,
                                    Dictionary<PropertyData, List<EntityPiece>> selected_entities_,
                                    Dictionary<PropertyData, List<GeometryNode>> selected_nodes_)
          : base("Add Water By Location")
        {
            proj = proj_;
            water_properties = water_properties_;
            old_water_properties = new PropertyList();
            selected_entities = selected_entities_;
            selected_nodes = selected_nodes_;
            // Elements are copied into a new list, so later additions to or removals from the
            // project library leave the snapshot as it was.
            foreach (var w in proj.PWPPointSetPropsLibrary)
            {
                old_water_properties.Add(w);
            }

            Affects.Add("Mesh", false);
            Affects.Add("Results", true);
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        private void InitOldAndNewNodes()
        {
            added_nodes = new List<PWPPointSetNode>();

            // Iterate through the old pwp water nodes and mark them as available for reuse
            old_nodes = proj.SlideModelGraph.GeometryNodeEnumerator.OfType<PWPPointSetNode>().ToList();
            foreach (var node in old_nodes)
            {
                // Flags start cleared; only nodes matched below get set, and Do removes the ones
                // still cleared.
                node.aux_reuse = false;
            }

            // Iterate through the water properties for the new pwp water nodes
            foreach (PWPPointSetData wp in water_properties)
            {
                // Convert the points from the water property into point3d for set
                var points = new System.Collections.Generic.List<devDept.Geometry.Point3D>(wp.points.Count);

                // Only the first point is used, because the loop breaks after one pass, so the
                // marker is a small sphere mesh moved to that point. With no points, mesh stays
                // null and is passed on as null.
                devDept.Eyeshot.Entities.Mesh mesh = null;

                // Create a soccer ball at the first interpolation point
                foreach (var pt in wp.points)
                {
                    points.Add(pt.point);
                    mesh = devDept.Eyeshot.Entities.Mesh.CreateSphere(3.0, 3, 3);
                    mesh.Translate(pt.point.X, pt.point.Y, pt.point.Z);
                    break;
                }

                // Check if its property is not in the old props library
                PWPPointSetNode newNode = null;
                bool found = false;

                foreach (var node in old_nodes)
                {
                    // Matching uses the property applied at the first stage only, compared by ID.
                    // Each old node must carry a PWPPointSetData there or the cast throws, and the
                    // project needs at least one stage.
                    if (wp.ID == ((PWPPointSetData)node.AppliedProperties[proj.Stages.First()]).ID)
                    {
                        found = true;
                        newNode = node;
                        node.aux_reuse = true;
                        node.ApplyPropertyForAllStages(wp);

                        // The matched node is detached and re-added rather than replaced, so the
                        // same object stays in old_nodes for Do and Undo to rebind later.
                        proj.SlideModelGraph.removeSubTreeFromGraph(node);
                        proj.SlideModelGraph.addExistingNode(node);
                        break;
                    }
                }

                if (!found)
                {
                    // No old node had this ID, so a new point-set node is built with the marker
                    // mesh and kept for redo and Undo.
                    newNode = proj.SlideModelGraph.addWP_InterpolationSet(mesh, null, wp.Name, CAD3DGraph.PWP_POINT_SET, wp);
                    added_nodes.Add(newNode);
                }

                // Ponded water stays on only when the property already asked for it and a
                // non-empty selection map was passed. In that case selected_nodes must have an
                // entry for this property, since the indexer below is used without a check.
                if (selected_nodes == null || selected_nodes.Count == 0 || !wp.ApplyPondedWater)
                {
                    wp.ApplyPondedWater = false;
                }
                else
                {
                    var _selected_nodes = new HashSet<GeometryNode>();
                    _selected_nodes.Add(newNode);
                    // If the PWPPointSet has been gets applied to sub-regions
                    foreach (var snode in selected_nodes[wp])
                    {
                        _selected_nodes.Add(snode);
                    }
                }
            }
        }

        // apply changes
        public override bool Do()
        {
            bool success = true;

            // Add/update the water properties
            foreach (var wp in old_water_properties)
            {
                // All snapshot properties are removed before the new list is added, so properties
                // absent from the new list leave the project.
                proj.RemovePropertyData(wp);
            }
            foreach (var wp in water_properties)
            {
                proj.AddPropertyData(wp);
            }
            proj.UpdatePropertyDataViewOrder(water_properties);

            // Create new nodes
            if (added_nodes == null)
            {
                // initial run - create all of the new nodes
                InitOldAndNewNodes();
            }
            else
            {
                // Redo: the nodes built on the first run are put back as the same objects.
                foreach (var node in added_nodes)
                {
                    proj.SlideModelGraph.addExistingNode(node);
                }
            }

            // A reused node's new property is fetched by the ID it already carries; on a redo that
            // ID comes from the old property Undo applied, which shares it. Nodes not reused are
            // removed from the graph.
            foreach (var node in old_nodes)
            {
                if (node.aux_reuse)
                {
                    var stage = proj.Stages.First();
                    var wp = (PWPPointSetData)node.AppliedProperties[stage];
                    PWPPointSetData new_wp = water_properties[wp.ID] as PWPPointSetData;
                    node.ApplyPropertyForAllStages(new_wp);
                    proj.SlideModelGraph.removeSubTreeFromGraph(node);
                    proj.SlideModelGraph.addExistingNode(node);
                }
                else
                {
                    proj.SlideModelGraph.removeSubTreeFromGraph(node);
                }
            }

            return success;
        }

        // undo changes
        public override bool Undo()
        {
            bool success = true;

            // Remove new property datas and add the old ones
            foreach (var wp in water_properties)
            {
                // Reverse of Do: the new list is removed first, then the snapshot is added back.
                proj.RemovePropertyData(wp);
            }
            foreach (var wp in old_water_properties)
            {
                proj.AddPropertyData(wp);
            }

            // Remove and add new geometry nodes
            foreach (var node in added_nodes)
            {
                // Created nodes not flagged for reuse leave the graph but stay in added_nodes for
                // a later redo.
                if (!node.aux_reuse)
                {
                    proj.SlideModelGraph.removeSubTreeFromGraph(node);
                }
            }

            // Add the old nodes
            foreach (var node in old_nodes)
            {
                // Reused nodes get back the snapshot property with the same ID; nodes that Do
                // removed are re-added.
                if (node.aux_reuse)
                {
                    var stage = proj.Stages.First();
                    var wp = node.AppliedProperties[stage] as PWPPointSetData;
                    PWPPointSetData old_wp = old_water_properties[wp.ID] as PWPPointSetData;
                    node.ApplyPropertyForAllStages(old_wp);
                    proj.SlideModelGraph.removeSubTreeFromGraph(node);
                    proj.SlideModelGraph.addExistingNode(node);
                }
                else
                {
                    proj.SlideModelGraph.addExistingNode(node);
                }
            }

            return success;
        }
    }
}
