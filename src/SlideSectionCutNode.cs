/*
 * Defines a section cut node that records whether the cut applies to a surface result node. The
 * first constructor works this out from the cut node IDs found in the graph. The second takes the
 * flag as given.
 */
using System.Collections.Generic;
using RFC;

namespace Slide3
{
    public class SlideSectionCutNode : SectionCutNode
    {
        bool _isSurfaceResultCut;


        public SlideSectionCutNode( string uid, string name, GuidePlane cutPlane, List<string> cutGeomNodeIDS, LabelModel label, CAD3DGraph graph )
            : base( uid, name, cutPlane, cutGeomNodeIDS, label, graph )
        {
            FileLabel = "SlideSectionCutNode";
            _isSurfaceResultCut = false;
            // The flag comes only from IDs present in the graph, and it requires the exact type
            // SurfaceResultNode, so subclasses do not count. For example, given the IDs [missing,
            // surface result, other], the check sets the flag to true at the second ID and the
            // loop stops there.
            foreach (var id in _cutGeometryNodeIDS)
            {
                if (graph.hasNode( id ))
                {
                    _isSurfaceResultCut = graph.getNodeFromID( id ).GetType() == typeof( SurfaceResultNode );
                }
                if (_isSurfaceResultCut)
                    break;
            }
        }

        /// <summary>
        /// Uses the caller's flag without inspecting the graph.
        /// </summary>
        public SlideSectionCutNode( string uid, string name, GuidePlane cutPlane, List<string> cutGeomNodeIDS, bool isSurfaceResultCut, LabelModel label, CAD3DGraph graph )
            : base( uid, name, cutPlane, cutGeomNodeIDS, label, graph )
        {
            FileLabel = "SlideSectionCutNode";
            _isSurfaceResultCut = isSurfaceResultCut;
        }

        public bool IsSurfaceResultCut
        {
            get
            {
                return _isSurfaceResultCut;
            }
        }
    }
}
