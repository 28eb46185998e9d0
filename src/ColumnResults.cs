/*
 * Holds per-column analysis results and fills them field by field from a BinIdxReader, so each
 * read method depends on the exact order of values in the stream. Point-bearing records take an
 * offset vector and hand it to Results.read_point; vectors go through Results.read_vector with no
 * offset. ColumnInfo aggregates corners, forces, two pore-pressure records, bolt and geotextile
 * forces and external forces. Its getValueByType reduces them to one scalar per AnalysisDataType,
 * using double.MaxValue and double.MinValue as sentinels. SampleResultFilter tests such scalars
 * against a one- or two-sided bound and raises change notifications so bound-dependent properties
 * refresh together.
 */
using RFC;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using AnalysisDataType = Slide3.Results.AnalysisDataType;

namespace Slide3
{
    /// <summary>
    /// Forces acting on one column: base shear, normal and strength terms from read, plus twelve
    /// intercolumn face forces from read_interslice, which is a separate call and may never happen.
    /// </summary>
    public class ColumnForces
    {
        public double m_S;    // shear
        public double m_Sp;   // shear based on kmax
        public double m_N;    // normal
        public double m_cohesion;   // intercept at tau = 0
        public double m_tanphi;     // slope of failure envelope at shear-normal stress point

        /// <summary>
        /// Set only by read_interslice; it tells apart face forces that were read from ones still
        /// holding the constructor's MaxValue marker.
        /// </summary>
        public bool b_interslice_forces_read = false;

        // interslice forces
        public double Xx0;  // vertical forces along the left face
        public double Xx1;  // vertical forces along the right face
        public double Xy0;  // vertical forces along the near face
        public double Xy1;  // vertical forces along the far face
        public double Hx0;  // horizontal forces along the left face
        public double Hx1;  // horizontal forces along the right face
        public double Hy0;  // horizontal forces along the near face
        public double Hy1;  // horizontal forces along the far face
        public double Ex0;  // normal forces along the left face
        public double Ex1;  // normal forces along the right face
        public double Ey0;  // normal forces along the near face
        public double Ey1;  // normal forces along the far face

        /// <summary>
        /// Base forces start at zero, but every face force starts at double.MaxValue.
        /// getValueByType returns those fields unchanged, so unread face forces come out as
        /// MaxValue rather than zero.
        /// </summary>
        public ColumnForces()
        {
            m_S = 0;
            m_Sp = 0;
            m_N = 0;
            m_cohesion = 0;
            m_tanphi = 0;

            b_interslice_forces_read = false;

            Xx0 = double.MaxValue;
            Xx1 = double.MaxValue;
            Xy0 = double.MaxValue;
            Xy1 = double.MaxValue;
            Hx0 = double.MaxValue;
            Hx1 = double.MaxValue;
            Hy0 = double.MaxValue;
            Hy1 = double.MaxValue;
            Ex0 = double.MaxValue;
            Ex1 = double.MaxValue;
            Ey0 = double.MaxValue;
            Ey1 = double.MaxValue;
        }

        /// <summary>
        /// Reads five doubles in this exact order; changing the order or adding a field shifts
        /// every later value in the stream.
        /// </summary>
        public void read(BinIdxReader reader)
        {
            reader.Read(out m_S);
            reader.Read(out m_Sp);
            reader.Read(out m_N);
            reader.Read(out m_cohesion);
            reader.Read(out m_tanphi);
        }

        /// <summary>
        /// Sets the flag before reading, then reads the twelve face forces in X, then H, then E
        /// groups, each as x0, x1, y0, y1, to match the stream layout.
        /// </summary>
        public void read_interslice(BinIdxReader reader)
        {
            b_interslice_forces_read = true;

            reader.Read(out Xx0);
            reader.Read(out Xx1);
            reader.Read(out Xy0);
            reader.Read(out Xy1);

            reader.Read(out Hx0);
            reader.Read(out Hx1);
            reader.Read(out Hy0);
            reader.Read(out Hy1);

            reader.Read(out Ex0);
            reader.Read(out Ex1);
            reader.Read(out Ey0);
            reader.Read(out Ey1);
        }

