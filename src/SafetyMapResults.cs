/*
 * Loads a safety map from the "safety map" section of a BinIdxReader as a grid of 3D points plus
 * FOS values keyed by point index. read_data rebuilds both collections and drops the cached
 * statistics, and GetSummaryStats recomputes them on first use.
 */
using devDept.Geometry;
using System.Collections.Generic;
using RFC;

namespace Slide3
{
  public class SafetyMapResults
  {
    public SafetyMapResults()
    {

      //safety map data
      pointValue = new Dictionary<int, double>();
      pointGeometry = new List<Point3D>();

    }

    public bool read_data(BinIdxReader reader)
    {
      // Clearing first means a missing section leaves empty data; a missing "fos values"
      // subsection returns false with the points already filled.
      pointValue.Clear();
      pointGeometry.Clear();
      _summaryStats = null;

      if (reader.SeekToSection("safety map"))
      {
        //read all the data out of safety map section
        double startPointX = 0;
        // The header holds start X and Y, the per-column steps in X and Y, the per-row offsets
        // added to X and Y, then the column and row counts.
        reader.Read(out startPointX);
        double startPointY = 0;
        reader.Read(out startPointY);
        double distanceBetweenX = 0;
        reader.Read(out distanceBetweenX);
        double distanceBetweenY = 0;
        reader.Read(out distanceBetweenY);
        double offsetRow = 0;
        reader.Read(out offsetRow);
        double offsetColumn = 0;
        reader.Read(out offsetColumn);
        int totalColumns = 0;
        reader.Read(out totalColumns);
        int totalRows = 0;
        reader.Read(out totalRows);

        //read the z values
        if (reader.SeekToSubSection("safety map", "z values"))
        {
          int totalValues = 0;
          // Read only to move past the stored count; the loops take their bounds from the header.
          reader.Read(out totalValues);

          for (int i = 0; i < totalColumns; i++)
          {
            for (int j = 0; j < totalRows; j++)
            {
              // With start (0, 0), column steps (10, 0) and row offsets (0, 5), i = 2 and j = 3
              // give (20, 15). Points are stored column by column, so the point at (i, j) has
              // index i * totalRows + j.
              double pointX = startPointX + (i * distanceBetweenX) + (j * offsetRow);
              double pointY = startPointY + (i * distanceBetweenY) + (j * offsetColumn);
              double pointZ = 0;
              reader.Read(out pointZ);
              pointGeometry.Add(new Point3D(pointX, pointY, pointZ));
            }
          }
        }
        else
          return false;

        //read the fos value for locations
        if (reader.SeekToSubSection("safety map", "fos values"))
        {
          int numValues = 0;
          reader.Read(out numValues);
          for (int i = 0; i < numValues; i++)
          {
            int pointId = 0;
            reader.Read(out pointId);
            double FOS = 0;
            reader.Read(out FOS);

            // Ids past the end of the point list are dropped, and a repeated id keeps the last FOS
            // read.
            if (pointGeometry.Count > pointId)
            {
              pointValue[pointId] = FOS;
            }
          }
        }
        else
          return false;

        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Computed once and then cached. A later read_data resets the cache.
    /// </summary>
    public SummaryStatistics GetSummaryStats()
    {
      if (_summaryStats == null)
        ReComputeSummaryStats();

      return _summaryStats;
    }

    private void ReComputeSummaryStats()
    {
      NumericalDataSet Stats = new NumericalDataSet();
      foreach (KeyValuePair<int, double> mapPoint in pointValue)
      {
        Stats.data_point = mapPoint.Value;
      }
      _summaryStats = Stats.GetSummaryStats();
    }

    /// <summary>
    /// A point with no stored FOS gives NaN.
    /// </summary>
    public double GetMapValue(int point)
    {

      if (pointValue.ContainsKey(point))
      {
        return pointValue[point];
      }
      return double.NaN;
    }

    public Dictionary<int, double> pointValue;
    public List<Point3D> pointGeometry;
    private SummaryStatistics _summaryStats;

  }
}
