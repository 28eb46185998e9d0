/*
 * Holds the editable settings of an ellipsoid-type user-defined surface. These are a center, four
 * points p1 to p4, three axis lengths, three angles, symangle, rotaxis and an ellipsoidType that
 * chooses between a center-and-axis-lengths form and a four-point form. Every property setter
 * stores its value and raises a change notification with the property's name, so bound views
 * refresh on each assignment. copyProperties, fromXML and toXML each run the base version first
 * and then handle these values, and the read and write sides use the same element names, so a
 * saved surface reads back into the same fields. When the graph's global offset changes, the
 * center and the four points are shifted together.
 */
using devDept.Geometry;
using RFC;
using RFCCore;
using System.Xml.Serialization;

namespace Slide3
{
    public class UserDefinedEllipsoidData : UserDefinedSurfaceData
    {
        private Point3D _Center = null;

        private Point3D _p1 = null;
        private Point3D _p2 = null;
        private Point3D _p3 = null;
        private Point3D _p4 = null;
        private double _axis1 = 0;
        private double _axis2 = 0;
        private double _axis3 = 0;
        private double _angle1 = 0;
        private double _angle2 = 0;
        private double _angle3 = 0;
        private double _symangle;
        private Vector3D _rotaxis = null;
        private eUserDefinedEllipsoidType _ellipsoidType = eUserDefinedEllipsoidType.CENTER_AXIS_LENGTHS;

        /// <summary>
        /// Starts with axis lengths of 5, 5 and 10, zero angles, the center and all points at the
        /// origin, a zero rotaxis and the center-axis-lengths type, so a new surface has usable
        /// values before any editing.
        /// </summary>
        public UserDefinedEllipsoidData()
        {
            FileLabel = "User Defined Ellipse Surface"; //this prevents the usage of default
            axis1 = axis2 = 5; axis3 = 10;
            angle1 = angle2 = angle3 = 0;
            this.Center = new Point3D(0, 0, 0);
            this.p1 = new Point3D(0, 0, 0);
            this.p2 = new Point3D(0, 0, 0);
            this.p3 = new Point3D(0, 0, 0);
            this.p4 = new Point3D(0, 0, 0);
            this.ellipsoidType = eUserDefinedEllipsoidType.CENTER_AXIS_LENGTHS;
            this.UDsurfType = SurfaceOptions.SurfaceType.ELLIPSOID;
            // Name comes from GetSurfaceName, so a new ellipsoid is labeled "Elliptical Surface".
            this.Name = GetSurfaceName();
            this.symangle = 0.0;
            this.rotaxis = new Vector3D(0, 0, 0);
        }

        /// <summary>
        /// Does not run the parameterless constructor, so every value comes from copyProperties;
        /// anything it leaves unset keeps its declared field initializer, such as the
        /// center-axis-lengths type.
        /// </summary>
        public UserDefinedEllipsoidData(UserDefinedEllipsoidData other)
        {
            this.copyProperties((RFC.PropertyData)other);
        }
        public override string GetSurfaceName()
        {
            return "Elliptical Surface";
        }
        public override void copyProperties(RFC.PropertyData other)
        {
            // The base part is copied first. When other is a different subclass, only that base
            // part is taken and the ellipsoid values stay as they were.
            base.copyProperties(other);
            if (!(other is UserDefinedEllipsoidData)) { return; }
            UserDefinedEllipsoidData o = other as UserDefinedEllipsoidData;
            // The points are copied, so the source and the copy hold separate Point3D objects.
            p1 = o.p1?.Clone() as Point3D;
            p2 = o.p2?.Clone() as Point3D;
            p3 = o.p3?.Clone() as Point3D;
            p4 = o.p4?.Clone() as Point3D;
            Center = o.Center?.Clone() as Point3D;
            axis1 = o.axis1;
            axis2 = o.axis2;
            axis3 = o.axis3;
            ellipsoidType = o.ellipsoidType;
            UDsurfType = o.UDsurfType;
            angle1 = o.angle1;
            angle2 = o.angle2;
            angle3 = o.angle3;
            symangle = o.symangle;
            // rotaxis is assigned rather than cloned, so unlike the points, the source and the
            // copy refer to the same Vector3D object.
            rotaxis = o.rotaxis;
        }
        public override void fromXML(RFC.XObjectElement xUDSData, RFC.XDocumentWithMetadata xDoc)
        {
            base.fromXML(xUDSData, xDoc);
            // Each Item call passes the current value as the fallback, so a key missing from the
            // file leaves that value unchanged; for example, a file without a symangle entry keeps
            // the 0 set by the constructor.
            this.Center = xUDSData.Item("Center",this.Center);
            this.axis1 = xUDSData.Item("axis1", this.axis1);
            this.axis2 = xUDSData.Item("axis2", this.axis2);
            this.axis3 = xUDSData.Item("axis3", this.axis3);
            this.angle1 = xUDSData.Item("angle1", this.angle1);
            this.angle2 = xUDSData.Item("angle2", this.angle2);
            this.angle3 = xUDSData.Item("angle3", this.angle3);
            this.symangle = xUDSData.Item("symangle", this.symangle);
            this.rotaxis = xUDSData.Item("rotaxis", this.rotaxis);
            this.p1 = xUDSData.Item("p1", this.p1);
            this.p2 = xUDSData.Item("p2", this.p2);
            this.p3 = xUDSData.Item("p3", this.p3);
            this.p4 = xUDSData.Item("p4", this.p4);
            // The type is stored as its file label text, not as a number. The current type's label
            // is the fallback, so a missing entry converts back to the type already set.
            string value= xUDSData.Item("ellipsoidType", RFC.EnumViewConverter.GetEnumFileLabel(this.ellipsoidType));
            this.ellipsoidType = (eUserDefinedEllipsoidType)RFC.EnumViewConverter.GetEnumValueFromFileLabel(typeof(eUserDefinedEllipsoidType), value);
        }
        public override RFC.XObjectElement toXML(RFC.XObjectElement xUDSData, RFC.XDocumentWithMetadata xDoc)
        {
            base.toXML(xUDSData, xDoc);
            xUDSData.Item("Center", this.Center);
            xUDSData.Item("axis1", this.axis1);
            xUDSData.Item("axis2", this.axis2);
            xUDSData.Item("axis3", this.axis3);
            xUDSData.Item("angle1", this.angle1);
            xUDSData.Item("angle2", this.angle2);
            xUDSData.Item("angle3", this.angle3);
            xUDSData.Item("symangle", this.symangle);
            xUDSData.Item("rotaxis", this.rotaxis);
            xUDSData.Item("p1", this.p1);
            xUDSData.Item("p2", this.p2);
            xUDSData.Item("p3", this.p3);
            xUDSData.Item("p4", this.p4);
            // Written as the same file label text that fromXML converts back to the enum.
            xUDSData.Item("ellipsoidType", RFC.EnumViewConverter.GetEnumFileLabel(this.ellipsoidType));
            return xUDSData;
        }