        /// <summary>
        /// Values 0 to 11 list the face forces in a different order from read_interslice, so the
        /// numeric value cannot index the read order; the second attribute argument gives the field
        /// label each entry refers to.
        /// </summary>
        public enum eColumnForces
        {
            [DescriptionWithFileLabel("Intercol. Vertical Shear, Z, Left Face", "Xx0")]
            VERTICAL_SHEAR_Z_LEFT = 0,
            [DescriptionWithFileLabel("Intercol. Vertical Shear, Z, Right Face", "Xx1")]
            VERTICAL_SHEAR_Z_RIGHT = 1,
            [DescriptionWithFileLabel("Intercol. Vertical Shear, Z, Near Face", "Xy0")]
            VERTICAL_SHEAR_Z_NEAR = 2,
            [DescriptionWithFileLabel("Intercol. Vertical Shear, Z, Far Face", "Xy1")]
            VERTICAL_SHEAR_Z_FAR = 3,
            [DescriptionWithFileLabel("Intercol. Horizontal Shear, Y, Left Face", "Hy0")]
            HORIZONTAL_SHEAR_Y_LEFT = 4,
            [DescriptionWithFileLabel("Intercol. Horizontal Shear, Y, Right Face", "Hy1")]
            HORIZONTAL_SHEAR_Y_RIGHT = 5,
            [DescriptionWithFileLabel("Intercol. Horizontal Shear, X, Near Face", "Hx0")]
            HORIZONTAL_SHEAR_X_NEAR = 6,
            [DescriptionWithFileLabel("Intercol. Horizontal Shear, X, Far Face", "Hx1")]
            HORIZONTAL_SHEAR_X_FAR = 7,
            [DescriptionWithFileLabel("Intercol. Normal, X, Left Face", "Ex0")]
            NORMAL_X_LEFT = 8,
            [DescriptionWithFileLabel("Intercol. Normal, X, Right Face", "Ex1")]
            NORMAL_X_RIGHT = 9,
            [DescriptionWithFileLabel("Intercol. Normal, Y, Near Face", "Ey0")]
            NORMAL_Y_NEAR = 10,
            [DescriptionWithFileLabel("Intercol. Normal, Y, Far Face", "Ey1")]
            NORMAL_Y_FAR = 11,
        };

    }

    /// <summary>
    /// One bolt force on a column: an integer mode, an application point shifted by the caller's
    /// offset, and a force vector.
    /// </summary>
    public class BoltColumnForce
    {
        public int mode;
        public devDept.Geometry.Point3D pt;
        public devDept.Geometry.Vector3D f;

        public BoltColumnForce()
        {
            mode = 0;
            // The point starts at MaxValue in all three coordinates, so an unread force can be
            // told apart from one at the origin.
            pt = new devDept.Geometry.Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
            f = new devDept.Geometry.Vector3D(0, 0, 0);
        }

        public void read(RFC.BinIdxReader reader, devDept.Geometry.Vector3D offset)
        {
            int m;  // I don't use this right now

            // The first integer is read only so that mode, the point and the vector line up with
            // their positions in the record.
            reader.Read(out m);
            reader.Read(out mode);
            Results.read_point(reader, offset, out pt);
            Results.read_vector(reader, out f);
        }

        /// <summary>
        /// Replaces the list contents with a count-prefixed block of records; the list is cleared
        /// first, so a count of zero or less leaves it empty.
        /// </summary>
        static public void read(RFC.BinIdxReader reader, devDept.Geometry.Vector3D offset, ref List<BoltColumnForce> forces)
        {
            forces.Clear();

            int num_forces = 0;

            reader.Read(out num_forces);

            if (num_forces > 0)
            {
                // Reserving capacity up front avoids repeated growth while adding num_forces
                // records, e.g. 1000 bolts allocate once.
                forces.Capacity = num_forces;

                for (int i = 0; i < num_forces; ++i)
                {
                    BoltColumnForce force = new BoltColumnForce();
                    force.read(reader, offset);
                    forces.Add(force);
                }
            }
        }
    }

    /// <summary>
    /// Geotextile counterpart of BoltColumnForce; unlike the bolt record it keeps the leading
    /// integer in num instead of discarding it.
    /// </summary>
    public class GeotextileColumnForce
    {
        public int num;
        public int mode;
        public devDept.Geometry.Point3D pt;
        public devDept.Geometry.Vector3D f;

