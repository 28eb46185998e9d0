/*
 * Loads one factor of safety per grid search center from a BinIdxReader, then looks values up by
 * 3D grid index or summarizes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RFC;

namespace Slide3
{
  public class SearchGridResults
  {
    public SearchGridResults()
    {
      _gridSearchCenterFos = new List<double>();
    }

    public bool read_grid_search_centers_fos(BinIdxReader reader)
    {
      // Cleared first, so a missing section returns false with an empty list.
      _gridSearchCenterFos.Clear();

      if (reader.SeekToSection("grid search centers fos"))
      {
        int numGridSearchPoints = 0;
        reader.Read(out numGridSearchPoints);
        double fos;
        for (int i = 0; i < numGridSearchPoints; i++)
        {
          reader.Read(out fos);
          _gridSearchCenterFos.Add(fos);
        }
        return true;
      }
      return false;
    }

    int get_id(int xid, int yid, int zid, GridSearchData sgData)
    {
      int NX = sgData.GridNX;
      int NY = sgData.GridNY;
      int id = xid + NX * yid + NX * NY * zid;
      return id;
    }

    public double getGridSearchFOS(int xid, int yid, int zid, GridSearchData sgData)
    {
      int NX = sgData.GridNX;
      int NY = sgData.GridNY;
      int NZ = sgData.GridNZ;
      double result = double.MinValue;
      // The z index varies fastest and x slowest, so with NY = 4 and NZ = 5 the cell (1, 2, 3) is
      // 3 + 5 * 2 + 20 * 1 = 33. An index outside the list gives double.MinValue.
      int id = zid + NZ * yid + NZ * NY * xid;
      if (id >= 0 && id < _gridSearchCenterFos.Count())
        result = _gridSearchCenterFos[id];
      return result;
    }

    public SummaryStatistics GetSummaryStats()
    {
      // Recomputes on every call, so the result always matches the current list.
      RecomputeSummaryStats();
      return _summaryStats;
    }

    public void RecomputeSummaryStats()
    {
      if (_summaryStats == null)
      {
        _summaryStats = new SummaryStatistics();
      }

      _summaryStats.Reset();
      _summaryStats.max = Double.MinValue;
      NumericalDataSet stats = new NumericalDataSet();
      foreach (double fos in _gridSearchCenterFos)
      {
        // Negative values are left out of every statistic.
        if (fos >= 0)
          stats.data_point = fos;
      }
      _summaryStats.min = stats.min;
      _summaryStats.max = stats.max;
      _summaryStats.mean = stats.mean;
      _summaryStats.stdv = stats.std_dev;
      _summaryStats.num_data = stats.num_data;
      stats.copy_data_to(ref _summaryStats.data);
    }

    public List<double> _gridSearchCenterFos;
    private SummaryStatistics _summaryStats;
  }
}
