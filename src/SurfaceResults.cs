using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;
using AnalysisDataType = Slide3.Results.AnalysisDataType;

namespace Slide3
{
    /// <summary>
    /// The results of one slip surface, read from the engine's indexed binary result files.
    ///
    /// Each surface is one section of a file. The section's tokens carry its identity as
    /// "key=value" text ("name=...", "userid=..." for user-defined surfaces, "autoquery=..." for
    /// miscellaneous surfaces), and its data is the surface record read by read_record. Unless only
    /// the outline is wanted, the sub-sections "columns" (the column grid) and "bolt force
    /// diagrams" of the same section are read too.
    ///   global min file: "min fs" lists two tokens per minimum, the section holding it (such as
    ///                    "min0"; never "q" and a digit) and its FS; user-defined and miscellaneous
    ///                    surfaces are the sections "q&lt;id&gt;".
    ///   all min file:    computed surfaces are the sections "&lt;id&gt;", altered ones "alt&lt;id&gt;",
    ///                    and probabilistic queries "prob&lt;id&gt;"; the tokens of "max query id" give
    ///                    the number of query ids.
    ///   all max file:    the sections "&lt;id&gt;" and "alt&lt;id&gt;" hold the column grid size and
    ///                    the interslice forces of each column, in the grid order of "columns".
    /// Integers are 32-bit, reals are doubles, and points are three doubles from which the global
    /// offset is subtracted (Results.read_point).
    /// </summary>
    public class SurfaceResults
    {
        public const string MIN_FS_SECTION = "min fs";
        public const string MAX_QUERY_ID_SECTION = "max query id";
        public const string COLUMNS_SUBSECTION = "columns";
        public const string BOLT_FORCE_DIAGRAMS_SUBSECTION = "bolt force diagrams";

        /// <summary>
        /// When set, only the record is read: no column grid, mesh or bolt force diagrams.
        /// </summary>
        public bool build_outline_only;

        /// <summary>
        /// Position of this minimum's section name in the "min fs" tokens (twice the minimum's
        /// number, as each minimum has two tokens).
        /// </summary>
        public int mmo_index;

        public double fos;
        public int sample_num;
        public double search_iter_num;
        public string surfname;
        public string userID;
        public bool isOptimized;
        public double lambdax;
        public double lambday;

        /// <summary>
        /// Sliding direction in radians, counterclockwise from +X.
        /// </summary>
        public double aprime;

        public List<Point3D> outline;
        public Point3D RotationCenter;
        public SurfaceMetrics surf_metrics;

        /// <summary>
        /// The slip surface as a mesh through the column bases; null until the column grid is read.
        /// </summary>
        public Entity Ent;

        /// <summary>
        /// The column grid, indexed [x][y].
        /// </summary>
        public List<List<ColumnInfo>> ColumnInfo;

        public Point2D total_resist_force;
        public Point2D total_resist_moment;
        public Point2D total_driving_force;
        public Point2D total_driving_moment;
        public Point2D active_support_force;
        public Point2D active_support_moment;
        public Point2D passive_support_force;
        public Point2D passive_support_moment;

        /// <summary>
        /// Force diagrams of the supports that cross this surface.
        /// </summary>
        public List<BoltForceDiagram> rspile_bfd;

        /// <summary>
        /// Statistics over the active columns, one entry for each data type that has values.
        /// </summary>
        public Dictionary<AnalysisDataType, SummaryStatistics> SummaryStats { get; private set; }

        public SurfaceResults()
        {
            build_outline_only = false;
            mmo_index = 0;
            // -1 marks a FOS or sample number that has not been read.
            fos = -1;
            sample_num = -1;
            search_iter_num = 0;
            surfname = "";
            userID = "";
            isOptimized = false;
            outline = new List<Point3D>();
            RotationCenter = new Point3D();
            surf_metrics = new SurfaceMetrics(0, 0, 0, new Point3D(), 0, 0, 0, 0, -1);
            ColumnInfo = new List<List<ColumnInfo>>();
            total_resist_force = new Point2D(0, 0);
            total_resist_moment = new Point2D(0, 0);
            total_driving_force = new Point2D(0, 0);
            total_driving_moment = new Point2D(0, 0);
            active_support_force = new Point2D(0, 0);
            active_support_moment = new Point2D(0, 0);
            passive_support_force = new Point2D(0, 0);
            passive_support_moment = new Point2D(0, 0);
            rspile_bfd = new List<BoltForceDiagram>();
            SummaryStats = new Dictionary<AnalysisDataType, SummaryStatistics>();
        }

        #region readers