        public GeotextileColumnForce()
        {
            num = 0;
            mode = 0;
            pt = new devDept.Geometry.Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
            f = new devDept.Geometry.Vector3D(0, 0, 0);
        }

        public void read(RFC.BinIdxReader reader, devDept.Geometry.Vector3D offset)
        {
            reader.Read(out num);
            reader.Read(out mode);
            Results.read_point(reader, offset, out pt);
            Results.read_vector(reader, out f);
        }
    }

    /// <summary>
    /// Pore-pressure values at a column's base and surface, plus a surface force vector.
    /// </summary>
    public class ColumnPorePressure
    {
        public double ubase;
        public double unbase;
        public double UFbase;
        public double usurf;
        public double UFsurf;           // the head at the surface
        public devDept.Geometry.Vector3D SubFsurf;
        public double uexcess;          // excess pore pressure

        public ColumnPorePressure()
        {
            ubase       = 0;
            unbase      = 0;
            UFbase      = 0;
            usurf       = 0;
            UFsurf      = 0;
            SubFsurf    = new devDept.Geometry.Vector3D(0, 0, 0);
            uexcess     = 0;
        }

        /// <summary>
        /// Reads five doubles and one vector with no offset applied; uexcess is not part of this
        /// record and keeps its constructor value unless assigned elsewhere.
        /// </summary>
        public void read(RFC.BinIdxReader reader, devDept.Geometry.Vector3D offset)
        {
            reader.Read(out ubase);
            reader.Read(out unbase);
            reader.Read(out UFbase);
            reader.Read(out usurf);
            reader.Read(out UFsurf);
            Results.read_vector(reader, out SubFsurf);
        }
    }

    /// <summary>
    /// One column corner in plan, with base, surface and water elevations.
    /// </summary>
    public class ColumnCorners
    {
        public bool active;             // whether the corner is active or not
        public double X, Y;             // planform corners of columns
        public double Zbase;            // base elevation of the column corner
        public double Zsurf;            // surface elevation of the column corner
        public double Zwater;           // water surface elevation - the result of pore pressure
        public double Zwater_drawdown;  // represents if drawdown scenario has it's own water surface

        public ColumnCorners()
        {
            active = false;
            X = 0;
            Y = 0;
            Zbase = 0;
            Zsurf = 0;
            // Both water elevations start at double.MinValue, a value no real elevation takes, so
            // code can tell when no water surface was set.
            Zwater = double.MinValue;
            Zwater_drawdown = double.MinValue;
        }

        /// <summary>
        /// Each access builds a new point from the current fields, so later changes to X, Y or the
        /// elevations show up in the next call.
        /// </summary>
        public devDept.Geometry.Point3D PtSurf { get { return new devDept.Geometry.Point3D(X, Y, Zsurf); } }
        public devDept.Geometry.Point3D PtBase { get { return new devDept.Geometry.Point3D(X, Y, Zbase); } }
    }

    /// <summary>
    /// Everything known about one grid column: geometry, weights, seismic and pore-pressure terms,
    /// reinforcement and external forces, and the base force results.
    /// </summary>
    public class ColumnInfo
    {
        public ColumnCorners[] corners;         // Base corners of the Column - going in a clockwise direction when looking from top, starting from top/left corner
        public double m_volume;                 // Column volume
        public int m_numCorners;                // number of active corners, 1, 2, 3 or 4
        public bool m_isActive;                 // whether the face is active or not
        public double m_ax;                     // half length
        public double m_ay;                     // half width
        public double m_Abase;
        public double m_Asurf;
        public double m_gamx;                   // unit weights
        public double m_gamy;
        public double m_gamz;
        public double m_W;                      // total weight 
        public double m_Px;                     // driving seismic forces
        public double m_Py;
        public double m_Pz;
        public double m_dip;                    // dip above the column corners
        public double m_dipdir;                 // dip direction of the dip
        public double m_trend;
        public double m_plunge;

        public int base_blockid;        //  = -1; // mining block that represents the base of this column, this can be -1, so make it signed

