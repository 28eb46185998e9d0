/*
 * Identifies a graphed sample by its run index. The label is that index as text, and there is no
 * supplementary info.
 */
using RFC;

namespace Slide3
{
    public class SlideSampleByRunIDIdentifier : IGraphableSampleIdentifier
    {
        protected int run_index;

        public SlideSampleByRunIDIdentifier(int run_index)
        {
            this.run_index = run_index;
        }

        public string ValueTypeLabel
        {
            // Run index 7 gives the label "7".
            get { return string.Format("{0}", run_index); }
        }
        
        public GraphableDataValue DataValue { get; }

        public int NumSupplementaryInfo
        {
            get { return 0; }
        }

        public string getSupplementaryInfoTypeLabel(int supplementaryInfoIndex)
        {
            // NumSupplementaryInfo is 0, so both lookups return an empty string for any index.
            return "";
        }
        public string getSupplementaryInfoValue(int supplementaryInfoIndex)
        {
            return "";
        }
    }
}
