/*
 * Stores the settings of a tension crack: how water fills it (one of six modes, plus percent,
 * elevation and depth values), whether it is created automatically, and two angles. Every
 * constructor sets the file label and restores the defaults, and the copy constructor used by
 * Clone then copies the source's values. The property setters always raise a change notification,
 * even for an unchanged value, while restoreDefaults and copyProperties write the fields directly
 * and raise none. Values are saved as XML items, with the water level stored by its file label.
 */
using System;
using System.Windows.Media;

using devDept.Geometry;

using RFC;

namespace Slide3
{
  public class TensionCrackData : PropertyData
  {
    /// <summary>
    /// Each member carries a display text and a file label. The file label is the string stored in
    /// XML for WaterLevelType, so changing one changes which saved data it matches.
    /// </summary>
    public enum TensionCrackWaterLevel
    {
      [DescriptionWithFileLabel("Dry", "Dry")]
      DRY,
      [DescriptionWithFileLabel("Filled", "Filled")]
      FILLED,
      [DescriptionWithFileLabel("Percent Filled", "PercentFilled")]
      PERCENT_FILLED,
      [DescriptionWithFileLabel("Filled Below Elevation", "FilledBelowElevation")]
      FILLED_BELOW_ELEVATION,
      [DescriptionWithFileLabel("Filled To Depth", "FilledToDepth")]
      FILLED_TO_DEPTH,
      [DescriptionWithFileLabel("Use Water Table", "UseWaterTable")]
      USE_WATER_TABLE
    };

    private TensionCrackWaterLevel _waterLevelType;
    private double _percentFilled;
    private double _elevation;
    private double _depth;
    private bool _createAutomatically;
    private double _toleranceAngle;
    private double _minSlidingAngle;

    public const string TENSION_CRACK_STRING = "Tension Crack";
    public const string TENSION_CRACK_BY_LOCATION_STRING = "Tension Crack By Location";

    static Color[] _DEFAULT_COLOURS = new Color[] { Color.FromArgb(255, 152, 152, 152),
                                                   Color.FromArgb(255, 201, 201, 201),
                                                   Color.FromArgb(255, 98, 98, 98)};

    /// <summary>
    /// Constructor in which all arguments are required.
    /// </summary>
    public TensionCrackData(string name, Color colour) : base(name, colour, TENSION_CRACK_STRING)
    {
      FileLabel = TensionCrackData.TENSION_CRACK_STRING;
      restoreDefaults();
    }
    /// <summary>
    /// Copy constructor, used by the Clone() method.
    /// </summary>
    public TensionCrackData(TensionCrackData w) : base(w.Name, w.Colour, w.PropertyType)
    {
      FileLabel = TensionCrackData.TENSION_CRACK_STRING;
      restoreDefaults();
      copyProperties(w);
    }

    public TensionCrackData() : base("",
                                     Color.FromArgb(255, 0, 0, 0),
                                     TensionCrackData.TENSION_CRACK_STRING)
    {
      FileLabel = TensionCrackData.TENSION_CRACK_STRING;
      restoreDefaults();
    }

    public TensionCrackWaterLevel WaterLevelType
    {
      get { return _waterLevelType; }
      set
      {
        _waterLevelType = value;
        this.RaisePropertyChanged("WaterLevelType");
      }
    }

    public double PercentFilled
    {
      get { return _percentFilled; }
      set
      {
        _percentFilled = value;
        this.RaisePropertyChanged("PercentFilled");
      }
    }

    public double Elevation
    {
      get { return _elevation; }
      set
      {
        _elevation = value;
        this.RaisePropertyChanged("Elevation");
      }
    }

    public double Depth
    {
      get { return _depth; }
      set
      {
        _depth = value;
        this.RaisePropertyChanged("Depth");
      }
    }

    public bool CreateAutomatically
    {
      get { return _createAutomatically; }
      set
      {
        _createAutomatically = value;
        this.RaisePropertyChanged("CreateAutomatically");
      }
    }

    public double ToleranceAngle
    {
      get { return _toleranceAngle; }
      set
      {
        _toleranceAngle = value;
        this.RaisePropertyChanged("ToleranceAngle");
      }
    }