        /// <summary>
        /// Reads the global minimum named by the "min fs" tokens at mmo_index.
        /// </summary>
        public bool read_results_globalmin(BinIdxReader reader, Vector3D globalOffset, out string error)
        {
            if (!reader.GetSectionTokens(MIN_FS_SECTION, out List<string> tokens) || mmo_index < 0 || tokens.Count < mmo_index + 2)
            {
                error = "No global minimum " + (mmo_index / 2 + 1) + " in the results file";
                return false;
            }
            return read_section(reader, globalOffset, tokens[mmo_index], out error);
        }

        /// <summary>
        /// Reads a surface of the global min file, such as a user-defined surface "q3".
        /// </summary>
        public bool read_global_min_from_section(BinIdxReader reader, Vector3D globalOffset, string section, out string error)
        {
            return read_section(reader, globalOffset, section, out error);
        }

        /// <summary>
        /// Reads computed surface surf_id, or altered surface surf_id, of the all min file.
        /// </summary>
        public bool read_results_min(BinIdxReader reader, Vector3D globalOffset, int surf_id, out string error, bool altered = false)
        {
            return read_section(reader, globalOffset, get_section_name(surf_id, altered), out error);
        }

        /// <summary>
        /// Reads the probabilistic query query_id of the all min file. Each method has its own file
        /// with its own query ids, so the number of methods is not needed to find the section.
        /// </summary>
        public bool read_overall_results_min(BinIdxReader reader, Vector3D globalOffset, int query_id, int n_method, out string error)
        {
            return read_section(reader, globalOffset, "prob" + query_id, out error);
        }

        public static bool read_results_overall_prob(SurfaceResults results, BinIdxReader reader, Vector3D globalOffset, string query_name, out string error)
        {
            return results.read_section(reader, globalOffset, query_name, out error);
        }

        /// <summary>
        /// Reads the interslice forces of the all max file into the column grid read from the min
        /// data, so the min data must be read first. Forces carry no offset.
        /// </summary>
        public bool read_results_max(BinIdxReader reader, Vector3D globalOffset, int surf_id, out string error, bool altered = false)
        {
            string section = get_section_name(surf_id, altered);
            if (!reader.SeekToSection(section))
            {
                error = "Surface " + section + " not found in the max data file";
                return false;
            }
            try
            {
                reader.Read(out int nx);
                reader.Read(out int ny);
                if (nx != ColumnInfo.Count || ColumnInfo.Any(row => row.Count != ny))
                {
                    error = "The max data of surface " + section + " does not match its column grid";
                    return false;
                }
                foreach (var row in ColumnInfo)
                {
                    foreach (var column in row)
                    {
                        column.columnForces.read_interslice(reader);
                    }
                }
            }
            catch (Exception e)
            {
                error = "Error reading the max data of surface " + section + ": " + e.Message;
                return false;
            }
            ReComputeSummaryStats();
            error = "";
            return true;
        }

        /// <summary>
        /// Returns the number of probabilistic query ids in the file ("prob0" to "prob&lt;n-1&gt;"), or
        /// -1 when the file does not say.
        /// </summary>
        public static int get_max_query_id(BinIdxReader reader)
        {
            if (reader.GetSectionTokens(MAX_QUERY_ID_SECTION, out List<string> tokens) && tokens.Count >= 1
                && int.TryParse(tokens[0], out int n))
            {
                return n;
            }
            return -1;
        }

        static string get_section_name(int surf_id, bool altered)
        {
            return (altered ? "alt" : "") + surf_id;
        }

        bool read_section(BinIdxReader reader, Vector3D globalOffset, string section, out string error)
        {
            if (!reader.GetSectionTokens(section, out List<string> tokens) || !reader.SeekToSection(section))
            {
                error = "Surface " + section + " not found in the results file";
                return false;
            }
            surfname = section;
            foreach (var token in tokens)
            {
                int split = token.IndexOf('=');
                if (split < 0)
                    continue;
                string key = token.Substring(0, split).Trim();
                string value = token.Substring(split + 1).Trim();
                if (key == "name")
                    surfname = value;
                else if (key == "userid" || key == "autoquery")
                    userID = value;
            }

            try
            {
                read_record(reader, globalOffset);
                if (!build_outline_only)
                {
                    if (!reader.SeekToSubSection(section, COLUMNS_SUBSECTION))
                    {
                        error = "No column data for surface " + section;
                        return false;
                    }
                    read_columns(reader, globalOffset);
                    rspile_bfd.Clear();
                    if (reader.SeekToSubSection(section, BOLT_FORCE_DIAGRAMS_SUBSECTION))
                    {
                        reader.Read(out int num_diagrams);
                        for (int i = 0; i < num_diagrams; i++)
                        {
                            var diagram = new BoltForceDiagram();
                            if (!diagram.read(reader, globalOffset))
                            {
                                error = "Error reading the bolt force diagrams of surface " + section;
                                return false;
                            }
                            rspile_bfd.Add(diagram);
                        }
                    }
                    build_mesh();
                    ReComputeSummaryStats();
                }
            }
            catch (Exception e)
            {
                error = "Error reading surface " + section + ": " + e.Message;
                return false;
            }
            error = "";
            return true;
        }