        public Point3D Center
        {
            get { return this._Center; }
            set { this._Center = value; RaisePropertyChanged("Center"); }
        }
        public Point3D p1
        {
            get { return this._p1; }
            set { this._p1 = value; RaisePropertyChanged("p1"); }
        }
        public Point3D p2
        {
            get { return this._p2; }
            set { this._p2 = value; RaisePropertyChanged("p2"); }
        }
        public Point3D p3
        {
            get { return this._p3; }
            set { this._p3 = value; RaisePropertyChanged("p3"); }
        }
        public Point3D p4
        {
            get { return this._p4; }
            set { this._p4 = value; RaisePropertyChanged("p4"); }
        }

        public double axis1
        {
            get { return this._axis1; }
            set { this._axis1 = value; RaisePropertyChanged("axis1"); }
        }
        public double axis2
        {
            get { return this._axis2; }
            set { this._axis2 = value; RaisePropertyChanged("axis2"); }
        }
        public double axis3
        {
            get { return this._axis3; }
            set { this._axis3 = value; RaisePropertyChanged("axis3"); }
        }

        public double angle1
        {
            get { return this._angle1; }
            set { this._angle1 = value; RaisePropertyChanged("angle1"); }
        }
        public double angle2
        {
            get { return this._angle2; }
            set { this._angle2 = value; RaisePropertyChanged("angle2"); }
        }
        public double angle3
        {
            get { return this._angle3; }
            set { this._angle3 = value; RaisePropertyChanged("angle3"); }
        }

        public double symangle
        {
            get { return this._symangle; }
            set { this._symangle = value; RaisePropertyChanged("symangle"); }
        }
        public Vector3D rotaxis
        {
            get { return this._rotaxis; }
            set { this._rotaxis = value; RaisePropertyChanged("rotaxis"); }
        }
        public eUserDefinedEllipsoidType ellipsoidType
        {
            get { return this._ellipsoidType; }
            // The two bool properties are derived from this one, so their notifications are raised
            // here too; without them, views bound to IsCenterAxisLengthsType or Is4PointsType
            // would keep showing the old choice.
            set { this._ellipsoidType = value; RaisePropertyChanged("ellipsoidType"); RaisePropertyChanged("IsCenterAxisLengthsType"); RaisePropertyChanged("Is4PointsType"); }
        }
        public bool IsCenterAxisLengthsType
        {
            get { return this._ellipsoidType == eUserDefinedEllipsoidType.CENTER_AXIS_LENGTHS; }
            // Setting false does nothing; the type changes only when a true value selects it, so a
            // false coming from one binding cannot undo a choice made through the other.
            set { if (value) { this.ellipsoidType = eUserDefinedEllipsoidType.CENTER_AXIS_LENGTHS; } }
        }
        public bool Is4PointsType
        {
            get { return this._ellipsoidType == eUserDefinedEllipsoidType.FOUR_POINTS; }
            set { if (value) { this.ellipsoidType = eUserDefinedEllipsoidType.FOUR_POINTS; } }
        }
        public override void OnGraphGlobalOffsetChanged(Vector3D oldVal, Vector3D newVal)
        {
            // Nothing moves unless both offsets are given.
            if (oldVal != null && newVal != null)
            {
                // The shift is old minus new: going from an offset of (10, 0, 0) to (4, 0, 0)
                // gives (6, 0, 0), and a center at (1, 2, 3) becomes (7, 2, 3).
                Vector3D change = oldVal - newVal;
                if (Center != null)
                {
                    // Each point is replaced through its setter, so every moved point raises its
                    // own change notification; null points are skipped, and rotaxis, the lengths
                    // and the angles are left alone.
                    Center = Center + change;
                }
                if (p1 != null)
                {
                    p1 = p1 + change;
                }
                if (p2 != null)
                {
                    p2 = p2 + change;
                }
                if (p3 != null)
                {
                    p3 = p3 + change;
                }
                if (p4 != null)
                {
                    p4 = p4 + change;
                }
            }
        }
    }
}
