/*
 * Undoable actions for water by location data. AddWaterByLocationAction replaces the whole set: Do
 * clears every water by location property and node and installs the new list. Its Undo clears
 * again and reinstalls the list captured when the action was built. EditWaterByLocationAction
 * applies a new or a saved water surface property to one node for all stages and updates the
 * project data.
 */
using RFC;
using System.Collections.Generic;

namespace Slide3
{
    public class AddWaterByLocationAction : UndoableAction
    {
        private SlideProject proj;
        private PropertyList water_properties;

        private PropertyList old_water_properties;

        public AddWaterByLocationAction(SlideProject proj_, PropertyList water_properties_) :
            base("Add Water By Location")
        {
            proj = proj_;
            water_properties = water_properties_;
            // The library entries present when the action is built are gathered here; this list is
            // what Undo reinstalls.
            old_water_properties = new PropertyList();
            foreach (WaterSurfaceByLocationData o in proj.WaterByLocationPropsLibrary)
                old_water_properties.Add(o);

            Affects.Add("Mesh", false);
            Affects.Add("Results", true);
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        public override bool Do()
        {
            bool success = true;
            string log = "";

            // Entries are gathered into a local list first, so removing them does not alter the
            // collection while it is being enumerated.
            List<WaterSurfaceByLocationData> arrOfWaterProps = new List<WaterSurfaceByLocationData>();
            foreach (WaterSurfaceByLocationData waterData in proj.WaterByLocationPropsLibrary)
            {
                arrOfWaterProps.Add(waterData);
            }

            foreach (WaterSurfaceByLocationData waterData in arrOfWaterProps)
            {
                proj.RemovePropertyData(waterData);
            }

            /* delete the nodes of the removed group */
            List<WaterSurfaceByLocationNode> arrOfWaterNodes = new List<WaterSurfaceByLocationNode>();
            // Nodes are likewise collected first and removed in a second loop, so the graph is not
            // changed during its own enumeration.
            foreach (CAD3DNode node in proj.SlideModelGraph.GeometryNodeEnumerator)
            {
                if (node is WaterSurfaceByLocationNode)
                {
                    arrOfWaterNodes.Add(node as WaterSurfaceByLocationNode);
                }
            }

            /*remove all the element if there is inside a group*/
            foreach (WaterSurfaceByLocationNode tensionCrackGeometryNode in arrOfWaterNodes)
            {
                proj.SlideModelGraph.removeSubTreeFromGraph(tensionCrackGeometryNode, null);
            }

            // Property data is added for every entry before any node is created, and then one node
            // is added per entry; the view order follows the given list.
            foreach (WaterSurfaceByLocationData waterData in water_properties)
            {
                proj.AddPropertyData(waterData);
            }

            foreach (WaterSurfaceByLocationData waterData in water_properties)
            {
                proj.SlideModelGraph.addWaterSurfaceByLocationNode(waterData);
            }

            proj.UpdatePropertyDataViewOrder(water_properties);

            Log = log;
            return success;
        }

        public override bool Undo()
        {
            bool success = true;

            // Undo repeats the clearing steps of Do, so it works whatever set is present, and then
            // reinstalls the captured list.
            List<WaterSurfaceByLocationData> arrOfWaterProps = new List<WaterSurfaceByLocationData>();
            foreach (WaterSurfaceByLocationData waterData in proj.WaterByLocationPropsLibrary)
            {
                arrOfWaterProps.Add(waterData);
            }

            foreach (WaterSurfaceByLocationData waterData in arrOfWaterProps)
            {
                proj.RemovePropertyData(waterData);
            }


            /* delete the nodes of the removed group */
            List<WaterSurfaceByLocationNode> arrOfWaterNodes = new List<WaterSurfaceByLocationNode>();
            foreach (CAD3DNode node in proj.SlideModelGraph.GeometryNodeEnumerator)
            {
                if (node is WaterSurfaceByLocationNode)
                {
                    arrOfWaterNodes.Add(node as WaterSurfaceByLocationNode);
                }
            }

            foreach (WaterSurfaceByLocationNode tensionCrackGeometryNode in arrOfWaterNodes)
            {
                proj.SlideModelGraph.removeSubTreeFromGraph(tensionCrackGeometryNode, null);

            }


            foreach (WaterSurfaceByLocationData waterData in old_water_properties)
            {
                proj.AddPropertyData(waterData);
            }

            /* re-establish the link between nodes and property data */
            foreach (WaterSurfaceByLocationData waterData in old_water_properties)
            {
                proj.SlideModelGraph.addWaterSurfaceByLocationNode(waterData);
            }

            return success;
        }
    }

    public class EditWaterByLocationAction : UndoableAction
    {

        private SlideProject _proj;
        private WaterSurfaceGeometryNode _waterNode;
        private WaterSurfaceData _oldWaterProperty;
        private WaterSurfaceData _newWaterProperty;


        public EditWaterByLocationAction(SlideProject p, WaterSurfaceGeometryNode waterGN, WaterSurfaceData oldWater, WaterSurfaceData newWater)
           : base("Edit Water Surface")
        {
            _proj = p;
            _waterNode = waterGN;

            // The old property is a new object built from the passed data and then given its
            // values with copyFrom, so Undo holds its own object rather than the caller's.
            _oldWaterProperty = new WaterSurfaceData(oldWater);
            _oldWaterProperty.copyFrom(oldWater);

            // The new property is used as passed, so Do applies the caller's object itself.
            _newWaterProperty = newWater;
            Affects.Add("Mesh", false);
            Affects.Add("Results", true);
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        public override bool Do()
        {
            // Do and Undo both apply the property to every stage and then update the project data;
            // only the property differs.
            _waterNode.ApplyPropertyForAllStages(_newWaterProperty);
            _proj.UpdatePropertyData(_newWaterProperty);
            return true;
        }

        public override bool Undo()
        {
            _waterNode.ApplyPropertyForAllStages(_oldWaterProperty);
            _proj.UpdatePropertyData(_oldWaterProperty);
            return true;
        }
    }
}
