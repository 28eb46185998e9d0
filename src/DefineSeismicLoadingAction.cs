/*
 * Undoable action that replaces the project's seismic loading settings with a new set and can
 * restore the earlier ones. Both directions copy values into the project's existing seismic object
 * and then signal the seismic overlay to refresh.
 */
using RFC;

namespace Slide3
{
   public class DefineSeismicLoadingAction : UndoableAction
   {
      private SlideProject _proj;

      private SlideSeismicLoading _newSeismicLoading;

      private SlideSeismicLoading _oldSeismicLoading;

      public DefineSeismicLoadingAction(SlideProject proj, SlideSeismicLoading newSeismicLoading)
         : base("Define seismic loading")
      {
         _proj = proj;
         _newSeismicLoading = newSeismicLoading;
         _oldSeismicLoading = null;

         Affects.Add("Mesh", false);
         Affects.Add("Results", true);
      }

      public override bool Do()
      {
         Log = "";
         // The snapshot is taken only on the first Do, so a redo after an undo keeps the original
         // settings as the undo target.
         if (_oldSeismicLoading == null)
         {
            _oldSeismicLoading = new SlideSeismicLoading(_proj.SeismicLoad);
         }

         _proj.SeismicLoad.copyFrom(_newSeismicLoading);

         var success = true;

         _proj.SignalSeismicOverlayUpdate();

         return success;
      }
      
      public override bool Undo()
      {
         Log = "";
         _proj.SeismicLoad.copyFrom(_oldSeismicLoading);

         var success = true;
         _proj.SignalSeismicOverlayUpdate();

         return success;
      }
   }
}
