/*
 * Holds the choices for which slip surface results to show and tests a result against a list of
 * metric filters. checkPassFilters reads each filter's metric from the outline or its
 * surf_metrics. It combines the per-filter answers with AND or OR according to DataFilterAND.
 * getFilterListString renders the same list as one text line per filter, and each property setter
 * raises PropertyChanged with the property's name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RFC;


namespace Slide3
{
  public class ResultsSurfaceFilter : PropertyChangedRaiser
  {
    /// <summary>
    /// A new filter shows unaltered results only, combines filters with AND and starts with an
    /// empty list; show_selected_only starts false.
    /// </summary>
    public ResultsSurfaceFilter()
    {
      _result_filter_type = ResultFilterType.UNOPTIMIZED;
      _dataFilterAND = true;
      this.filters = new List<SampleResultFilter>();
    }

    public enum ResultFilterType
    {
      [DescriptionWithFileLabel("All Types", "All")]
      ALL,
      [DescriptionWithFileLabel("Unaltered surface results", "Unoptimized")]
      UNOPTIMIZED,
      [DescriptionWithFileLabel("Altered surface results", "Optimized")]
      OPTIMIZED,
      NUM_OF_RESULT_FILTER_TYPE
    }

    #region member data

    private List<SampleResultFilter> _filters;
    private ResultFilterType _result_filter_type;
    private bool _show_selected_only;
    private bool _dataFilterAND;

    #endregion

    #region Properties
    /// <summary>
    /// Replacing the list raises PropertyChanged, but adding to or removing from the existing list
    /// goes through List methods and raises nothing.
    /// </summary>
    public List<SampleResultFilter> filters
    {
      get => _filters; 
      set { _filters = value; RaisePropertyChanged("filters"); }
    }

    public ResultFilterType result_filter_type
    {
      get => _result_filter_type;
      set { _result_filter_type = value; RaisePropertyChanged("result_filter_type"); }
    }

    public bool show_selected_only 
    {
      get => _show_selected_only; 
      set { _show_selected_only = value; RaisePropertyChanged("show_selected_only"); }
    }

    public bool DataFilterAND
    {
      get => _dataFilterAND;
      set { _dataFilterAND = value; RaisePropertyChanged(nameof(DataFilterAND));}
    }


    #endregion


    /// <summary>
    /// Produces one string per filter in list order: the metric's description, then the condition.
    /// Greater-than types show min, less-than types show max and INSIDE_RANGE shows both, so a
    /// GREATER_THAN_EQUAL filter with min 1.5 ends in " &gt;= 1.5". Any other filter type leaves
    /// just the description, and AppendFormat formats the numbers in the current culture.
    /// </summary>
    public List<string> getFilterListString()
    {
      List<string> filter_strings = new List<string>();
      for( int i = 0; i < filters.Count; i++)
      {
        StringBuilder sb = new StringBuilder();
        sb.Append(EnumViewConverter.GetEnumDescription(filters[i].metric));
        switch (filters[i].filter_type)
        {
          case RFC.SampleFilter.FilterType.GREATER_THAN:
            sb.AppendFormat(" > {0}", filters[i].min);
            break;
          case RFC.SampleFilter.FilterType.GREATER_THAN_EQUAL:
            sb.AppendFormat(" >= {0}", filters[i].min);
            break;
          case RFC.SampleFilter.FilterType.LESS_THAN:
            sb.AppendFormat(" < {0}", filters[i].max);
            break;
          case RFC.SampleFilter.FilterType.LESS_THAN_EQUAL:
            sb.AppendFormat(" <= {0}", filters[i].max);
            break;
          case RFC.SampleFilter.FilterType.INSIDE_RANGE:
            sb.AppendFormat(" Min = {0}, Max = {1}", filters[i].min, filters[i].max);
            break;
        }
        filter_strings.Add(sb.ToString());
      }
      return filter_strings;
    }
    public bool checkPassFilters(ResultSurfaceOutline outline )
    {

      // Starting at DataFilterAND gives the neutral value for the chosen combination: true for
      // AND, where any failing filter clears it, and false for OR, where any passing filter sets
      // it. With no filters the result is true in AND mode and false in OR mode.
      bool passAll = DataFilterAND;
      foreach (var filter in filters)
      {
        bool pass = true;
        switch (filter.metric)
        {
          case eSurfaceMetricType.SMF_FOS:
            pass = filter.is_valid(outline.FOS);
            break;
          case eSurfaceMetricType.SMF_ITERATION:
            pass = filter.is_valid(outline.iteration_num);
            break;
          case eSurfaceMetricType.SMF_TOTAL_VOLUME:
            pass = filter.is_valid(outline.surf_metrics.total_volume);
            break;
          case eSurfaceMetricType.SMF_TOTAL_WEIGHT:
            pass = filter.is_valid(outline.surf_metrics.total_weight);
            break;
          case eSurfaceMetricType.SMF_DIRECTION_DEG:
            pass = filter.is_valid(outline.surf_metrics.slip_direction_deg);
            break;
          case eSurfaceMetricType.SMF_CENTROID_X:
            pass = filter.is_valid(outline.surf_metrics.slip_centroid_x);
            break;
          case eSurfaceMetricType.SMF_CENTROID_Y:
            pass = filter.is_valid(outline.surf_metrics.slip_centroid_y);
            break;
          case eSurfaceMetricType.SMF_CENTROID_Z:
            pass = filter.is_valid(outline.surf_metrics.slip_centroid_z);
            break;
          case eSurfaceMetricType.SMF_AREA:
            pass = filter.is_valid(outline.surf_metrics.slip_area);
            break;
          case eSurfaceMetricType.SMF_MIN_ELEV:
            pass = filter.is_valid(outline.surf_metrics.surf_min_elev);
            break;
          case eSurfaceMetricType.SMF_MAX_ELEV:
            pass = filter.is_valid(outline.surf_metrics.surf_max_elev);
            break;
          case eSurfaceMetricType.SMF_MAX_DEPTH:
            pass = filter.is_valid(outline.surf_metrics.surf_max_depth);
            break;
          case eSurfaceMetricType.SMF_SRCH_REGION:
            pass = filter.is_valid(outline.surf_metrics.srch_region);
            break;
          // A metric without a case counts as failed, which rejects the outline under AND and adds
          // nothing under OR.
          default:
            pass = false;
            break;
        }


        // Every filter is evaluated even after the answer is settled; with one passing and one
        // failing filter, AND gives false and OR gives true.
        if (DataFilterAND)
        {
          passAll &= pass;
        }
        else
        {
          passAll |= pass;
        }
      }
      return passAll;
    }


  }
}
