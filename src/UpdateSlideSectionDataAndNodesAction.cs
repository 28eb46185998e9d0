/*
 * Supplies the Slide-specific node types for section updates by overriding the base action's
 * factories. These build one section node per single section and a multi-section operation that
 * links a parent geometry to its sections.
 */
using RFC;
using System.Collections.Generic;

namespace Slide3
{
    public class UpdateSlideSectionDataAndNodesAction : UpdateSectionDataAndNodesAction
    {
        public UpdateSlideSectionDataAndNodesAction(ICAD3DProject project, System.ComponentModel.ICollectionView sectionDataLibrary, IList<SectionData> newSectionData)
           : base(project, sectionDataLibrary, newSectionData)
        {
        }

        protected override SectionNode InstantiateSectionNode(SingleSectionData singleSection)
        {
            // Each node gets a fresh GUID as its ID and the section role, and its section data is
            // cast to the Slide type.
            return new SlideSectionNode(
                System.Guid.NewGuid().ToString(),
                singleSection.Name,
                singleSection as SlideSingleSectionData,
                _project.GeomGraph)
            {
                Role = CAD3DGraph.SECTION_ROLE,
            };
        }

        protected override MultiSectionOperationNode InstantiateOperationNode(GeometryNode parent, IList<SingleSectionData> children)
        {
            return new SlideMultiSectionOperationNode(
                System.Guid.NewGuid().ToString(),
                "<multi-section>",
                parent,
                children,
                _project.GeomGraph);
        }

    }
}
