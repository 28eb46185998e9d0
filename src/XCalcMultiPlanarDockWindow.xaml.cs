/*
 * Undoable edit of the project's multi-planar settings. Do keeps a copy of the current settings on
 * its first run and copies the new values in. Undo copies the kept values back into the same
 * settings object.
 */
using RFC;
using System.Windows.Controls;

namespace Slide3
{
   public class EditMultiplanarSettingsAction : UndoableAction
   {
      private SlideProject _proj;

      private MultiPlanarModel _new_prop;

      private MultiPlanarModel _old_prop;

      public EditMultiplanarSettingsAction(SlideProject proj, MultiPlanarModel newProp)
         : base("Edit multi-planar settings")
      {
         _proj = proj;
         _new_prop = newProp;
         _old_prop = null;

         Affects.Add("Mesh", false);
         Affects.Add("Results", true);
      }

      public override bool Do()
      {
         Log = "";
         // The copy is taken only once, so repeated Do calls keep the original settings.
         if (_old_prop == null)
         {
            _old_prop = new MultiPlanarModel(_proj.MultiPlanarSettings);
         }

         _proj.MultiPlanarSettings.copyFrom(_new_prop);
         return true;
      }

      public override bool Undo()
      {
         _proj.MultiPlanarSettings.copyFrom(_old_prop);
         return true;
      }
   }
}
