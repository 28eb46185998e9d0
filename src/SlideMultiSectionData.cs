/*
 * Defines the multi-section property data used by this program. It only changes the file label it
 * is saved under and the kind of per-section child it creates; XML reading and writing are passed
 * straight to the base.
 */
using RFC;

namespace Slide3
{
    public class SlideMultiSectionData : MultiSectionData
    {
        public const string SLIDE_MULTI_SECTION_DATA_STRING = "Slide Multi-Section Data";

        public SlideMultiSectionData() : base()
        {
            FileLabel = SLIDE_MULTI_SECTION_DATA_STRING;
        }

        /// <summary>
        /// Each new child is a SlideSingleSectionData linked to this object's ID, with slope
        /// failure direction set to Auto.
        /// </summary>
        protected override SingleSectionData InstantiateSectionChild()
        {
            return new SlideSingleSectionData( ID ) { SlopeFailureDirection = SlideSingleSectionData.SlopeDirection.Auto };
        }

        public override void fromXML( XObjectElement xPropertyData, XDocumentWithMetadata xDoc )
        {
            base.fromXML( xPropertyData, xDoc );
        }

        public override XObjectElement toXML( XObjectElement xPropertyData, XDocumentWithMetadata xDoc )
        {
            xPropertyData = base.toXML( xPropertyData, xDoc );
            return xPropertyData;
        }
    }
}
