/*
 * Holds a list of InterpolationPoint values, each with coordinates and a common value, as a named,
 * coloured property item, and saves it as a "points" element of "Point" children. Every
 * constructor seeds the list with three points at z = 20. The copy constructor then passes the
 * source to copyFrom, and Clone goes through that copy constructor. ShowWeighted and the points
 * collection raise a property change only when the new value differs.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

using RFC;

namespace Slide3
{
  public class NurbControlPointGridData : PropertyData
  {
    public ObservableCollection<InterpolationPoint> points_;

    public NurbControlPointGridData() : base("", Colors.Black, "NurbControlPointGridData")
    {
      // This constructor runs restoreDefaults before initializeLists, and the (color, name)
      // constructor runs them in the reverse order. The two steps touch separate state, so the
      // order does not change the result.
      restoreDefaults();
      initializeLists();
    }

    public NurbControlPointGridData(Color color, string name) : base(name, color, "NurbControlPointGridData")
    {
      initializeLists();
      restoreDefaults();
      Name = name;
    }

    public NurbControlPointGridData(NurbControlPointGridData other) : base(other.Name, other.Colour, "NurbControlPointGridData")
    {
      ID = other.ID;
      restoreDefaults();
      initializeLists();
      copyFrom(other);
    }

    public void restoreDefaults()
    {
      FileLabel = "NCPGrid Data";
      ShowWeighted = false;
    }

    private bool _showWeighted;
    public bool ShowWeighted
    {
      get { return _showWeighted; }
      set
      {
        if (_showWeighted != value)
        {
          _showWeighted = value;
          this.RaisePropertyChanged("ShowWeighted", value);
        }
      }
    }

    // get-and-set for property points
    public ObservableCollection<InterpolationPoint> points {
      get { return points_; }
      set {
        if (value != points_) {
          points_ = value;
          RaisePropertyChanged("points");
        }
      }
    }

    #region Navigator Display Functions
    public override String GetContextIndependentIconPath()
    {
      //No nurb icons for NSCPtoolbar tree view, using generic nurb icon
      return "/CADApplication;component/Icons/dot_grid.ico";
    }
    #endregion

    private void initializeLists()
    {
      points = new ObservableCollection<InterpolationPoint>();
      points.Add(new InterpolationPoint(0.0, 0.0, 20.0, 0));
      points.Add(new InterpolationPoint(10.0, 0.0, 20.0, 0));
      points.Add(new InterpolationPoint(10.0, 10.0, 20.0, 0));
    }

    public override void copyProperties(PropertyData other)
    {
      // Null or any other PropertyData type leaves the points unchanged.
      if ((other as NurbControlPointGridData) == null)
      {
        return;
      }

      NurbControlPointGridData o = other as NurbControlPointGridData;

      // The collection is cleared and refilled rather than replaced, so listeners bound to this
      // ObservableCollection instance get Clear and Add notifications instead of losing their
      // collection.
      points.Clear();
      foreach (InterpolationPoint p in o.points)
      {
        points.Add(p);
      }
    }

    public override Object Clone()
    {
      return new NurbControlPointGridData(this);
    }

    public override void fromXML(XObjectElement xData, XDocumentWithMetadata xDoc)
    {
      base.fromXML(xData, xDoc);

      // Missing coordinates default to 0.0, and the weight is read from the "common" key that
      // toXML writes.
      XObjectElement xPointsList = xData.ObjectElement("points");
      points.Clear();
      foreach (XObjectElement xPoint in xPointsList.ObjectElements())
      {
        double x = xPoint.Item("X", 0.0);
        double y = xPoint.Item("Y", 0.0);
        double z = xPoint.Item("Z", 0.0);
        double wt = xPoint.Item("common", 0.0);
        points.Add(new InterpolationPoint(x, y, z, wt));
      }
    }

    public override XObjectElement toXML(XObjectElement xData, XDocumentWithMetadata xDoc)
    {
      base.toXML(xData, xDoc);

      XObjectElement xPointsList = new XObjectElement("points", this.points.GetType());
      foreach (InterpolationPoint p in points)
      {
        XObjectElement xPoint = new XObjectElement("Point", p.GetType());
        xPoint.Item("X", p.point.X);
        xPoint.Item("Y", p.point.Y);
        xPoint.Item("Z", p.point.Z);
        xPoint.Item("common", p.CommonValue);
        xPointsList.Add(xPoint);
      }
      xData.Add(xPointsList);

      return xData;
    }

  }
}