        // these are calculated mining block values, to avoid repetitive calculations
        public double m_BAx;            // base cell area - horizontal
        public double m_BAy;            // base cell area - normal
        public double m_BAz;
        public double m_BPx;            // base cell pore pressure force - horizontal
        public double m_BPy;            // base cell pore pressure force - normal
        public double m_BPz;
        public double m_SAx;
        public double m_SAy;
        public double m_SAz;
        public double m_Zseismic;

        public List<BoltColumnForce> BoltForces;
        public GeotextileColumnForce GeotextileForce;

        public double m_ghb_gsi;
        public double m_ghb_mi;
        public double m_ghb_d;
        public double m_ghb_ucs;

        public bool b_base_info_written;  // this should have nothing to do with the results


        // the surface coefficients
        //   z = a(x - ax)(y - ay) + sdirx*(x - ax) + sdiry*(y - ay) + SAz
        //   sdirx*(x - ax) + sdiry*(y - ay) + sdirz*(z - SAz) = 0  // surface normal at ax, ay
        // matlab equations  a*(ax.^2-2.*ax.*x+ay.^2-2.*ay.*y+x.^2+y.^2)+(sdirx.*(ax-1.*x))/sdirz+(sdiry.*(ay-1.*y))/sdirz +SAz = z,
        //                           (sdirx.*(ax-x))/sdirz+(sdiry.*(ay-y))/sdirz+SAz = z
        public double m_ai;

        public double m_sdirx;
        public double m_sdiry;
        public double m_sdirz;
        /// <summary>
        /// Together with m_ndirz = 1 set in the constructor, the default normal is (0, 0, 1),
        /// pointing straight up.
        /// </summary>
        public double m_ndirx;          // = 0;
        public double m_ndiry;          // = 0;
        public double m_ndirz;          // = 1;

        public ColumnForces columnForces;
        public ColumnPorePressure m_u;
        public ColumnPorePressure m_u_drawdown_initial;

        public List<ExternalForce> ext;

        /// <summary>
        /// Four slots start at -1, which marks each one as not yet assigned to a triangle.
        /// </summary>
        public int[] m_triangle_indx;

        //----------------------------------------------------
        public ColumnInfo()
        {
            // Five slots: edge_exists uses indices 1 to 4 as the ring of corners, while
            // COLUMN_DEPTH reads index 0.
            corners = new ColumnCorners[5];
            for (int i = 0; i < 5; ++i)
                corners[i] = new ColumnCorners();

            m_numCorners = 0;
            m_isActive = false;
            m_volume = 0;

            m_ax = 0;
            m_ay = 0;
            m_Abase = 0;
            m_Asurf = 0;
            m_gamx = 0;
            m_gamy = 0;
            m_gamz = 0;
            m_W = 0;
            m_Px = 0;
            m_Py = 0;
            m_Pz = 0;
            m_dip = 0;
            m_dipdir = 0;
            m_trend = 0;
            m_plunge = 0;

            base_blockid = -1;
            m_BAx = 0;
            m_BAy = 0;
            m_BAz = 0;
            m_BPx = 0;
            m_BPy = 0;
            m_BPz = 0;
            m_SAx = 0;
            m_SAy = 0;
            m_SAz = 0;
            m_Zseismic = 0;
            b_base_info_written = false;
            m_ai = 0;
            m_sdirx = 0;
            m_sdiry = 0;
            m_sdirz = 0;
            m_ndirx = 0;
            m_ndiry = 0;
            m_ndirz = 1;
            BoltForces = new List<BoltColumnForce>();
            GeotextileForce = new GeotextileColumnForce();
            columnForces = new ColumnForces();
            m_u = new ColumnPorePressure();
            m_u_drawdown_initial = new ColumnPorePressure();
            ext = new List<ExternalForce>();

            // Four entries, each -1 until set.
            m_triangle_indx = new int[] { -1, -1, -1, -1 };

            m_ghb_gsi = 0;
            m_ghb_mi = 0;
            m_ghb_d = 0;
            m_ghb_ucs = 0;
        }

