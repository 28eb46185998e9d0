using RFC;

namespace Slide3
{
   /// <summary>
   /// Removes a load geometry together with its magnitude entry. Undo re-adds the load geometry
   /// under its operation node.
   /// </summary>
   public class DeleteLoadAction : UndoableAction
   {
      private CAD3DGraph _graph;
      private GeometryNode _node;

      public DeleteLoadAction(CAD3DGraph graph, GeometryNode node)
           : base("Delete Load " + node.Name)
      {
         _graph = graph;
         _node = node;

         Affects.Add("Mesh", false);
         Affects.Add("Results", true);
      }

      public override bool Do()
      {
         Log = "";
         // The entry is removed before scale factors are recomputed, so the deleted load no longer
         // counts toward the scale.
         _graph.Magnitudes.Remove(_node.ParentOperation.UID);

         (_node as LoadGeometryNode).Call("Remove", (LoadConditions)null);

         var success = _graph.removeSubTreeFromGraph(_node, null);
         if (!success)
         {
            Log = "Failed to remove " + _node.Name;
         }

         _graph.computeScaleFactors(true);

         return success;
      }

      public override bool Undo()
      {
         Log = "";
         var onode = _node.ParentOperation as LoadOperationNode;
         var loadcond = onode.AppliedProperty as SlideLoadConditions;

         (_node as LoadGeometryNode).Call("Add", loadcond);

         // The magnitude is restored before the node is re-added, so the recompute below includes
         // this load.
         _graph.Magnitudes[onode.UID] = loadcond.greatestMagnitude(true);
         // Bring back the load node; addExistingNode re-links it to the operation node.
         // addExistingNode handles graph updates and node colors.
         var addedSuccessfully = _graph.addExistingNode(_node);
         if (!addedSuccessfully)
         {
            Log = "Failed to add " + _node.Name;
         }

         _graph.computeScaleFactors(true);

         return addedSuccessfully;
      }
   }
}
