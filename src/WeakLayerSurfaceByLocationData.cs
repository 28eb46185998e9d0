/*
 * Defines a weak layer surface given by a list of 3D points plus interpolation, resolution and
 * extrapolation settings. It adds these to the material and flag data of WeakLayerSurfaceData.
 * Every constructor applies common defaults and seeds three starting points, then the copy
 * constructor overwrites them from the source. Points can be removed, inserted, replaced or
 * cleared and refilled. Changes are announced through RaisePropertyChanged. The settings and
 * points round-trip through XML, with enums stored as file labels.
 */
using System;
using System.Windows.Media;
using devDept.Geometry;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using RFC;

namespace Slide3 {
    public class WeakLayerSurfaceByLocationData : WeakLayerSurfaceData
    {
        #region Variables
        /// <summary>
        /// Backing list for the points property. It is public, so callers can edit it directly and
        /// then call Updated to raise a change notification.
        /// </summary>
        public ObservableCollection<Point3D> points_;
        public bool is_extrapolate_on { get; set; }

        public SurfaceInterpolationMethod interpolation_method { get; set; }

        public SurfaceResolutionType resolution_method { get; set; }

        /// <summary>
        /// Resets the three settings and sets the file label to the by-location label, replacing
        /// the label the base constructor set.
        /// </summary>
        private void setCommonDefs()
        {
            is_extrapolate_on = false;
            interpolation_method = SurfaceInterpolationMethod.I_LINEAR_LSQ_STAT;
            resolution_method = SurfaceResolutionType.CELL_SIZE;
            FileLabel = WEAKLAYER_SURFACE_BY_LOCATION_STRING;
        }
        #endregion

        #region Constructors

        public WeakLayerSurfaceByLocationData() : base()
        {
            setCommonDefs();
            initializeLists();
        }

        public WeakLayerSurfaceByLocationData(Color color, string name, string mat_id, bool is_active, 
            bool suppress) : 
            base(name, color, mat_id, is_active, suppress)
        {
            setCommonDefs();
            initializeLists();
        }

        /// <summary>
        /// The base copies the shared data first. Defaults and seed points are then laid down, and
        /// copyProperties replaces them with the source's points and settings.
        /// </summary>
        public WeakLayerSurfaceByLocationData(WeakLayerSurfaceByLocationData other) : base(other)
        {
            setCommonDefs();
            initializeLists();
            this.copyProperties(other);
        }

        /// <summary>
        /// Indexes outside the list, or a null list, are ignored silently; for example, with 3
        /// points indx 3 does nothing.
        /// </summary>
        public void DeleteAtIndex(int indx)
        {
            if (indx < 0) return;
            if (points == null) return;
            if (indx >= points.Count) return;
            points_.RemoveAt(indx);
            RaisePropertyChanged("points_");
        }

        /// <summary>
        /// Inserts at position indx, so the new point takes that index and the point that was there
        /// moves up one. indx equal to Count appends, and anything outside 0..Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void AddAfterIndex(int indx, Point3D point)
        {
            points_.Insert(indx, point);
            RaisePropertyChanged("points_");
        }

        /// <summary>
        /// Lets callers signal edits the collection itself does not report, such as changes made
        /// through points_ directly.
        /// </summary>
        public void Updated()
        {
            RaisePropertyChanged("points_");
        }


        #endregion

        #region Public Variables

        public ObservableCollection<Point3D> points
        {
            get => points_;
            set
            {
                // Replacing the list with the same instance raises no notification.
                if (value != points_)
                {
                    points_ = value;
                    RaisePropertyChanged("points");
                }
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Seeds three points at z = 20: (0,0), (10,0) and (10,10).
        /// </summary>
        private void initializeLists()
        {
            points = new ObservableCollection<Point3D>();
            points.Add(new Point3D(0, 0, 20));
            points.Add(new Point3D(10, 0, 20));
            points.Add(new Point3D(10, 10, 20));
        }

        public override void copyProperties(PropertyData other)
        {
            // The base copy runs for any WeakLayerSurfaceData, so a plain weak layer source
            // updates material and flags but leaves points and settings unchanged.
            base.copyProperties(other);

            if (!(other is WeakLayerSurfaceByLocationData)) return;

            WeakLayerSurfaceByLocationData other2 = other as WeakLayerSurfaceByLocationData;

            // The existing collection is cleared and refilled rather than replaced, so anything
            // bound to this instance sees the new points.
            points.Clear();
            foreach (Point3D point in other2.points)
            {
                points.Add(point);
            }
   
            is_extrapolate_on = other2.is_extrapolate_on;
         
            interpolation_method = other2.interpolation_method;
  
            resolution_method = other2.resolution_method;
        }

        public void restoreDefaults(RFC.Units units)
        { }

        public override void fromXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xData, xDoc);

            is_extrapolate_on = xData.Item("is_extrapolate_on", is_extrapolate_on);
      
            // Enums are read as file labels and converted back; the current value's label is
            // passed along with each key.
            string ss = xData.Item("interpolation_method",
                EnumViewConverter.GetEnumFileLabel(interpolation_method));
            interpolation_method = (SurfaceInterpolationMethod)EnumViewConverter.GetEnumValueFromFileLabel(
                typeof(SurfaceInterpolationMethod), ss);

            ss = xData.Item("resolution_method",
               EnumViewConverter.GetEnumFileLabel(resolution_method));
            resolution_method = (SurfaceResolutionType)EnumViewConverter.GetEnumValueFromFileLabel(
                typeof(SurfaceResolutionType), ss);

            XObjectElement pointsNode = xData.ObjectElement("points");
            // Points already in the list, including the seeded ones, are dropped before the stored
            // points are added in file order.
            points.Clear();
            foreach (XObjectElement pointNode in pointsNode.ObjectElements())
            {
                // A missing coordinate is read with 0.0 passed as its fallback.
                double X = pointNode.Item("X", 0.0);
                double Y = pointNode.Item("Y", 0.0);
                double Z = pointNode.Item("Z", 0.0);
                points.Add(new Point3D(X, Y, Z));
            }
        }

        public override XObjectElement toXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xData, xDoc);

            xData.Item("is_extrapolate_on", is_extrapolate_on);
           
            xData.Item("interpolation_method", EnumViewConverter.GetEnumFileLabel(interpolation_method));
            xData.Item("resolution_method", EnumViewConverter.GetEnumFileLabel(resolution_method));
  
            // Each point is written as a child "Point" element under "points", in list order,
            // which is the order fromXML reads them back.
            XObjectElement pointsNode = new XObjectElement("points", points.GetType());
            foreach (Point3D point in points)
            {
                XObjectElement node = new XObjectElement("Point", point.GetType());
                node.Item("X", point.X);
                node.Item("Y", point.Y);
                node.Item("Z", point.Z);
                pointsNode.Add(node);
            }
            xData.Add(pointsNode);

            return xData;
        }
        
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
         

        }
        #endregion
    }
}