        // returns true if the column edge exists on the exterior of the column grid
        public bool edge_exists(int edge)
        {
            // An inactive column has no exterior edges at all, whatever its corner flags say.
            if (!m_isActive)
                return false;

            // With two or more active corners this returns true for any edge number, including
            // values outside 1 to 4.
            if (m_numCorners > 1) // the entire edge exists if this happens
                return true;

            // Edge n joins corners n and n+1, and edge 4 wraps back to corner 1; e.g. with only
            // corner 3 active, edges 2 and 3 exist and edges 1 and 4 do not.
            if (edge == 1)
                return corners[1].active || corners[2].active;

            if (edge == 2)
                return corners[2].active || corners[3].active;

            if (edge == 3)
                return corners[3].active || corners[4].active;

            if (edge == 4)
                return corners[4].active || corners[1].active;

            return false;
        }

        /// <summary>
        /// Values within ±1E-6 become exactly 0; e.g. -0.0 and 3E-7 return 0, while 2E-6 is kept.
        /// </summary>
        protected double roundzero(double val)
        {
            // deal with -0
            if (val >= -1E-6 && val <= 1E-6)
                return 0;
            else
                return val;
        }

        /// <summary>
        /// Maps a result type to one number for this column. Inactive columns return
        /// double.MaxValue and unhandled types return double.MinValue. Stresses are base forces
        /// divided by m_Abase, so a zero area yields infinity or NaN.
        /// </summary>
        public double getValueByType(AnalysisDataType type)
        {
            if (!m_isActive)
                return double.MaxValue;

            switch (type)
            {
                // Only some cases pass through roundzero; weights, cohesion, angles and face
                // forces are returned as stored.
                case AnalysisDataType.BASE_NORMAL_STRESS:
                    return roundzero(columnForces.m_N / m_Abase);
                // Effective stress is total normal stress minus base pore pressure; e.g. m_N =
                // 200, m_Abase = 4, ubase = 10 gives 50 - 10 = 40.
                case AnalysisDataType.BASE_EFFECTIVE_NORMAL_STRESS:
                    return roundzero((columnForces.m_N / m_Abase) - m_u.ubase);
                case AnalysisDataType.PORE_PRESSURE:
                    return roundzero(m_u.ubase);
                case AnalysisDataType.EXCESS_PORE_PRESSURE:
                    return roundzero(m_u.uexcess);
                // Reads the separate drawdown-initial record, not m_u.
                case AnalysisDataType.INITIAL_PORE_PRESSURE:
                    return roundzero(m_u_drawdown_initial.ubase);
                case AnalysisDataType.SHEAR_STRENGTH:
                    return roundzero(columnForces.m_Sp / m_Abase);
                case AnalysisDataType.SHEAR_STRESS:
                    return roundzero(columnForces.m_S / m_Abase);
                case AnalysisDataType.BASE_SHEAR_FORCE:
                    return roundzero(columnForces.m_S);
                case AnalysisDataType.BASE_NORMAL_FORCE:
                    return roundzero(columnForces.m_N);
                case AnalysisDataType.BASE_COHESION:
                    return columnForces.m_cohesion;
                // Converts the stored tangent to degrees; e.g. m_tanphi = 1 gives atan(1) = 45
                // degrees.
                case AnalysisDataType.BASE_FRICTION_ANGLE:
                    return Math.Atan(columnForces.m_tanphi) * 180.0d / Math.PI;
                case AnalysisDataType.COLUMN_WEIGHT:
                    return m_W;
                case AnalysisDataType.COLUMN_VOLUME:
                    return m_volume;
                // Divides the weight by the plan rectangle spanned by corners 1 to 3; e.g. X of 0
                // and 2 with Y of 0 and 3 gives m_W / 6. Coincident corners make the divisor zero.
                case AnalysisDataType.COLUMN_WEIGHT_AREA:
                    double depth_x = Math.Abs(corners[2].X - corners[1].X);
                    double depth_y = Math.Abs(corners[3].Y - corners[2].Y);
                    return m_W / (depth_x * depth_y);
                case AnalysisDataType.DIP_OF_COLUMN_BASE:
                    return m_dip;
                case AnalysisDataType.DIP_DIRECTION_OF_COLUMN_BASE:
                    return m_dipdir;
                case AnalysisDataType.MATRIC_SUCTION:
                    return roundzero(m_u.unbase);
                // Face forces come straight from ColumnForces, so they are MaxValue unless
                // read_interslice ran.
                case AnalysisDataType.INTERCOL_VERTICAL_SHEAR_Z_LEFT:
                    return columnForces.Xx0;
                case AnalysisDataType.INTERCOL_VERTICAL_SHEAR_Z_RIGHT:
                    return columnForces.Xx1;
                case AnalysisDataType.INTERCOL_VERTICAL_SHEAR_Z_NEAR:
                    return columnForces.Xy0;
                case AnalysisDataType.INTERCOL_VERTICAL_SHEAR_Z_FAR:
                    return columnForces.Xy1;
                case AnalysisDataType.INTERCOL_HORIZONTAL_SHEAR_Y_LEFT:
                    return columnForces.Hy0;
                case AnalysisDataType.INTERCOL_HORIZONTAL_SHEAR_Y_RIGHT:
                    return columnForces.Hy1;
                case AnalysisDataType.INTERCOL_HORIZONTAL_SHEAR_X_NEAR:
                    return columnForces.Hx0;
                case AnalysisDataType.INTERCOL_HORIZONTAL_SHEAR_X_FAR:
                    return columnForces.Hx1;
                case AnalysisDataType.INTERCOL_NORMAL_X_LEFT:
                    return columnForces.Ex0;
                case AnalysisDataType.INTERCOL_NORMAL_X_RIGHT:
                    return columnForces.Ex1;
                case AnalysisDataType.INTERCOL_NORMAL_Y_NEAR:
                    return columnForces.Ey0;
                case AnalysisDataType.INTERCOL_NORMAL_Y_FAR:
                    return columnForces.Ey1;
                // Uses corner 0, the slot outside the four-corner ring.
                case AnalysisDataType.COLUMN_DEPTH:
                    return corners[0].Zsurf - corners[0].Zbase;
                case AnalysisDataType.COLUMN_GHB_GSI:
                    return m_ghb_gsi;
                case AnalysisDataType.COLUMN_GHB_MI:
                    return m_ghb_mi;
                case AnalysisDataType.COLUMN_GHB_D:
                    return m_ghb_d;
                case AnalysisDataType.COLUMN_GHB_UCS:
                    return m_ghb_ucs;
                // double.MinValue marks types this column cannot answer, distinct from the
                // MaxValue used for inactive columns.
                default:
                    return double.MinValue;
            }
        }

