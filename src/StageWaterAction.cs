/*
 * Undoable assignment of water conditions to materials, stage by stage. The constructor snapshots
 * every material in the library. Do writes each selected water condition and a matching
 * groundwater method onto its material, and Undo copies the snapshots back by material ID. Both
 * end by refreshing the project property data.
 */
using System.Collections.Generic;
using System.Linq;

using RFC;

namespace Slide3
{
   public class StageWaterAction : UndoableAction
   {
      private SlideProject project;
      private List<StageWrapper> water_assignments;
      private List<MaterialData> saved_materials;

      public StageWaterAction(SlideProject proj, List<StageWrapper> water_assignments_)
         : base("Assign Hydraulic to Materials")
      {
         project = proj;
         water_assignments = water_assignments_;
         // The snapshot is taken when the action is created, not in Do, so it holds the materials
         // as they were before any assignment.
         saved_materials = new List<MaterialData>();
         foreach (MaterialData m in project.MaterialsLibrary)
         {
            saved_materials.Add(new MaterialData(m, proj));
         }

         Affects.Add("Mesh", false);
         Affects.Add("Results", true);
         Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
      }

      public override bool Do()
      {
         bool success = true;

         foreach (StageWrapper stage in water_assignments)
            foreach (MaterialWrapper param in stage.materials)
            {
               param.material.Hydraulic.Phreatic = param.selected_water;
               // Point-set water links a grid ID and selects the grid method, a user-defined value
               // selects the Ru coefficient method, and every other type is treated as a water
               // surface.
               if(param.selected_water.Type == PhreaticCondition.WaterType.PWP_POINT_SET)
               {
                  param.material.WaterGridID = param.selected_water.UID;
                  param.material.groundwaterMethod = GroundwaterSettings.GroundwaterMethod.GRIDS;
               }
               else if(param.selected_water.Type == PhreaticCondition.WaterType.USER_DEFINED_VALUE)
               {
                  param.material.groundwaterMethod = GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT;
               }
               else
               {
                  param.material.WaterSurfaceID = param.selected_water.UID;
                  param.material.groundwaterMethod = GroundwaterSettings.GroundwaterMethod.WATER_SURFACES;
               }
                  
            }
         project.RefreshPropertyData();
         return success;
      }

      public override bool Undo()
      {
         Log = "";
         bool success = true;
         foreach (MaterialData mat in project.MaterialsLibrary)
         {
            // Only the first snapshot with a matching ID is copied; materials with no snapshot
            // keep their current values.
            foreach (MaterialData saved_mat in saved_materials.Where(i => i.ID == mat.ID))
            {
               mat.copyFrom(saved_mat);
               break;
            }
         }
         project.RefreshPropertyData();
         return success;
      }
   }
}
