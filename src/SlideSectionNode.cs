/*
 * Defines a section node that takes SlideSingleSectionData and sets its own file label.
 */
using RFC;

namespace Slide3
{
    public class SlideSectionNode : SectionNode
    {
        public SlideSectionNode(string uid, string name, SlideSingleSectionData slideSingleSectionData, CAD3DGraph graph) :
            base(uid, name, slideSingleSectionData, graph)
        {
            FileLabel = "SlideSectionNode";
        }
    }
}
