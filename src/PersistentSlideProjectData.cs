using System.Linq;
using RFC;

namespace Slide3
{
    /// <summary>
    /// Stores the last histogram, cumulative and scatter plot settings with the project; all start
    /// null until a plot is made.
    /// </summary>
    public class PersistentSlideProjectData : PersistentProjectData
    {
        //simple constructor should do ya
        public PersistentSlideProjectData()
        {
            last_histogram_data = null;
            last_cumulative_data = null;
            last_scatter_data = null;
        }

        //the data from the alst time the plot was created this session.  
        //kept in a struct b/c we have to use all these props, to cp them out upon loading the file
        public SlideHistogramEvaluationContext last_histogram_data { get; set; }
        public SlideCumulativeEvaluationContext last_cumulative_data { get; set; }
        public SlideScatterPlotEvaluationContext last_scatter_data { get; set; }
    }
}
