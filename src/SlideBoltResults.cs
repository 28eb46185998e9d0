/*
 * Rebuilds the force diagrams on bolt geometry nodes from one slip surface's results, then passes
 * the graph to the base class's assign_bolt_force_diagram.
 */
using System.Linq;
using devDept.Geometry;
using RFC;

namespace Slide3
{
  public class SlideBoltResults : BoltResults
  {
    public SlideBoltResults()
    : base()
    {

    }

    public void update_bolt_force_diagrams_for_specific_slip_surface(CAD3DGraph graph, SurfaceResults results)
    {
      var rspile_bfds = results.rspile_bfd;
      // With no diagrams the method returns before clearing anything, so nodes keep the diagrams
      // they had.
      if( results.rspile_bfd.Count == 0)
        return;
      var nodes = graph.Nodes.Where(x=>x is SlideBoltGeometryNode).ToList();
      foreach( var n in nodes)
      {
        var bgn = n as SlideBoltGeometryNode;
        bgn.ClearBoltForceDiagrams();
        for(int i = 0; i < bgn.StartLocations.Count; i++)
        {
          Point3D startLoc = bgn.StartLocations[i];
          Point3D endLoc = bgn.GetEndLocation(i);
          // A diagram attaches to a bolt when its UID matches the node and both its ends lie
          // within the squared-distance tolerance of the bolt's ends; the break keeps only the
          // first match per bolt.
          for( int j =0 ; j < rspile_bfds.Count; ++j)
          {
            if(bgn.UID == rspile_bfds[j].UID)
            {
              var dist_start = Point3D.DistanceSquared(startLoc, rspile_bfds[j].bolt_start);
              var dist_end = Point3D.DistanceSquared(endLoc, rspile_bfds[j].bolt_end);
              if(dist_start < 1.490116119385e-08 && dist_end < 1.490116119385e-08)
              {
                bgn.AddNewBoltForceDiagram(startLoc, rspile_bfds[j]);
                break;
              }
            }
          }
        }
        bgn.UpdateBoltForceDiagramView();
      }
      base.assign_bolt_force_diagram(graph);
    }


    
  }
}
