
/*
 * Bindable holder for an intersection vector with its trend and plunge; Notify raises change
 * events for all three properties once they are set, because the setters raise none.
 */
using RFC;
using Slide3;

namespace Slide3
{
   public class TrendPlungeVis : PropertyChangedRaiser
   {
      public TrendPlungeVis()
      {
         vec_intersection = new double[3];
         plung_intersection = 0;
         trend_intersection = 0;
      }

      public double[] vec_intersection { get; set; }

      public double plung_intersection { get; set; }
      
      public double trend_intersection { get; set; }

      public void Notify()
      {
         RaisePropertyChanged("plung_intersection");
         RaisePropertyChanged("trend_intersection");
         RaisePropertyChanged("vec_intersection");
      }
   }
}
