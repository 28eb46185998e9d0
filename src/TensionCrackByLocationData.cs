/*
 * Extends the tension crack settings with a list of 3D locations and three surface options:
 * extrapolation, interpolation method and resolution. Each constructor resets the defaults and
 * seeds three points at z = 20 before any copy, so copied or loaded data replaces the seeds.
 * Index-based edits change the list in place and raise "points_" so a view can refresh. Saving
 * writes the options as enum file labels and each location as a "Point" with X, Y and Z.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

using devDept.Geometry;

using RFC;

namespace Slide3
{
  public class TensionCrackByLocationData : TensionCrackData
  {
    public ObservableCollection<Point3D> points_;

    public override void restoreDefaults()
    {
      base.restoreDefaults();
      // The base constructors call restoreDefaults virtually, so this override already runs during
      // base construction, before this class's constructor body.
      is_extrapolate_on = false;
      interpolation_method = SurfaceInterpolationMethod.LINEAR;
      resolution_method = SurfaceResolutionType.MED;
      // The base constructors set FileLabel to the plain tension crack string before calling
      // restoreDefaults, so this line is what replaces it with the by-location label.
      FileLabel = TENSION_CRACK_BY_LOCATION_STRING;
    }
    public TensionCrackByLocationData()
    {
      restoreDefaults();
      initializeLists();
    }

    public TensionCrackByLocationData(Color color, string name) : base(name, color)
    {
      restoreDefaults();
      initializeLists();
    }

    public TensionCrackByLocationData(TensionCrackData other) : base(other)
    {
      restoreDefaults();
      initializeLists();
      copyFrom(other);
    }

    public bool is_extrapolate_on { get; set; }
    public SurfaceInterpolationMethod interpolation_method { get; set; }
    public SurfaceResolutionType resolution_method { get; set; }

    public void DeleteAtIndex(int indx)
    {
      // An index outside 0..Count-1, or a null list, is ignored.
      if ((indx < 0) || (points == null) || (indx >= points.Count)) { return; }
      points_.RemoveAt(indx);
      this.RaisePropertyChanged("points_");
    }

    public void AddAfterIndex(int indx, Point3D point)
    {
      // Insert puts the point at position indx and shifts the element already there one place
      // later, so indx 1 on [A, B, C] gives [A, P, B, C]. indx must be 0 to Count, or Insert
      // throws.
      points_.Insert(indx, point);
      this.RaisePropertyChanged("points_");
    }

    //Needed to alert view of lower level changes
    public void Updated()
    {
      this.RaisePropertyChanged("points_");
    }

    // get-and-set for property points
    public ObservableCollection<Point3D> points
    {
      get { return points_; }
      set
      {
        if (value != points_)
        {
          points_ = value;
          RaisePropertyChanged("points");
        }
      }
    }

    private void initializeLists()
    {
      points = new ObservableCollection<Point3D>();
      points.Add(new Point3D(0.0, 0.0, 20.0));
      points.Add(new Point3D(10.0, 0.0, 20.0));
      points.Add(new Point3D(10.0, 10.0, 20.0));
    }

    public override void copyProperties(PropertyData other)
    {
      base.copyProperties(other);
      if ((other as TensionCrackByLocationData) == null) { return; }

      TensionCrackByLocationData o = other as TensionCrackByLocationData;

      // In the copy constructor, the base constructor calls this override before initializeLists
      // has run, so points_ is still null here. Creating it keeps the Clear and Add below from
      // failing.
      if (points_ == null) { points_ = new ObservableCollection<Point3D>(); }
      points.Clear();
      foreach (Point3D p in o.points) { points.Add(p); }

      is_extrapolate_on = o.is_extrapolate_on;
      interpolation_method = o.interpolation_method;
      resolution_method = o.resolution_method;
    }

    public override void fromXML(XObjectElement xData, XDocumentWithMetadata xDoc)
    {
      base.fromXML(xData, xDoc);

      is_extrapolate_on = xData.Item("is_extrapolate_on", is_extrapolate_on);

      string interpolationFile = xData.Item("interpolation_method",
              EnumViewConverter.GetEnumFileLabel(interpolation_method));
      // The stored label is turned back into the enum. When the key is absent, the default is the
      // current value's own label, so the value stays as it was.
      interpolation_method = (SurfaceInterpolationMethod)EnumViewConverter.GetEnumValueFromFileLabel(typeof(SurfaceInterpolationMethod), interpolationFile);

      string resolutionFile = xData.Item("resolution_method",
              EnumViewConverter.GetEnumFileLabel(resolution_method));
      resolution_method = (SurfaceResolutionType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(SurfaceResolutionType), resolutionFile);

      XObjectElement xPointsList = xData.ObjectElement("points");
      points.Clear();
      foreach (XObjectElement xPoint in xPointsList.ObjectElements())
      {
        double x = xPoint.Item("X", 0.0);
        double y = xPoint.Item("Y", 0.0);
        double z = xPoint.Item("Z", 0.0);
        points.Add(new Point3D(x, y, z));
      }
    }

    public override XObjectElement toXML(XObjectElement xData, XDocumentWithMetadata xDoc)
    {
      base.toXML(xData, xDoc);

      xData.Item("is_extrapolate_on", is_extrapolate_on);
      xData.Item("interpolation_method",
                 EnumViewConverter.GetEnumFileLabel(interpolation_method));
      xData.Item("resolution_method",
                 EnumViewConverter.GetEnumFileLabel(resolution_method));

      XObjectElement xPointsList = new XObjectElement("points", points.GetType());
      foreach (Point3D p in points)
      {
        XObjectElement xPoint = new XObjectElement("Point", p.GetType());
        xPoint.Item("X", p.X);
        xPoint.Item("Y", p.Y);
        xPoint.Item("Z", p.Z);
        xPointsList.Add(xPoint);
      }
      xData.Add(xPointsList);

      return xData;
    }

    public override void ConvertToUnit(Units oldUnit, Units newUnit)
    {
    }

  }
}
