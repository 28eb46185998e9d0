/*
 * Describes a user-defined spherical surface either by a center and radius or by four points, and
 * sphereType chooses between the two. The two boolean properties behave as a pair of radio-style
 * options: setting one to true switches sphereType, and every change of sphereType raises
 * notifications for both so a view re-reads them. When the global graph offset moves, the center
 * and all four points shift by the difference, while the radius is left as it is.
 */
using System;

using devDept.Geometry;

using RFC;

namespace Slide3
{
  public class UserDefinedSphereData : UserDefinedSurfaceData
  {
    public UserDefinedSphereData()
    {
      FileLabel = "User Defined Sphere Surface";
      Center = new Point3D();
      p1 = new Point3D();
      p2 = new Point3D();
      p3 = new Point3D();
      p4 = new Point3D();
      Center.X = Center.Y = Center.Z = 0;
      radius = 5.0;
      sphereType = eUserDefinedSphereType.CENTER_RADIUS;
      UDsurfType = SurfaceOptions.SurfaceType.SPHERE;
      Name = GetSurfaceName();
    }

    /// <summary>
    /// The base's parameterless constructor sets only a file label. copyProperties then brings over
    /// the file label, name, colour and surface type through the base, plus the sphere values.
    /// </summary>
    public UserDefinedSphereData(UserDefinedSphereData other)
    {
      copyProperties(other);
    }

    public override String GetSurfaceName()
    {
      return "Spherical Surface";
    }

    public override String GetContextIndependentIconPath()
    {
      return "/CADApplication;component/Icons/geometry/primitive3D_ball.ico";
    }

    public override void copyProperties(PropertyData other)
    {
      base.copyProperties(other);
      // For a source of another surface type, the base values copied above still apply, and only
      // the sphere values are skipped.
      if (!(other as UserDefinedSphereData == null))
      {
        UserDefinedSphereData o = other as UserDefinedSphereData;
        // The points are copied, so the source and the copy hold separate Point3D objects.
        p1 = o.p1?.Clone() as Point3D;
        p2 = o.p2?.Clone() as Point3D;
        p3 = o.p3?.Clone() as Point3D;
        p4 = o.p4?.Clone() as Point3D;
        Center = o.Center?.Clone() as Point3D;
        radius = o.radius;
        sphereType = o.sphereType;
        UDsurfType = o.UDsurfType;
      }
    }

    public override void fromXML(XObjectElement xUDSData, XDocumentWithMetadata xDoc)
    {
      base.fromXML(xUDSData, xDoc);
      // Each read passes the current value as its default, so freshly constructed objects fall
      // back to the zero points and radius 5.0 set in the constructor.
      Center = xUDSData.Item("Center", Center);
      radius = xUDSData.Item("radius", radius);
      p1 = xUDSData.Item("p1", p1);
      p2 = xUDSData.Item("p2", p2);
      p3 = xUDSData.Item("p3", p3);
      p4 = xUDSData.Item("p4", p4);

      string sphereTypeFile = xUDSData.Item(
        "sphereType", EnumViewConverter.GetEnumFileLabel(sphereType));

      sphereType = (eUserDefinedSphereType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(eUserDefinedSphereType), sphereTypeFile);
    }

    public override XObjectElement toXML(XObjectElement xUDSData, XDocumentWithMetadata xDoc)
    {
      base.toXML(xUDSData, xDoc);

      xUDSData.Item("Center", Center);
      xUDSData.Item("radius", radius);
      xUDSData.Item("p1", p1);
      xUDSData.Item("p2", p2);
      xUDSData.Item("p3", p3);
      xUDSData.Item("p4", p4);
      xUDSData.Item("sphereType", EnumViewConverter.GetEnumFileLabel(sphereType));
      return xUDSData;
    }
    private Point3D _Center;
    public Point3D Center
    {
      get { return _Center; }
      set { _Center = value; this.RaisePropertyChanged("Center"); }
    }

    private double _radius;
    public double radius
    {
      get { return _radius; }
      set { _radius = value; this.RaisePropertyChanged("radius"); }
    }

    private Point3D _p1;
    public Point3D p1
    {
      get { return _p1; }
      set { _p1 = value; this.RaisePropertyChanged("p1"); }
    }

    private Point3D _p2;
    public Point3D p2
    {
      get { return _p2; }
      set { _p2 = value; this.RaisePropertyChanged("p2"); }
    }

    private Point3D _p3;
    public Point3D p3
    {
      get { return _p3; }
      set { _p3 = value; this.RaisePropertyChanged("p3"); }
    }

    private Point3D _p4;
    public Point3D p4
    {
      get { return _p4; }
      set { _p4 = value; this.RaisePropertyChanged("p4"); }
    }

    private eUserDefinedSphereType _sphereType;
    public eUserDefinedSphereType sphereType
    {
      get { return _sphereType; }
      set
      {
        _sphereType = value;
        this.RaisePropertyChanged("sphereType");
        this.RaisePropertyChanged("IsCenterRadiusType");
        this.RaisePropertyChanged("Is4PointsType");
      }
    }

    public bool IsCenterRadiusType
    {
      get { return _sphereType == eUserDefinedSphereType.CENTER_RADIUS; }
      set
      {
        // A false assignment is ignored. The type changes only when the other option is set to
        // true, so unchecking one option never leaves neither chosen.
        if (value)
        {
          sphereType = eUserDefinedSphereType.CENTER_RADIUS;
        }
      }
    }

    public bool Is4PointsType
    {
      get
      {
        return _sphereType == eUserDefinedSphereType.FOUR_POINTS;
      }
      set
      {
        if (value)
        {
          sphereType = eUserDefinedSphereType.FOUR_POINTS;
        }
      }
    }

    public override void OnGraphGlobalOffsetChanged(Vector3D oldVal, Vector3D newVal)
    {
      if (oldVal != null && newVal != null)
      {
        // vec is old minus new, so the points move against the offset change. Going from offset
        // (0,0,0) to (5,0,0) moves a center at (10,0,0) to (5,0,0).
        Vector3D vec = oldVal - newVal;
        //Need to move the properties or it'll fall apart such that Center has (0,0,0) and radius wonky, but Point3D's p1-4 set properly.
        if (Center != null)
          Center += vec;
        // Each += goes through the property setter, so every moved point raises its change
        // notification, and null points are left null.
        if (p1 != null)
          p1 += vec;
        if (p2 != null)
          p2 += vec;
        if (p3 != null)
          p3 += vec;
        if (p4 != null)
          p4 += vec;
      }
    }
  }
}
