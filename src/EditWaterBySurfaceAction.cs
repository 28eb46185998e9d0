/*
 * Changes the water surface property on one water surface geometry node, keeping a deep copy of
 * the old property so Undo can apply it again.
 */
using RFC;

namespace Slide3
{
    public class EditWaterBySurfaceAction : RFC.UndoableAction
    {
        SlideProject _proj;

        private readonly RFC.WaterSurfaceGeometryNode _waterNode;
        private readonly RFC.WaterSurfaceData _oldWaterProperty;
        private readonly RFC.WaterSurfaceData _newWaterProperty;


        public EditWaterBySurfaceAction(SlideProject p, RFC.WaterSurfaceGeometryNode waterGN, 
            RFC.WaterSurfaceData oldWater, RFC.WaterSurfaceData newWater)
          : base("Edit Water Surface")
        {
            _proj = p;
            _waterNode = waterGN;
            // Undo applies this copy, so it holds the old values even if the object passed as
            // oldWater changes later; the new property is kept by reference.
            _oldWaterProperty = new RFC.WaterSurfaceData(oldWater);
            _oldWaterProperty.copyFrom(oldWater); // to deep copy
            _newWaterProperty = newWater;

            Affects.Add("Mesh", false);
            Affects.Add("Results", true);
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        // apply changes
        public override bool Do()
        {
            // Do and Undo both apply the property to every stage of the node and then push the
            // same object to the project's property data; both always report success.
            _waterNode.ApplyPropertyForAllStages(_newWaterProperty);
            _proj.UpdatePropertyData(_newWaterProperty);

            return true;
        }

        // undo changes
        public override bool Undo()
        {
            _waterNode.ApplyPropertyForAllStages(_oldWaterProperty);
            _proj.UpdatePropertyData(_oldWaterProperty);

            return true;
        }
    }
}
