/*
 * Collects slip surface results as ResultSurfaceOutline records and summarizes their factors of
 * safety. The four AddResult methods each build one outline from the caller's values and append it
 * to the single list that SurfaceOutlines exposes. They differ in the result type, the altered
 * flag and which identifiers they fill. Statistics are cached in _summaryStats, and
 * GetSummaryStats computes them only when that field is null. No add or reorder touches the cache,
 * so callers must call ReComputeSummaryStats after changing the list to see new values.
 */
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using RFC;



namespace Slide3
{
  public class AllResults
  {
    public AllResults() { }

    #region member data
    private List<ResultSurfaceOutline> _results = new List<ResultSurfaceOutline>();
    private SummaryStatistics _summaryStats = SummaryStatistics.getEmptyStats();


    #endregion


    /// <summary>
    /// The point list is stored by reference, so later edits to the caller's list show in the
    /// outline, while the rotation center is passed through Clone. sample_num and queryID default
    /// to -1 when not given.
    /// </summary>
    public void AddResult(int id, string displayID, List<Point3D> points, double FOS, Point3D center_of_rot, SurfaceMetrics metrics, double iteration, 
      int sample_num = -1, int queryID = -1)
    {
        ResultSurfaceOutline outline = new ResultSurfaceOutline();
        outline.pts = points;
        outline.FOS = FOS;
        outline.ID = id;
        outline.QueryID = queryID;
        outline.sample_num = sample_num;
        outline._rotationCenter = center_of_rot.Clone() as Point3D;
        outline.ResultType = ResultSurfaceOutline.AllResultType.COMPUTED;
        outline.IsAltered = false;
        outline.surf_metrics = metrics;
        outline.iteration_num = iteration;
        outline.surfname = displayID;
        outline.userName = "";
        outline.userID = "";
        SurfaceOutlines.Add(outline);
    }

    /// <summary>
    /// Marks the outline COMPUTED with IsAltered set; unlike AddResult it leaves QueryID and
    /// sample_num unset, so they keep whatever ResultSurfaceOutline starts them at.
    /// </summary>
    public void AddResultAltered(int id, string displayID, List<Point3D> points, double FOS, Point3D center_of_rot, SurfaceMetrics metrics, double iteration)
    {
      ResultSurfaceOutline outline = new ResultSurfaceOutline();
      outline.pts = points;
      outline.FOS = FOS;
      outline.ID = id;
      outline._rotationCenter = center_of_rot.Clone() as Point3D;
      outline.ResultType = ResultSurfaceOutline.AllResultType.COMPUTED;
      outline.IsAltered = true;
      outline.surf_metrics = metrics;
      outline.iteration_num = iteration;
      outline.surfname = displayID;
      outline.userName = "";
      outline.userID = "";
      SurfaceOutlines.Add(outline);
    }

    public void AddResultUserDefined(int id, string displayID, string userID, List<Point3D> points, double FOS, Point3D center_of_rot, bool isAltered, SurfaceMetrics metrics, double iteration)
    {
      ResultSurfaceOutline outline = new ResultSurfaceOutline();
      outline.pts = points;
      outline.FOS = FOS;
      outline.ID = id;
      outline._rotationCenter = center_of_rot.Clone() as Point3D;
      outline.ResultType = ResultSurfaceOutline.AllResultType.USERDEFINED;
      outline.IsAltered = isAltered;
      outline.surf_metrics = metrics;
      outline.iteration_num = iteration;
      outline.surfname = displayID;
      outline.userName = "";
      outline.userID = userID;
      SurfaceOutlines.Add(outline);
    }

    /// <summary>
    /// The auto-query identifier goes into the userID field, the same field AddResultUserDefined
    /// uses, so only ResultType tells the two apart.
    /// </summary>
    public void AddResultAutoQuery(int id, string displayID, string autoqueryID, List<Point3D> points, double FOS, Point3D center_of_rot, bool isAltered, SurfaceMetrics metrics, double iteration)
    {
      ResultSurfaceOutline outline = new ResultSurfaceOutline();
      outline.pts = points;
      outline.FOS = FOS;
      outline.ID = id;
      outline._rotationCenter = center_of_rot.Clone() as Point3D;
      outline.ResultType = ResultSurfaceOutline.AllResultType.AUTOQUERY;
      outline.IsAltered = isAltered;
      outline.surf_metrics = metrics;
      outline.iteration_num = iteration;
      outline.userName = "";
      outline.userID = autoqueryID;
      outline.surfname = displayID;
      SurfaceOutlines.Add(outline);
    }

    /// <summary>
    /// Appends the other collection's outline objects themselves, in order, so both collections
    /// share them; the cached statistics are not updated.
    /// </summary>
    public void AddRange(AllResults other)
    {
      foreach (var result in other.SurfaceOutlines) SurfaceOutlines.Add(result);

    }

    /// <summary>
    /// OrderBy is a stable sort, so outlines with equal FOS keep their relative order; the result
    /// is a new list, so a list obtained earlier from SurfaceOutlines no longer reflects this
    /// collection.
    /// </summary>
    public void OrderResultsFOSAscending()
    {
      _results = _results.OrderBy(r => r.FOS).ToList();
    }

    public List<ResultSurfaceOutline> SurfaceOutlines
    {
      get { return _results; }

    }

    public SummaryStatistics GetSummaryStats()
    {
      if( _summaryStats == null)
        _summaryStats = ComputeSummaryStats();
      
      return _summaryStats;
    }

    public void ReComputeSummaryStats()
    {
      _summaryStats = ComputeSummaryStats();
    }

    /// <summary>
    /// Assigns each outline's FOS to the NumericalDataSet's data_point, then copies its minimum,
    /// maximum, mean, standard deviation, count and data into a fresh empty stats object, which is
    /// returned without being stored, leaving the cache as it was.
    /// </summary>
    public SummaryStatistics ComputeSummaryStats()
    {
      SummaryStatistics sum_stats = SummaryStatistics.getEmptyStats();
      NumericalDataSet NDS = new NumericalDataSet();
      foreach( ResultSurfaceOutline result in SurfaceOutlines)
        NDS.data_point = result.FOS;
      sum_stats.min = NDS.min;
      sum_stats.max = NDS.max;
      sum_stats.mean = NDS.mean;
      sum_stats.stdv = NDS.std_dev;
      sum_stats.num_data = NDS.num_data;
      NDS.copy_data_to(ref sum_stats.data);
      return sum_stats;
    }

    private SummaryStatistics SummaryStats
    {
      get => _summaryStats;
    }
  }
}
