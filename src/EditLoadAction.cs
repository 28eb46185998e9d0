/*
 * Undoable edit that swaps the load conditions on a load's parent operation and applies them to
 * the load geometry for the stages from installation to removal. It then refreshes the project
 * property data, the operation's entry in the magnitude table and the graph scale factors. Do and
 * Undo run the same steps, with the new and the old conditions.
 */
using RFC;

namespace Slide3
{
   public class EditLoadAction : UndoableAction
   {
      private SlideProject _project;
      private GeometryNode _parentNode;
      private SlideLoadConditions _newLoadConditions;
      private SlideLoadConditions _oldLoadConditions;

      public EditLoadAction(SlideProject proj, GeometryNode parent,
                            SlideLoadConditions oldDC, SlideLoadConditions newDC)
           : base("Edit Load")
      {
         _project = proj;
         _parentNode = parent;

         // Both conditions are wrapped in new SlideLoadConditions objects, built against this
         // project when the action is created.
         _newLoadConditions = new SlideLoadConditions(newDC, _project);
         _oldLoadConditions = new SlideLoadConditions(oldDC, _project);
         Affects.Add("Mesh", false);
         Affects.Add("Results", true);
      }

      public override bool Do()
      {
         LoadOperationNode onode = _parentNode.ParentOperation as LoadOperationNode;
         onode.AppliedProperty = _newLoadConditions;
         _parentNode.ApplyPropertyForStages(onode.AppliedProperty, onode.Duration.InstallationStage, onode.Duration.RemovalStage);

         _project.UpdatePropertyData(_newLoadConditions);
         // The magnitude entry is keyed by the operation UID, the same key that DeleteLoadAction
         // removes.
         _project.SlideModelGraph.Magnitudes[onode.UID] = _newLoadConditions.greatestMagnitude(true);
         _project.SlideModelGraph.computeScaleFactors(true);
         return true;
      }

      public override bool Undo()
      {
         LoadOperationNode onode = _parentNode.ParentOperation as LoadOperationNode;
         onode.AppliedProperty = _oldLoadConditions;
         _parentNode.ApplyPropertyForStages(onode.AppliedProperty, onode.Duration.InstallationStage, onode.Duration.RemovalStage);

         _project.UpdatePropertyData(_oldLoadConditions);
         _project.SlideModelGraph.Magnitudes[onode.UID] = _oldLoadConditions.greatestMagnitude(true);
         _project.SlideModelGraph.computeScaleFactors(true);
         return true;
      }
   }
}
