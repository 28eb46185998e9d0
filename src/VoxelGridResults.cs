/*
 * Holds a regular 3D voxel grid read from a BinIdxReader, with factor-of-safety and pore-pressure
 * values stored only for the voxels the file lists. read_geometry_info must run before any lookup,
 * because the grid sizes turn (x, y, z) cell indices into the flat integer keys of both value maps
 * and the bounds and spacings turn coordinates into clamped cell indices. Summary statistics for
 * both maps are computed lazily into a shared cache on the first GetSummaryStats call; read_fos
 * and read_pwp do not clear that cache, so ReComputeSummaryStats must be called after new values
 * are read.
 */
using RFC;
using static Slide3.Results;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Slide3
{
    public class VoxelGridResults
    {
        /// <summary>
        /// Grid bounds, cell spacings and cell counts per axis, all public and filled by
        /// read_geometry_info.
        /// </summary>
        public double m_Xmin;
        public double m_Ymin;
        public double m_Zmin;
        public double m_Xmax;
        public double m_Ymax;
        public double m_Zmax;
        public double m_dX;
        public double m_dY;
        public double m_dZ;
        public int m_gridSizeX;
        public int m_gridSizeY;
        public int m_gridSizeZ;
       


        /// <summary>
        /// Values keyed by the flat voxel id from get_id; a voxel that the file does not list has
        /// no entry.
        /// </summary>
        private Dictionary<int, double> fos;
        private Dictionary<int, double> pwp;


        /// <summary>
        /// Null until GetSummaryStats or ReComputeSummaryStats first fills it with "fos" and "pwp"
        /// entries.
        /// </summary>
        private Dictionary<string, SummaryStatistics> _summaryStats;
        public VoxelGridResults()
        {
            // Minimums start at MaxValue and maximums at MinValue, with zero spacings and counts,
            // so the index and lookup methods give no meaningful result until geometry has been
            // read.
            m_Xmin = Double.MaxValue;
            m_Ymin = Double.MaxValue;
            m_Zmin = Double.MaxValue;
            m_Xmax = Double.MinValue;
            m_Ymax = Double.MinValue;
            m_Zmax = Double.MinValue;
            m_dX = 0;
            m_dY = 0; ;
            m_dZ = 0; ;
            m_gridSizeX = 0;
            m_gridSizeY = 0;
            m_gridSizeZ = 0; 
            fos = new Dictionary<int, double>();
            pwp = new Dictionary<int, double>();
        }
      
        public Boolean read_geometry_info(BinIdxReader reader)
        {
            // The field order in the section is fixed: six bounds, then three integer counts, then
            // three spacings. When the section is absent it returns false and leaves every field
            // unchanged.
            if (reader.SeekToSection("voxel grid"))
            {
                reader.Read(out m_Xmin);
                reader.Read(out m_Ymin);
                reader.Read(out m_Zmin);
                reader.Read(out m_Xmax);
                reader.Read(out m_Ymax);
                reader.Read(out m_Zmax);
                reader.Read(out m_gridSizeX);
                reader.Read(out m_gridSizeY);
                reader.Read(out m_gridSizeZ);
                reader.Read(out m_dX);
                reader.Read(out m_dY);
                reader.Read(out m_dZ);
                return true;
            }

            return false;
        }

        public Boolean read_fos(BinIdxReader reader)
        {
            // Cleared before the seek, so a missing subsection leaves an empty map and returns
            // false; a repeated id keeps the last value read.
            fos.Clear();
            if (reader.SeekToSubSection("voxel grid", "fos values"))
            {
                int num_val;
                reader.Read(out num_val);
                int id;
                double fos_val;
                for (int i = 0; i < num_val; i++)
                {
                    reader.Read(out id);
                    reader.Read(out fos_val);
                    fos[id] = fos_val;
                }
                return true;
            }

            return false;
        }
        public Boolean read_pwp(BinIdxReader reader)
        {
            // Same layout and rules as read_fos, for pore pressure values.
            pwp.Clear();
            if (reader.SeekToSubSection("voxel grid", "pwp values"))
            {
                int num_val;
                reader.Read(out num_val);
                int id;
                double pwp_val;
                for (int i = 0; i < num_val; i++)
                {
                    reader.Read(out id);
                    reader.Read(out pwp_val);
                    pwp[id] = pwp_val;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Flattens with x varying fastest: with gridSizeX = 10 and gridSizeY = 5, cell (2, 3, 4)
        /// gives 2 + 10·3 + 50·4 = 232. The two getters below repeat this formula inline.
        /// </summary>
        private int get_id(int xid, int yid, int zid)
        {
            return xid + m_gridSizeX * yid + (m_gridSizeX * m_gridSizeY) * zid;
        }

        /// <summary>
        /// A type other than FOS or PWP returns MinValue, the same sentinel as a voxel with no
        /// value.
        /// </summary>
        public double getVoxelValue(VoxelDataType voxelType, int xid, int yid, int zid)
        {
            if (voxelType == VoxelDataType.FOS)
                return getVoxelFOS(xid, yid, zid);
            else if (voxelType == VoxelDataType.PWP)
                return getVoxelPWP(xid, yid, zid);           

            return double.MinValue;
        }
        public double getVoxelFOS(int xid, int yid, int zid)
        {
            // MinValue marks a voxel that has no stored value; the indices are not range-checked
            // here, while getXindex, getYindex and getZindex return clamped ones.
            double val = Double.MinValue;
            int id = xid + m_gridSizeX * yid + (m_gridSizeX * m_gridSizeY) * zid;
            if (fos.ContainsKey(id))
            {
                val = fos[id];
            }
            return val;
        }
        public double getVoxelPWP(int xid, int yid, int zid)
        {
            double val = Double.MinValue;
            int id = xid + m_gridSizeX * yid + (m_gridSizeX * m_gridSizeY) * zid;
            if (pwp.ContainsKey(id))
            {
                val = pwp[id];
            }
            return val;
        }
        public int getXindex(double x)
        {
            // Points outside the grid are clamped to the edge cells: with Xmin = 0, dX = 2 and
            // gridSizeX = 10, x = 5 gives floor(2.5) = 2, x = -1 gives -1 and becomes 0, and x =
            // 25 gives 12 and becomes 9.
            int x_index = (int)Math.Floor((x - m_Xmin) / m_dX);
            if (x_index < 0)
            {
                return 0;

            }
            else if (x_index >= m_gridSizeX)
            {
                return m_gridSizeX - 1;
            }
            else
            {
                return x_index;
            }
        }
        public int getYindex(double y)
        {
            // Same floor-and-clamp rule as getXindex, along Y.
            int y_index = (int)Math.Floor((y - m_Ymin) / m_dY);
            if (y_index < 0)
            {
                return 0;

            }
            else if (y_index >= m_gridSizeY)
            {
                return m_gridSizeY - 1;
            }
            else
            {
                return y_index;
            }
        }
        public int getZindex(double z)
        {
            // Same floor-and-clamp rule as getXindex, along Z.
            int z_index = (int)Math.Floor((z - m_Zmin) / m_dZ);
            if (z_index < 0)
            {
                return 0;
            }
            else if (z_index >= m_gridSizeZ)
            {
                return m_gridSizeZ - 1;
            }
            else
            {
                return z_index;
            }
        }

        public SummaryStatistics GetSummaryStats(string data_type)
        {
            // Computed only once; values read later are not reflected until ReComputeSummaryStats
            // runs. Only the keys "fos" and "pwp" exist, and the dictionary indexer throws
            // KeyNotFoundException for any other key.
            if (_summaryStats == null)
            {
                ReComputeSummaryStats();
            }
            return _summaryStats[data_type];
        }

        public void ReComputeSummaryStats()
        {
            // A new dictionary replaces the old cache, so both entries are rebuilt from the
            // current value maps.
            _summaryStats = new Dictionary<string, SummaryStatistics>();
            var s1 = ComputeSummaryStatsFOS();
            if (!_summaryStats.ContainsKey("fos"))
            {
                _summaryStats.Add("fos", s1);
            }
            else
            {
                _summaryStats["fos"] = s1;
            }

            var s2 = ComputeSummaryStatsPWP();
            if (!_summaryStats.ContainsKey("pwp"))
            {
                _summaryStats.Add("pwp", s2);
            }
            else
            {
                _summaryStats["pwp"] = s2;
            }
        }

        public SummaryStatistics ComputeSummaryStatsFOS()
        {
            var stats = SummaryStatistics.getEmptyStats();

            var data_set = new NumericalDataSet();

            // Feeds every stored FOS value into the data set, which supplies min, max, mean,
            // standard deviation, count and the copied data; voxels with no value take no part.
            foreach (var value in fos.Values.ToList())
            {
                data_set.data_point += value;
            }

            stats.min = data_set.min;
            stats.max = data_set.max;
            stats.mean = data_set.mean;
            stats.stdv = data_set.std_dev;
            stats.num_data = data_set.num_data;
            data_set.copy_data_to(ref stats.data);           


            return stats;
        }



        public SummaryStatistics ComputeSummaryStatsPWP()
        {
            var stats = SummaryStatistics.getEmptyStats();

            var data_set = new NumericalDataSet();

            // Same steps as ComputeSummaryStatsFOS, over the pore pressure values.
            foreach (var value in pwp.Values.ToList())
            {
                data_set.data_point += value;
            }

            stats.min = data_set.min;
            stats.max = data_set.max;
            stats.mean = data_set.mean;
            stats.stdv = data_set.std_dev;
            stats.num_data = data_set.num_data;

            data_set.copy_data_to(ref stats.data);

            return stats;
        }       
    }
}
