/*
 * Base data for user-defined surfaces. It adds a surface type to the name and colour held by the
 * base class, and saves that type as an enum file label under "UDsurfType". Subclasses override
 * GetSurfaceName and OnGraphGlobalOffsetChanged; the base versions return "Surface" and do
 * nothing. Clone goes through the copy constructor, which copies the file label, name, colour and
 * type via copyProperties.
 */
using System;
using System.Windows.Media;
using devDept.Geometry;

using RFC;

namespace Slide3
{
  public class UserDefinedSurfaceData : PropertyData
  {
    /// <summary>
    /// This constructor does not set UDsurfType, so the type keeps the enum's default value unless
    /// a subclass sets it, as the sphere constructor does.
    /// </summary>
    public UserDefinedSurfaceData() : base("", Color.FromArgb(255, 0, 0, 0), "User Defined Surface")
    {
      FileLabel = "User Defined Surface";
    }

    public UserDefinedSurfaceData(string name, Color color) : base(name, color, "User Defined Surface")
    {
      FileLabel = "User Defined Surface";
      UDsurfType = SurfaceOptions.SurfaceType.GENERAL;
    }
    /// <summary>
    /// Copy constructor, used by the Clone() method.
    /// </summary>
    public UserDefinedSurfaceData(UserDefinedSurfaceData other) : base(other.Name, other.Colour, other.PropertyType)
    {
      copyProperties(other);
    }

    public override void copyProperties(PropertyData other)
    {
      if (other as UserDefinedSurfaceData == null) { return; }

      UserDefinedSurfaceData o = other as UserDefinedSurfaceData;

      // The file label is taken from the source, so a copy of a sphere keeps the sphere's label
      // rather than "User Defined Surface".
      FileLabel = other.FileLabel;
      Name = o.Name;
      Colour = o.Colour;
      UDsurfType = o.UDsurfType;

    }

    public override Object Clone()
    {
      return new UserDefinedSurfaceData(this);
    }

    public override void fromXML(XObjectElement xUDSData, XDocumentWithMetadata xDoc)
    {
      base.fromXML(xUDSData, xDoc);

      string surfType = xUDSData.Item("UDsurfType", EnumViewConverter.GetEnumFileLabel(UDsurfType));
      UDsurfType = (SurfaceOptions.SurfaceType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(SurfaceOptions.SurfaceType), surfType);
    }

    public override XObjectElement toXML(XObjectElement xUDSData, XDocumentWithMetadata xDoc)
    {
      base.toXML(xUDSData, xDoc);

      xUDSData.Item("UDsurfType", EnumViewConverter.GetEnumFileLabel(UDsurfType));

      return xUDSData;
    }

    private SurfaceOptions.SurfaceType _UDsurfType;
    public SurfaceOptions.SurfaceType UDsurfType
    {
      get { return _UDsurfType; }
      set
      {
        _UDsurfType = value;
        this.RaisePropertyChanged("UDsurfType");
      }
    }

    public virtual String GetSurfaceName() { return "Surface"; }

    static Color[] _DEFAULT_COLOURS = new Color[]
    {
      Color.FromArgb(255, 125, 125, 125),
      Color.FromArgb(255, 135, 135, 135),
      Color.FromArgb(255, 145, 145, 145)
    };

    public static Color getDefaultColor()
    {
      return _DEFAULT_COLOURS[0];
    }

    public static Color getDefaultColor(int indx)
    {
      // The index wraps modulo the three greys, so indx 5 gives the third colour (5 % 3 = 2).
      return _DEFAULT_COLOURS[indx % _DEFAULT_COLOURS.Length];
    }

    public virtual void OnGraphGlobalOffsetChanged(Vector3D oldVal, Vector3D newVal) { }
  }
}