    public double MinSlidingAngle
    {
      get { return _minSlidingAngle; }
      set
      {
        _minSlidingAngle = value;
        this.RaisePropertyChanged("MinSlidingAngle");
      }
    }

    /// <summary>
    /// This method is virtual and called from every constructor, so a subclass override runs before
    /// the subclass's own constructor body and cannot rely on that subclass's fields being set up
    /// yet.
    /// </summary>
    public virtual void restoreDefaults()
    {
      _toleranceAngle = 10;
      _minSlidingAngle = 45;
      _createAutomatically = false;
      _depth = 0.5;
      _elevation = 20;
      _percentFilled = 100;
      _waterLevelType = TensionCrackWaterLevel.DRY;
    }

    public override void copyProperties(PropertyData other)
    {
      // Null or any other PropertyData type changes nothing. Name and colour are not copied here;
      // the copy constructor passes them to the base constructor instead.
      if ((other as TensionCrackData) == null) { return; }

      TensionCrackData o = other as TensionCrackData;

      _createAutomatically = o.CreateAutomatically;
      _toleranceAngle = o.ToleranceAngle;
      _minSlidingAngle = o.MinSlidingAngle;
      _depth = o.Depth;
      _elevation = o.Elevation;
      _percentFilled = o.PercentFilled;
      _waterLevelType = o.WaterLevelType;

    }

    public override Object Clone()
    {
      return new TensionCrackData(this);
    }

    public override void fromXML(XObjectElement xTensionCrack, XDocumentWithMetadata xDoc)
    {
      // A null element leaves every value as it is, base data included, because the return comes
      // before base.fromXML.
      if (xTensionCrack == null) { return; }

      base.fromXML(xTensionCrack, xDoc);

      CreateAutomatically = xTensionCrack.Item("CreateAutomatically", _createAutomatically);
      ToleranceAngle = xTensionCrack.Item("ToleranceAngle", _toleranceAngle);
      MinSlidingAngle = xTensionCrack.Item("MinSlidingAngle", _minSlidingAngle);
      // Depth, elevation, percent filled and water level use underscore-prefixed keys, matching
      // those written by toXML. Each read passes the current field as its default.
      Depth = xTensionCrack.Item("_depth", _depth);
      Elevation = xTensionCrack.Item("_elevation", _elevation);
      PercentFilled = xTensionCrack.Item("_percentFilled", _percentFilled);

      string waterLevelFile = xTensionCrack.Item("_waterLevelType",
              EnumViewConverter.GetEnumFileLabel(_waterLevelType));
      // Assigning through the properties raises a change notification for every loaded value.
      WaterLevelType = (TensionCrackWaterLevel)EnumViewConverter.GetEnumValueFromFileLabel(typeof(TensionCrackWaterLevel), waterLevelFile);
    }

    public override XObjectElement toXML(XObjectElement xTensionCrack, XDocumentWithMetadata xDoc)
    {
      base.toXML(xTensionCrack, xDoc);

      xTensionCrack.Item("CreateAutomatically", _createAutomatically);
      xTensionCrack.Item("ToleranceAngle", _toleranceAngle);
      xTensionCrack.Item("MinSlidingAngle", _minSlidingAngle);
      xTensionCrack.Item("_depth", _depth);
      xTensionCrack.Item("_elevation", _elevation);
      xTensionCrack.Item("_percentFilled", _percentFilled);

      xTensionCrack.Item("_waterLevelType",
                         EnumViewConverter.GetEnumFileLabel(_waterLevelType));

      return xTensionCrack;
    }

    public static Color getDefaultColor()
    {
      return _DEFAULT_COLOURS[0];
    }

    public static Color getDefaultColor(int indx)
    {
      // The index wraps modulo the three colours, so indx 4 gives the second colour (4 % 3 = 1).
      return _DEFAULT_COLOURS[indx % _DEFAULT_COLOURS.Length];
    }

    public override String GetContextIndependentIconPath()
    {
      return "/Slide3/Icons/tensioncrack.ico";
    }

  }
}
