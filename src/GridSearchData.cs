/*
 * Holds the settings of a rectangular search grid: a point count per axis, a radius increment, two
 * opposite corner points, and a sweep plane with a stored position for each axis. Setters raise
 * change notifications only when the value actually differs. toXML and fromXML save and reload the
 * grid fields under matching keys. CheckAndFixGridSettings collapses any axis with no extent or a
 * count of 1, and InitSearchPlaneOptions seeds the sweep plane from the grid. GetIndex maps a
 * coordinate on one axis to a clamped cell index using that axis's corners and count.
 */
using System;
using System.Linq;
using System.Windows.Media;
using devDept.Geometry;
using RFC;

namespace Slide3
{
    /// <summary>
    /// FileLabel is always the fixed text returned by GetName, whichever constructor is used.
    /// </summary>
    public class GridSearchData : PropertyData
    {
        /// <summary>
        /// Number of grid points along each axis. CheckAndFixGridSettings forces a count to 1 when
        /// that axis has no extent, and GetIndex treats a count of 0 or 1 as a single cell.
        /// </summary>
        private int _grid_nx;
        private int _grid_ny;
        private int _grid_nz;
        private int _grid_radius_increment;
        /// <summary>
        /// Opposite corners of the grid box. Either corner may hold the larger coordinate on any
        /// axis, because GetIndex and InitSearchPlaneOptions take the minimum of the two.
        /// </summary>
        private Point3D _grid_p1 = new Point3D();
        private Point3D _grid_p2 = new Point3D();
        /// <summary>
        /// Selects which of the three per-axis positions AxisPos reads and writes. Only the exact
        /// unit axes X, Y or Z select one.
        /// </summary>
        private Vector3D _sweepPlaneAxis = Vector3D.AxisX;
        /// <summary>
        /// The sweep-plane position is kept separately for each axis, so switching SweepPlaneAxis
        /// back brings back the earlier position on that axis.
        /// </summary>
        private double _xAxisPos;
        private double _yAxisPos;
        private double _zAxisPos;

        /// <summary>
        /// Passes an empty name and opaque black to the base, then sets Name afterwards to the
        /// fixed grid-search text.
        /// </summary>
        public GridSearchData()
        : base("", Color.FromArgb((byte)255, (byte)0, (byte)0, (byte)0), "Grid Search", null)
        {
            FileLabel = GetName();
            Name = GetName();
            RestoreDefault();
        }

        /// <summary>
        /// Keeps the caller's name; only FileLabel is set to the fixed text.
        /// </summary>
        public GridSearchData(string name, Color color)
            : base(name, color, "Grid Search", null)
        {
            FileLabel = GetName();
            RestoreDefault();
        }

        /// <summary>
        /// Resets to defaults before copying. Fields that copyProperties does not copy, such as the
        /// sweep axis and axis positions, keep their initial values rather than the source's.
        /// </summary>
        public GridSearchData(GridSearchData w)
            : base(w.Name, w.Colour, w.PropertyType, null)
        {
            FileLabel = GetName();
            RestoreDefault();
            copyProperties(w);
        }

        /// <summary>
        /// Default grid: 10 points per axis, spanning the cube from (0,0,0) to (10,10,10).
        /// </summary>
        public void RestoreDefault()
        {
            GridNX = 10;
            GridNY = 10;
            GridNZ = 10;
            GridRadiusIncrement = 10;
            GridP1 = new Point3D(0, 0, 0);
            GridP2 = new Point3D(10, 10, 10);
        }

        /// <summary>
        /// Makes each axis self-consistent: an axis with no extent gets a count of 1, and an axis
        /// with a count of 1 gets equal corners. Example: P1=(0,0,5) and P2=(10,10,5) give
        /// GridNZ=1. If GridNY is 1 with P1.Y=0 and P2.Y=10, P1.Y moves to 10.
        /// </summary>
        public void CheckAndFixGridSettings(SlideProject proj)
        {
            // The tolerance of about 2.2e-16 means only coordinates that are equal, or differ by
            // rounding, count as coincident.
            if (Math.Abs(GridP1.X - GridP2.X) < 2.220446049250313e-16)
            {
                GridNX = 1;
            }

            if (Math.Abs(GridP1.Y - GridP2.Y) < 2.220446049250313e-16)
            {
                GridNY = 1;
            }

            if (Math.Abs(GridP1.Z - GridP2.Z) < 2.220446049250313e-16)
            {
                GridNZ = 1;
            }

            if (GridNX == 1)
            {
                // Edits the existing GridP1 point in place, so the GridP1 setter and its change
                // notification are not involved.
                GridP1.X = GridP2.X;
            }

            if (GridNY == 1)
            {
                GridP1.Y = GridP2.Y;
            }

            if (GridNZ == 1)
            {
                GridP1.Z = GridP2.Z;
            }

            // Runs last, so the wedge rule overrides the checks above: Z is always reduced to one
            // level at GridP2's Z.
            if (proj.SurfOptions.surfaceType == SurfaceOptions.SurfaceType.WEDGE)
            {
                GridNZ = 1;
                GridP1.Z = GridP2.Z;
            }
        }

