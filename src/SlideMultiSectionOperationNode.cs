/*
 * Defines a multi-section operation node that builds SlideSectionNode children for
 * SlideSingleSectionData sections. Any other section type is handed to the base behaviour.
 */
using System.Collections.Generic;
using RFC;

namespace Slide3
{
    public class SlideMultiSectionOperationNode : MultiSectionOperationNode
    {
        public SlideMultiSectionOperationNode(string uid, string name, GeometryNode parent, IList<SingleSectionData> lstSingleSectionChildren,
           CAD3DGraph graph) : base(uid, name, parent, lstSingleSectionChildren, graph)
        {
            FileLabel = "SlideMultiSectionOperationNode";
        }

        /// <summary>
        /// A null section gives no node. A Slide section gets a node with a new GUID, the section
        /// role and this operation as its parent.
        /// </summary>
        protected override SectionNode InstantiateSectionNode(SingleSectionData singleSection)
        {
            if (singleSection == null)
                return null;

            if (singleSection is SlideSingleSectionData)
            {
                SectionNode sectionNode = new SlideSectionNode(System.Guid.NewGuid().ToString(),
                    singleSection.Name, singleSection as SlideSingleSectionData, this.GeomGraph)
                {
                    Role = CAD3DGraph.SECTION_ROLE
                };
                sectionNode.addParent(this);
                return sectionNode;
            }
            return base.InstantiateSectionNode(singleSection);
        }
    }
}