        /// <summary>
        /// The surface record: fos, sample number (int), search iteration, optimized flag (int),
        /// lambda x, lambda y, a', rotation centre (point), the metrics, the eight force and moment
        /// pairs (x, y) from total resisting force to passive support moment, and the outline as a
        /// count (int) and points.
        /// </summary>
        void read_record(BinIdxReader reader, Vector3D offset)
        {
            reader.Read(out fos);
            reader.Read(out sample_num);
            reader.Read(out search_iter_num);
            reader.Read(out int optimized);
            isOptimized = optimized != 0;
            reader.Read(out lambdax);
            reader.Read(out lambday);
            reader.Read(out aprime);
            Results.read_point(reader, offset, out RotationCenter);
            surf_metrics = read_metrics(reader, offset);

            total_resist_force = read_pair(reader);
            total_resist_moment = read_pair(reader);
            total_driving_force = read_pair(reader);
            total_driving_moment = read_pair(reader);
            active_support_force = read_pair(reader);
            active_support_moment = read_pair(reader);
            passive_support_force = read_pair(reader);
            passive_support_moment = read_pair(reader);

            reader.Read(out int num_points);
            outline = new List<Point3D>(Math.Max(num_points, 0));
            for (int i = 0; i < num_points; i++)
            {
                Results.read_point(reader, offset, out Point3D pt);
                outline.Add(pt);
            }
        }

        /// <summary>
        /// Volume, weight, slip direction (deg), centroid (point), area, min and max elevation, max
        /// depth, search region (int), then a count (int) of (material index (int), volume) pairs.
        /// </summary>
        static SurfaceMetrics read_metrics(BinIdxReader reader, Vector3D offset)
        {
            reader.Read(out double volume);
            reader.Read(out double weight);
            reader.Read(out double direction);
            Results.read_point(reader, offset, out Point3D centroid);
            reader.Read(out double area);
            double min_elev = read_elevation(reader, offset);
            double max_elev = read_elevation(reader, offset);
            reader.Read(out double max_depth);
            reader.Read(out int region);
            var metrics = new SurfaceMetrics(volume, weight, direction, centroid, area, min_elev, max_elev, max_depth, region);
            reader.Read(out int num_materials);
            for (int i = 0; i < num_materials; i++)
            {
                reader.Read(out int material);
                reader.Read(out double material_volume);
                metrics.vols_per_mat.Add(Tuple.Create(material, material_volume));
            }
            return metrics;
        }

        static Point2D read_pair(BinIdxReader reader)
        {
            reader.Read(out double x);
            reader.Read(out double y);
            return new Point2D(x, y);
        }

        /// <summary>
        /// An elevation moves with the offset's Z, except double.MinValue, which marks "none".
        /// </summary>
        static double read_elevation(BinIdxReader reader, Vector3D offset)
        {
            reader.Read(out double z);
            return z == double.MinValue ? z : z - offset.Z;
        }

        /// <summary>
        /// The grid size nx, ny (ints), then nx * ny column records with y running fastest.
        /// </summary>
        void read_columns(BinIdxReader reader, Vector3D offset)
        {
            reader.Read(out int nx);
            reader.Read(out int ny);
            ColumnInfo = new List<List<ColumnInfo>>(Math.Max(nx, 0));
            for (int x = 0; x < nx; x++)
            {
                var row = new List<ColumnInfo>(Math.Max(ny, 0));
                for (int y = 0; y < ny; y++)
                {
                    row.Add(read_column(reader, offset));
                }
                ColumnInfo.Add(row);
            }
        }