        /// <summary>
        /// Copies only the grid counts, radius increment and corners; anything that is not a
        /// GridSearchData is ignored.
        /// </summary>
        public override void copyProperties(PropertyData other)
        {
            if (!(other is GridSearchData))
                return;
            GridSearchData w = other as GridSearchData;
            GridNX = w.GridNX;
            GridNY = w.GridNY;
            GridNZ = w.GridNZ;
            GridRadiusIncrement = w.GridRadiusIncrement;
            // Clones the corners so this object and the source do not share Point3D instances,
            // which CheckAndFixGridSettings edits in place.
            GridP1 = w.GridP1.Clone() as Point3D;
            GridP2 = w.GridP2.Clone() as Point3D;
        }

        public override object Clone() { return new GridSearchData(this); }

        /// <summary>
        /// Reads the base data first, then the grid fields under the same keys that toXML writes.
        /// Renaming a key in one method needs the same change in the other.
        /// </summary>
        public override void fromXML(XObjectElement xUDSData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xUDSData, xDoc);

            GridNX = xUDSData.Item("grid_nx", GridNX);
            GridNY = xUDSData.Item("grid_ny", GridNY);
            GridNZ = xUDSData.Item("grid_nz", GridNZ);
            GridRadiusIncrement = xUDSData.Item("grid_radius_increment", GridRadiusIncrement);
            GridP1 = xUDSData.Item("grid_p1", GridP1);
            GridP2 = xUDSData.Item("grid_p2", GridP2);
        }

        /// <summary>
        /// Only the counts, radius increment and corners are written; the sweep axis and the axis
        /// positions are not stored.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xUDSData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xUDSData, xDoc);

            xUDSData.Item("grid_nx", GridNX);
            xUDSData.Item("grid_ny", GridNY);
            xUDSData.Item("grid_nz", GridNZ);
            xUDSData.Item("grid_radius_increment", GridRadiusIncrement);
            xUDSData.Item("grid_p1", GridP1);
            xUDSData.Item("grid_p2", GridP2);