        /// <summary>
        /// A point load on the column with its location and force vector, both zero until set.
        /// </summary>
        public class ExternalForce
        {
            public devDept.Geometry.Point3D loc;
            public devDept.Geometry.Vector3D f;

            public ExternalForce()
            {
                loc = new devDept.Geometry.Point3D(0, 0, 0);
                f = new devDept.Geometry.Vector3D(0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Totals and extents of one slip surface, stored as settable properties.
    /// </summary>
    public struct SurfaceMetrics
    {
        /// <summary>
        /// Chaining to this() initialises every auto-property field first, which a struct
        /// constructor needs before it assigns through the properties.
        /// </summary>
        public SurfaceMetrics(double Volume, double Weight, double DirectionDeg, devDept.Geometry.Point3D Centroid, double Area, double MinElev, double MaxElev, double MaxDepth, int SrchRegion) : this()
        {
            total_volume = Volume;
            total_weight = Weight;
            slip_direction_deg = DirectionDeg;
            // The centroid point is split into three doubles instead of being stored as a point.
            slip_centroid_x = Centroid.X;
            slip_centroid_y = Centroid.Y;
            slip_centroid_z = Centroid.Z;
            slip_area = Area;
            surf_min_elev = MinElev;
            surf_max_elev = MaxElev;
            surf_max_depth = MaxDepth;
            srch_region = SrchRegion;
            // Only this constructor creates the list; a default-constructed struct leaves
            // vols_per_mat null.
            vols_per_mat = new List<Tuple<int,double>>();
        }

        public double total_volume { get; set; }
        public double total_weight {get;set;}
        public double slip_direction_deg {get;set;}
        public double slip_centroid_x {get;set;}
        public double slip_centroid_y {get;set;}
        public double slip_centroid_z {get;set;}
        public double slip_area {get;set;}
        public double surf_min_elev {get;set;}
        public double surf_max_elev {get;set;}
        public double surf_max_depth {get;set;}
        public int srch_region {get;set;}
        public List<Tuple<int, double>> vols_per_mat { get; set; }
    }

    /// <summary>
    /// A filter on one surface metric that accepts or rejects a value against min, max or both.
    /// </summary>
    public class SampleResultFilter : PropertyChangedRaiser
    {
        private SampleFilter.FilterType _filter_type;

        /// <summary>
        /// Defaults to MAX_LT with max = double.MaxValue, which passes every value below MaxValue;
        /// min = 1 is stored but not used by that filter type.
        /// </summary>
        public SampleResultFilter(eSurfaceMetricType metrics)
        {
            filter_type = SampleFilter.FilterType.MAX_LT;
            min = 1;
            max = double.MaxValue;
            metric = metrics;
        }

        public SampleResultFilter(SampleFilter.FilterType f, double min, double max, eSurfaceMetricType metrics)
        {
            filter_type = f;
            this.min = min;
            this.max = max;
            metric = metrics;
        }

        /// <summary>
        /// Copies the filter type, both bounds and the metric, so the copy can change without
        /// affecting other.
        /// </summary>
        public SampleResultFilter(SampleResultFilter other)
        {
            filter_type = other.filter_type;
            min = other.min;
            max = other.max;
            metric = other.metric;
        }

        /// <summary>
        /// Range form; is_valid includes both bounds.
        /// </summary>
        public SampleResultFilter(double min_range, double max_range, eSurfaceMetricType metrics)
        {
            filter_type = SampleFilter.FilterType.MIN_LT_MAX;
            min = min_range;
            max = max_range;
            metric = metrics;
        }

        /// <summary>
        /// Returns whether val passes the current filter; only the bound that matches the filter
        /// type is compared.
        /// </summary>
        public bool is_valid(double val)
        {
            switch (filter_type)
            {
                case SampleFilter.FilterType.MAX_LT:
                    return val < max;
                case SampleFilter.FilterType.MAX_LEQ:
                    return val <= max;
                case SampleFilter.FilterType.MIN_GT:
                    return val > min;
                case SampleFilter.FilterType.MIN_GEQ:
                    return val >= min;
                // Both ends are inclusive despite the name; e.g. with min 1 and max 2, the values
                // 1 and 2 pass and 2.5 fails.
                case SampleFilter.FilterType.MIN_LT_MAX:
                    return val >= min && val <= max;
                // Any other filter type accepts every value.
                default:
                    return true;
            }
        }

        public SampleFilter.FilterType filter_type { 
            get
            {
                return _filter_type;
            }
            set
            {
                // Activity flags and both bound strings are derived from the filter type, so all
                // of them are announced as changed whenever it changes.
                _filter_type = value;
                RaisePropertyChanged("filter_type");
                RaisePropertyChanged("IsMinActive");
                RaisePropertyChanged("IsMaxActive");
                RaisePropertyChanged("max_str");
                RaisePropertyChanged("min_str");
            }
        }
        /// <summary>
        /// min and max raise no notifications of their own when assigned.
        /// </summary>
        public double min {get;set;}
        public double max { get; set; }

        public string min_str {
            // Returns an empty string when the filter type ignores min, so an unused bound shows
            // as blank.
            get { return IsMinActive == false ? String.Empty : min.ToString(); }
            set
            {
                double temp = 0;
                // TryParse sets temp to 0 on failure, so unparsable or empty text sets the bound
                // to 0.
                Double.TryParse(value, out temp);
                min = temp;
            }
        }
        public string max_str
        {
            get { return IsMaxActive == false ? String.Empty : max.ToString(); }
            set
            {
                double temp = 0;
                Double.TryParse(value, out temp);
                max = temp;
            }
        }

        /// <summary>
        /// Max is used by both upper-bound types and by the range type; min is used by both
        /// lower-bound types and by the range type.
        /// </summary>
        public bool IsMaxActive { get { return filter_type  == SampleFilter.FilterType.MAX_LT ||  filter_type == SampleFilter.FilterType.MAX_LEQ || filter_type == SampleFilter.FilterType.MIN_LT_MAX; } }
        public bool IsMinActive { get { return filter_type ==  SampleFilter.FilterType.MIN_LT_MAX || filter_type == SampleFilter.FilterType.MIN_GT ||  filter_type  == SampleFilter.FilterType.MIN_GEQ; } }

        public eSurfaceMetricType metric { get; set; }
    }
}
