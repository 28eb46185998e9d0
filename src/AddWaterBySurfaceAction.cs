/*
 * Attaches a water surface property to a chosen geometry node through a water surface operation
 * node in the model graph, as an undoable step. When the parent is temporary geometry, its clean
 * entity is first copied into a construction primitive in the geometry graph, and the operation is
 * built on that copy. The first Do creates the nodes and later runs re-add the same objects. Undo
 * removes the operation, the property and any copy.
 */
using RFC;

namespace Slide3
{
    public class AddWaterBySurfaceAction : RFC.UndoableAction

    {
        SlideProject _proj;

        RFC.GeometryNode _parentSurface;
        bool _isParentTempGeometry;
        /// <summary>
        /// Construction copy of a temporary parent; stays null otherwise.
        /// </summary>
        RFC.PrimitiveGeomNode _newGeometry;
        RFC.WaterSurfaceData _waterProperty;
        /// <summary>
        /// Null until Do creates it; Do checks this to tell a first run from a redo.
        /// </summary>
        RFC.WaterSurfaceOperationNode _newWaterOperation;

        public AddWaterBySurfaceAction(SlideProject p, RFC.WaterSurfaceData water_property, RFC.GeometryNode parent, bool isParentTempGeometry)
          : base("Add Water By Surface")
        {
            _proj = p;
            _parentSurface = parent;
            _isParentTempGeometry = isParentTempGeometry;
            _waterProperty = water_property;
            _newWaterOperation = null;
            _newGeometry = null;

            Affects.Add("Mesh", false);
            Affects.Add("Results", false);
            Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
        }

        // apply changes
        public override bool Do()
        {
            bool success = true;
            string log = "";
            if (_newWaterOperation == null)
            {
                if (_isParentTempGeometry)
                {
                    _newGeometry = _proj.GeomGraph.addPrimitive(null, _parentSurface.CleanEntity, "Construction Geometry",
                                    CAD3DGraph.CONSTRUCTION_ROLE, null, false, false);
                }
                _proj.AddPropertyData(_waterProperty);

                // The operation is attached to the copy when the parent is temporary and otherwise
                // to the parent itself; a null result makes the action fail.
                _newWaterOperation = _proj.SlideModelGraph.addWaterSurface(_isParentTempGeometry ? _newGeometry : _parentSurface,
                                          (PropertyData)_waterProperty, _isParentTempGeometry, ref log);
                success = _newWaterOperation != null;
            }
            else
            {
                if (_isParentTempGeometry && _newGeometry != null)
                {
                    _proj.GeomGraph.addExistingNode(_newGeometry);
                }

                // On a redo the returned value is the result of the last step, and Log keeps the
                // message of the latest failure.
                success = _proj.AddPropertyData(_waterProperty);
                if (!success)
                {
                    log = "Unable to add water property";
                }

                success = _proj.SlideModelGraph.addExistingNode(_newWaterOperation);
                if (!success)
                {
                    log = "Unable to add water operation";
                }
            }

            if (success)
            {
                // Source geometry is hidden only after success; Undo shows the parent again.
                _parentSurface.IsVisibleOverride = false;

                if (_newGeometry != null)
                {
                    _newGeometry.IsVisibleOverride = false;
                }
            }

            Log = log;
            return success;
        }

        // undo changes
        public override bool Undo()
        {
            Log = "";
            // Undo needs a prior Do that created the operation node, since its name is read on
            // failure.
            bool success = _proj.SlideModelGraph.removeSubTreeFromGraph(_newWaterOperation);

            if (success)
            {
                _parentSurface.IsVisibleOverride = true;
            }
            else
            {
                Log = "Failed to remove " + _newWaterOperation.Name;
            }

            success = _proj.RemovePropertyData(_waterProperty);

            if (!success)
            {
                Log = "Failed to remove property data";
            }
            // The copy of a temporary parent is removed last, and its result becomes the returned
            // value.
            if (_isParentTempGeometry && _newGeometry != null)
            {
                success = _proj.GeomGraph.removeSubTreeFromGraph(_newGeometry);
                if (!success)
                {
                    Log = "Failed to remove " + _newGeometry.Name;
                }
            }


            return success;
        }
    }
}