            return xUDSData;
        }

        /// <summary>
        /// The integer and corner setters compare against the stored value and raise a change
        /// carrying new and old values only when they differ.
        /// </summary>
        public int GridNX
        {
            get { return _grid_nx; }
            set
            {
                int old = _grid_nx;
                if (old != value)
                {
                    _grid_nx = value;
                    RaisePropertyChanged("grid_nx", value, old);
                }
            }
        }

        public int GridNY
        {
            get { return _grid_ny; }
            set
            {
                int old = _grid_ny;
                if (old != value)
                {
                    _grid_ny = value;
                    RaisePropertyChanged("grid_ny", value, old);
                }
            }
        }

        public int GridNZ
        {
            get { return _grid_nz; }
            set
            {
                int old = _grid_nz;
                if (old != value)
                {
                    _grid_nz = value;
                    RaisePropertyChanged("grid_nz", value, old);
                }
            }
        }

        public int GridRadiusIncrement
        {
            get { return _grid_radius_increment; }
            set
            {
                int old = _grid_radius_increment;
                if (old != value)
                {
                    _grid_radius_increment = value;
                    RaisePropertyChanged("grid_radius_increment", value, old);
                }
            }
        }

        public Point3D GridP1
        {
            get { return _grid_p1; }
            set
            {
                Point3D old = _grid_p1;
                if (old != value)
                {
                    _grid_p1 = value;
                    RaisePropertyChanged("grid_p1", value, old);
                }
            }
        }

        public Point3D GridP2
        {
            get { return _grid_p2; }
            set
            {
                Point3D old = _grid_p2;
                if (old != value)
                {
                    _grid_p2 = value;
                    RaisePropertyChanged("grid_p2", value, old);
                }
            }
        }

        public string GetName()
        {
            return "Grid Search";
        }

        /// <summary>
        /// Raises a change on every assignment, even when the axis is unchanged, and passes no old
        /// or new value.
        /// </summary>
        public Vector3D SweepPlaneAxis
        {
            get
            {
                return _sweepPlaneAxis;
            }
            set
            {
               _sweepPlaneAxis = value;
               RaisePropertyChanged(nameof(SweepPlaneAxis));
            }
        }

        public double XAxisPos
        {
            get { return _xAxisPos; }
            set
            {
                var old = _xAxisPos;
                if (old == value) return;
                _xAxisPos = value;
                RaisePropertyChanged(nameof(XAxisPos), value, old);
            }
        }

        public double YAxisPos
        {
            get { return _yAxisPos; }
            set
            {
                var old = _yAxisPos;
                if (old == value) return;
                _yAxisPos = value;
                RaisePropertyChanged(nameof(YAxisPos), value, old);
            }
        }

        public double ZAxisPos
        {
            get { return _zAxisPos; }
            set
            {
                var old = _zAxisPos;
                if (old == value) return;
                _zAxisPos = value;
                RaisePropertyChanged(nameof(ZAxisPos), value, old);
            }
        }

        /// <summary>
        /// Routes to the per-axis position chosen by SweepPlaneAxis. For any other axis vector, the
        /// getter returns 0 and the setter stores nothing but still raises AxisPos.
        /// </summary>
        public double AxisPos
        {
            get
            {
                if (_sweepPlaneAxis == Vector3D.AxisX) return _xAxisPos;
                if (_sweepPlaneAxis == Vector3D.AxisY) return _yAxisPos;
                if (_sweepPlaneAxis == Vector3D.AxisZ) return _zAxisPos;
                return 0;
            }
            set
            {
                // Writes the backing field directly, so only AxisPos is announced, not XAxisPos,
                // YAxisPos or ZAxisPos.
                if (_sweepPlaneAxis == Vector3D.AxisX) _xAxisPos = value;
                else if (_sweepPlaneAxis == Vector3D.AxisY) _yAxisPos = value;
                else if (_sweepPlaneAxis == Vector3D.AxisZ) _zAxisPos = value;
                RaisePropertyChanged(nameof(AxisPos));
            }
        }

        /// <summary>
        /// Places every axis position at the lower grid corner, then picks the sweep axis from the
        /// counts. NX=20 and NY=10 give AxisY; NX=10 and NY=10, or NX=5 and NY=10, give AxisX.
        /// GridNZ is not consulted.
        /// </summary>
        public void InitSearchPlaneOptions()
        {
            XAxisPos = Math.Min(GridP1.X, this.GridP2.X);
            YAxisPos = Math.Min(GridP1.Y, this.GridP2.Y);
            ZAxisPos = Math.Min(GridP1.Z, this.GridP2.Z);

            int x_size = this.GridNX;
            int y_size = this.GridNY;
            SweepPlaneAxis = (x_size > y_size ? Vector3D.AxisY : Vector3D.AxisX);
        }


        /// <summary>
        /// Each get*BoxIndex maps a coordinate to a cell index using that axis's corners and count.
        /// The public Get*BoxIndex versions pass in AxisPos, whichever axis SweepPlaneAxis selects.
        /// </summary>
        internal int getXBoxIndex(double x)
        {
            int index = GetIndex(x, GridP1.X, GridP2.X, GridNX);
            return index;
        }

        public int GetXBoxIndex()
        {
            int index = getXBoxIndex(AxisPos);
            return index;
        }

        internal int getYBoxIndex(double y)
        {
            int index = GetIndex(y, GridP1.Y, GridP2.Y, GridNY);
            return index;
        }

        public int GetYBoxIndex()
        {
            int index = getYBoxIndex(AxisPos);
            return index;
        }

        internal int getZBoxIndex(double z)
        {
            int index = GetIndex(z, GridP1.Z, GridP2.Z, GridNZ);
            return index;
        }

        public int GetZBoxIndex()
        {
            int index = getZBoxIndex(AxisPos);
            return index;
        }


        /// <summary>
        /// Splits [min,max] into |size|-1 equal spans and returns the span containing input,
        /// clamped to 0..|size|-1. Example: v0=0, v1=10, size=10 gives a span of 10/9≈1.11. Input 5
        /// gives floor(4.5)=4, input 10 gives 9, input -3 gives 0 and input 20 gives 9.
        /// </summary>
        public static int GetIndex(double input, double v0, double v1, int size)
        {
            double min_val = v0 < v1 ? v0 : v1;
            double max_val = v0 > v1 ? v0 : v1;

            int boxes_num = Math.Abs(size);
            // A count of 0 or 1, after taking the absolute value, means one cell, so 0 is returned
            // before any division.
            if (boxes_num <= 1) return 0;// no boxes or only one box (slope)
            double box_length = (max_val - min_val) / (boxes_num - 1);
            int index = (int)Math.Floor((input - min_val) / box_length);

            if (index < 0) return 0;
            // An input at or beyond the far end is clamped to the last index.
            if (index >= boxes_num) return (boxes_num-1);

            return index;
        }


    }
}