        /// <summary>
        /// One column: active flag and number of active corners (ints); the five corners (centre
        /// first), each an active flag (int), X, Y and base elevation (point), surface, water and
        /// drawdown water elevations; volume, half length, half width, base and surface areas, unit
        /// weights x, y, z, weight, seismic forces x, y, z, dip, dip direction, trend, plunge; base
        /// mining block (int); surface coefficients a, sdirx, sdiry, sdirz; the base forces
        /// (ColumnForces.read); pore pressures (ColumnPorePressure.read, then the excess pore
        /// pressure); initial drawdown pore pressures; the bolt forces (BoltColumnForce.read); a
        /// geotextile flag (int) and, when set, its force; the GHB GSI, mi, D and UCS.
        /// </summary>
        static ColumnInfo read_column(BinIdxReader reader, Vector3D offset)
        {
            var column = new ColumnInfo();
            reader.Read(out int active);
            column.m_isActive = active != 0;
            reader.Read(out column.m_numCorners);
            foreach (var corner in column.corners)
            {
                reader.Read(out int corner_active);
                corner.active = corner_active != 0;
                Results.read_point(reader, offset, out Point3D pt);
                corner.X = pt.X;
                corner.Y = pt.Y;
                corner.Zbase = pt.Z;
                corner.Zsurf = read_elevation(reader, offset);
                corner.Zwater = read_elevation(reader, offset);
                corner.Zwater_drawdown = read_elevation(reader, offset);
            }

            reader.Read(out column.m_volume);
            reader.Read(out column.m_ax);
            reader.Read(out column.m_ay);
            reader.Read(out column.m_Abase);
            reader.Read(out column.m_Asurf);
            reader.Read(out column.m_gamx);
            reader.Read(out column.m_gamy);
            reader.Read(out column.m_gamz);
            reader.Read(out column.m_W);
            reader.Read(out column.m_Px);
            reader.Read(out column.m_Py);
            reader.Read(out column.m_Pz);
            reader.Read(out column.m_dip);
            reader.Read(out column.m_dipdir);
            reader.Read(out column.m_trend);
            reader.Read(out column.m_plunge);
            reader.Read(out column.base_blockid);
            reader.Read(out column.m_ai);
            reader.Read(out column.m_sdirx);
            reader.Read(out column.m_sdiry);
            reader.Read(out column.m_sdirz);

            column.columnForces.read(reader);
            column.m_u.read(reader, offset);
            reader.Read(out column.m_u.uexcess);
            column.m_u_drawdown_initial.read(reader, offset);
            BoltColumnForce.read(reader, offset, ref column.BoltForces);
            reader.Read(out int has_geotextile);
            if (has_geotextile != 0)
                column.GeotextileForce.read(reader, offset);

            reader.Read(out column.m_ghb_gsi);
            reader.Read(out column.m_ghb_mi);
            reader.Read(out column.m_ghb_d);
            reader.Read(out column.m_ghb_ucs);
            return column;
        }

        /// <summary>
        /// Builds Ent from the column bases: each active column gives its centre and four corners
        /// and a fan of four triangles, as the inset mesh does.
        /// </summary>
        void build_mesh()
        {
            var vertices = new List<Point3D>();
            var triangles = new List<IndexTriangle>();
            foreach (var column in ColumnInfo.SelectMany(row => row).Where(c => c.m_isActive))
            {
                int first = vertices.Count;
                foreach (var corner in column.corners)
                {
                    vertices.Add(corner.PtBase);
                }
                for (int k = 0; k < 4; k++)
                {
                    triangles.Add(new IndexTriangle(first, first + k + 1, first + (k == 3 ? 1 : k + 2)));
                }
            }
            var mesh = new Mesh();
            mesh.Vertices = vertices.ToArray();
            mesh.Triangles = triangles.ToArray();
            Ent = mesh;
        }

        #endregion

        /// <summary>
        /// The outline of the surface called name; an empty name means this surface. Another name
        /// gives an empty list.
        /// </summary>
        public List<Point3D> get_surface_outline(string name)
        {
            if (string.IsNullOrEmpty(name) || name == surfname)
                return outline;
            return new List<Point3D>();
        }

        /// <summary>
        /// Rebuilds SummaryStats from the active columns. Values an inactive column, an unread
        /// interslice force or an unknown type give (double.MaxValue, double.MinValue) are left out,
        /// and a data type with no values gets no entry.
        /// </summary>
        public void ReComputeSummaryStats()
        {
            SummaryStats = new Dictionary<AnalysisDataType, SummaryStatistics>();
            var columns = ColumnInfo.SelectMany(row => row).Where(c => c.m_isActive).ToList();
            for (var type = (AnalysisDataType)0; type < AnalysisDataType.NUM_DATA_TYPE; type++)
            {
                var data_set = new NumericalDataSet();
                bool any = false;
                foreach (var column in columns)
                {
                    double value = column.getValueByType(type);
                    if (value == double.MaxValue || value == double.MinValue || double.IsNaN(value) || double.IsInfinity(value))
                        continue;
                    data_set.data_point = value;
                    any = true;
                }
                if (!any)
                    continue;

                var stats = SummaryStatistics.getEmptyStats();
                stats.min = data_set.min;
                stats.max = data_set.max;
                stats.mean = data_set.mean;
                stats.stdv = data_set.std_dev;
                stats.num_data = data_set.num_data;
                data_set.copy_data_to(ref stats.data);
                SummaryStats[type] = stats;
            }
        }
    }
}
