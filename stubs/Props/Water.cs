// Stand-in for the framework's groundwater and surface properties (namespace RFC): water surfaces, pore-pressure point sets, boreholes and anisotropic surfaces.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using devDept.Geometry;
using RFCInterpolation;

namespace RFC
{
    /// <summary>Interpolation used to build a surface from points.</summary>
    public enum SurfaceInterpolationMethod
    {
        [DescriptionWithFileLabel("Linear", "Linear")]
        LINEAR,
        [DescriptionWithFileLabel("Linear Least Squares", "LinearLSQStat")]
        I_LINEAR_LSQ_STAT,
    }

    /// <summary>How finely a surface built from points is resolved.</summary>
    public enum SurfaceResolutionType
    {
        [DescriptionWithFileLabel("Low", "Low")]
        LOW,
        [DescriptionWithFileLabel("Medium", "Medium")]
        MED,
        [DescriptionWithFileLabel("High", "High")]
        HIGH,
        [DescriptionWithFileLabel("Cell Size", "CellSize")]
        CELL_SIZE,
    }

    /// <summary>What the values of a pore-pressure point set mean.</summary>
    public enum PWPPointSetType
    {
        [DescriptionWithFileLabel("Total Head", "TotalHead")]
        TOTAL_HEAD,
        [DescriptionWithFileLabel("Pore Pressure", "PorePressure")]
        PORE_PRESSURE,
        [DescriptionWithFileLabel("Pressure Head", "PressureHead")]
        PRESSURE_HEAD,
    }

    /// <summary>Settings holding the gravity direction.</summary>
    public partial interface IGravityDirection
    {
    }

    /// <summary>Settings that tell whether excess pore pressure is used.</summary>
    public partial interface IExcessPorePressure
    {
    }

    /// <summary>Settings of model symmetry.</summary>
    public partial interface ISymmetrySettings
    {
    }

    /// <summary>
    /// A water surface property; role_sub_type tells which kind of water surface it is
    /// (for example "Water Table").
    /// </summary>
    public partial class WaterSurfaceData : PropertyData
    {
        public const string WATER_SURFACE_STRING = "Water Surface";

        private static readonly Color[] _DEFAULT_COLOURS =
        {
            Color.FromArgb(255, 0, 0, 255),
            Color.FromArgb(255, 0, 128, 255),
            Color.FromArgb(255, 0, 64, 192),
        };

        public WaterSurfaceData()
            : this("", Color.FromArgb(255, 0, 0, 255), "Water Table")
        {
        }

        public WaterSurfaceData(string name, Color colour, string roleSubType)
            : base(name, colour, WATER_SURFACE_STRING)
        {
            role_sub_type = roleSubType;
        }

        /// <summary>Copy constructor; the copy keeps the ID.</summary>
        public WaterSurfaceData(WaterSurfaceData other)
            : base(other.Name, other.Colour, other.PropertyType, other.StagedProject)
        {
            copyFrom(other);
        }

        /// <summary>Kind of water surface: "Water Table", "Piezometric Surface" or "Drawdown Surface".</summary>
        public string role_sub_type { get; set; }

        /// <summary>True for the water surface that holds the borehole water settings.</summary>
        public bool is_borehole_setting { get; set; }

        public static Color getDefaultColor()
        {
            return _DEFAULT_COLOURS[0];
        }

        public override void copyProperties(PropertyData other)
        {
            WaterSurfaceData o = other as WaterSurfaceData;
            if (o == null)
            {
                return;
            }
            role_sub_type = o.role_sub_type;
            is_borehole_setting = o.is_borehole_setting;
        }

        public override object Clone()
        {
            return new WaterSurfaceData(this);
        }

        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            xPropertyData.Item("role_sub_type", role_sub_type);
            xPropertyData.Item("is_borehole_setting", is_borehole_setting);
            return xPropertyData;
        }

        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            if (xPropertyData == null)
            {
                return;
            }
            base.fromXML(xPropertyData, xDoc);
            role_sub_type = xPropertyData.Item("role_sub_type", role_sub_type);
            is_borehole_setting = xPropertyData.Item("is_borehole_setting", is_borehole_setting);
        }
    }

    /// <summary>A water surface built from located points.</summary>
    public partial class WaterSurfaceByLocationData : WaterSurfaceData
    {
        public WaterSurfaceByLocationData()
        {
            PropertyType = "Water Table Surface By Location";
            FileLabel = PropertyType;
        }

        public WaterSurfaceByLocationData(WaterSurfaceByLocationData other)
            : base(other)
        {
        }

        public ObservableCollection<Point3D> points { get; set; } = new ObservableCollection<Point3D>();

        public override void copyProperties(PropertyData other)
        {
            base.copyProperties(other);
            WaterSurfaceByLocationData o = other as WaterSurfaceByLocationData;
            if (o != null)
            {
                points = new ObservableCollection<Point3D>(o.points);
            }
        }

        public override object Clone()
        {
            return new WaterSurfaceByLocationData(this);
        }

        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            xPropertyData.Add(PointsToXML(points));
            return xPropertyData;
        }

        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            if (xPropertyData == null)
            {
                return;
            }
            base.fromXML(xPropertyData, xDoc);
            points = PointsFromXML(xPropertyData, points);
        }

        /// <summary>Writes points as a "points" element of "one_point" children with X, Y and Z.</summary>
        internal static XObjectElement PointsToXML(IEnumerable<Point3D> pts)
        {
            XObjectElement xPoints = new XObjectElement("points", typeof(List<Point3D>));
            foreach (Point3D p in pts)
            {
                XObjectElement xPoint = new XObjectElement("one_point", typeof(Point3D));
                xPoint.Item("X", p.X);
                xPoint.Item("Y", p.Y);
                xPoint.Item("Z", p.Z);
                xPoints.Add(xPoint);
            }
            return xPoints;
        }

        /// <summary>Reads what PointsToXML writes from the parent's "points" child, or returns current when there is none.</summary>
        internal static ObservableCollection<Point3D> PointsFromXML(XObjectElement xParent, ObservableCollection<Point3D> current)
        {
            XObjectElement xPoints = xParent.ObjectElement("points");
            if (xPoints == null || xPoints.Equals(xParent))
            {
                return current;
            }
            ObservableCollection<Point3D> result = new ObservableCollection<Point3D>();
            foreach (XObjectElement xPoint in xPoints.ObjectElements())
            {
                result.Add(new Point3D(xPoint.Item("X", 0.0), xPoint.Item("Y", 0.0), xPoint.Item("Z", 0.0)));
            }
            return result;
        }
    }

    /// <summary>A set of points carrying pore pressure (or head) values.</summary>
    public partial class PWPPointSetData : PropertyData
    {
        public const string PWP_POINT_SET_STRING = "PWP Point Set";

        public PWPPointSetData()
            : base("", Color.FromArgb(255, 0, 0, 255), PWP_POINT_SET_STRING)
        {
        }

        public PWPPointSetData(PWPPointSetData other)
            : base(other.Name, other.Colour, other.PropertyType, other.StagedProject)
        {
            copyFrom(other);
        }

        public PWPPointSetType Type { get; set; }

        /// <summary>True for points in 3D; false for points in a vertical plane.</summary>
        public bool Is3D { get; set; } = true;

        /// <summary>The vertical plane of 2D points.</summary>
        public Plane2DType Plane2D_type { get; set; }

        public RFCInterpolationType InterpolationMethod { get; set; }

        /// <summary>Whether water above the ground surface is applied as ponded water.</summary>
        public bool ApplyPondedWater { get; set; }

        /// <summary>The points and their values (head or pressure, as Type says).</summary>
        public ObservableCollection<InterpolationPoint> points { get; set; } = new ObservableCollection<InterpolationPoint>();

        public override void copyProperties(PropertyData other)
        {
            PWPPointSetData o = other as PWPPointSetData;
            if (o == null)
            {
                return;
            }
            Type = o.Type;
            Is3D = o.Is3D;
            Plane2D_type = o.Plane2D_type;
            InterpolationMethod = o.InterpolationMethod;
            ApplyPondedWater = o.ApplyPondedWater;
            points = new ObservableCollection<InterpolationPoint>();
            foreach (InterpolationPoint p in o.points)
            {
                points.Add(new InterpolationPoint(new Point3D(p.X, p.Y, p.Z), p.CommonValue));
            }
        }

        public override object Clone()
        {
            return new PWPPointSetData(this);
        }

        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            xPropertyData.Item("Type", EnumViewConverter.GetEnumFileLabel(Type));
            xPropertyData.Item("Is3D", Is3D);
            xPropertyData.Item("Plane2D_type", (int)Plane2D_type);
            xPropertyData.Item("InterpolationMethod", (int)InterpolationMethod);
            xPropertyData.Item("ApplyPondedWater", ApplyPondedWater);
            XObjectElement xPoints = new XObjectElement("points", typeof(List<InterpolationPoint>));
            foreach (InterpolationPoint p in points)
            {
                XObjectElement xPoint = new XObjectElement("one_point", typeof(InterpolationPoint));
                xPoint.Item("X", p.X);
                xPoint.Item("Y", p.Y);
                xPoint.Item("Z", p.Z);
                xPoint.Item("Value", p.CommonValue);
                xPoints.Add(xPoint);
            }
            xPropertyData.Add(xPoints);
            return xPropertyData;
        }

        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            if (xPropertyData == null)
            {
                return;
            }
            base.fromXML(xPropertyData, xDoc);
            string type = xPropertyData.Item("Type", EnumViewConverter.GetEnumFileLabel(Type));
            Type = (PWPPointSetType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(PWPPointSetType), type);
            Is3D = xPropertyData.Item("Is3D", Is3D);
            Plane2D_type = (Plane2DType)xPropertyData.Item("Plane2D_type", (int)Plane2D_type);
            InterpolationMethod = (RFCInterpolationType)xPropertyData.Item("InterpolationMethod", (int)InterpolationMethod);
            ApplyPondedWater = xPropertyData.Item("ApplyPondedWater", ApplyPondedWater);
            XObjectElement xPoints = xPropertyData.ObjectElement("points");
            if (xPoints != null && !xPoints.Equals(xPropertyData))
            {
                points = new ObservableCollection<InterpolationPoint>();
                foreach (XObjectElement xPoint in xPoints.ObjectElements())
                {
                    Point3D p = new Point3D(xPoint.Item("X", 0.0), xPoint.Item("Y", 0.0), xPoint.Item("Z", 0.0));
                    points.Add(new InterpolationPoint(p, xPoint.Item("Value", 0.0)));
                }
            }
        }
    }

    /// <summary>One material layer of a borehole.</summary>
    public partial class BoreholeLayer
    {
        private PropertyData _material;

        public BoreholeLayer(PropertyData material)
        {
            Material = material;
        }

        /// <summary>The layer's material; null when read from a file whose material was not found.</summary>
        public PropertyData Material
        {
            get { return _material; }
            set
            {
                _material = value;
                if (value != null)
                {
                    MaterialID = value.ID;
                }
            }
        }

        /// <summary>ID of the layer's material (kept when the material itself is not found).</summary>
        public string MaterialID { get; set; }
    }

    /// <summary>A borehole property: its material layers and the water settings it uses.</summary>
    public partial class BoreholeData : PropertyData
    {
        public const string BOREHOLE_STRING = "Borehole Property";

        public BoreholeData()
            : base("", Color.FromArgb(255, 128, 128, 128), BOREHOLE_STRING)
        {
        }

        public BoreholeData(BoreholeData other)
            : base(other.Name, other.Colour, other.PropertyType, other.StagedProject)
        {
            copyFrom(other);
        }

        public ObservableCollection<BoreholeLayer> BoreholeLayers { get; set; } = new ObservableCollection<BoreholeLayer>();

        public WaterSurfaceData water_settings { get; set; }

        public override void copyProperties(PropertyData other)
        {
            BoreholeData o = other as BoreholeData;
            if (o == null)
            {
                return;
            }
            BoreholeLayers = new ObservableCollection<BoreholeLayer>();
            foreach (BoreholeLayer layer in o.BoreholeLayers)
            {
                BoreholeLayers.Add(new BoreholeLayer(layer.Material) { MaterialID = layer.MaterialID });
            }
            water_settings = o.water_settings;
        }

        public override object Clone()
        {
            return new BoreholeData(this);
        }

        /// <summary>Writes the layers by material ID; the water settings are set by the project after loading.</summary>
        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            XObjectElement xLayers = new XObjectElement("BoreholeLayers", typeof(List<BoreholeLayer>));
            foreach (BoreholeLayer layer in BoreholeLayers)
            {
                XObjectElement xLayer = new XObjectElement("one_layer", typeof(BoreholeLayer));
                xLayer.Item("MaterialID", layer.MaterialID ?? string.Empty);
                xLayers.Add(xLayer);
            }
            xPropertyData.Add(xLayers);
            return xPropertyData;
        }

        /// <summary>Reads the layers; a material is found through the document's ArbitraryData by ID when it is registered there.</summary>
        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            if (xPropertyData == null)
            {
                return;
            }
            base.fromXML(xPropertyData, xDoc);
            XObjectElement xLayers = xPropertyData.ObjectElement("BoreholeLayers");
            if (xLayers == null || xLayers.Equals(xPropertyData))
            {
                return;
            }
            BoreholeLayers = new ObservableCollection<BoreholeLayer>();
            foreach (XObjectElement xLayer in xLayers.ObjectElements())
            {
                string id = xLayer.Item("MaterialID", string.Empty);
                object material = null;
                xDoc?.ArbitraryData.TryGetValue(id, out material);
                BoreholeLayers.Add(new BoreholeLayer(material as PropertyData) { MaterialID = id });
            }
        }
    }

    /// <summary>A discharge section property (a surface through which flow is measured).</summary>
    public partial class DischargeSectionData : PropertyData
    {
        public const string DISCHARGE_SECTION_STRING = "Discharge Section";

        public DischargeSectionData()
            : this("", getDefaultColor())
        {
        }

        public DischargeSectionData(string name, Color colour)
            : base(name, colour, DISCHARGE_SECTION_STRING)
        {
        }

        public static Color getDefaultColor()
        {
            return Color.FromArgb(255, 0, 160, 160);
        }

        public override object Clone()
        {
            DischargeSectionData copy = new DischargeSectionData();
            copy.copyFrom(this);
            return copy;
        }
    }

    /// <summary>A surface along which strength is anisotropic.</summary>
    public partial class AnisotropicSurfaceData : PropertyData
    {
        public const string ANISOTROPIC_SURFACE_STRING = "Anisotropic Surface";

        public AnisotropicSurfaceData(IStagedProject project)
            : base("", Color.FromArgb(255, 255, 128, 0), ANISOTROPIC_SURFACE_STRING, project)
        {
        }

        public override object Clone()
        {
            AnisotropicSurfaceData copy = new AnisotropicSurfaceData(StagedProject);
            copy.copyFrom(this);
            return copy;
        }
    }

    /// <summary>An anisotropic surface built from located points.</summary>
    public partial class AnisotropicSurfaceByLocationData : AnisotropicSurfaceData
    {
        public AnisotropicSurfaceByLocationData(IStagedProject project)
            : base(project)
        {
            PropertyType = "Anisotropic Surface By Location";
            FileLabel = PropertyType;
        }

        public ObservableCollection<Point3D> points { get; set; } = new ObservableCollection<Point3D>();

        public override void copyProperties(PropertyData other)
        {
            AnisotropicSurfaceByLocationData o = other as AnisotropicSurfaceByLocationData;
            if (o != null)
            {
                points = new ObservableCollection<Point3D>(o.points);
            }
        }

        public override XObjectElement toXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xPropertyData, xDoc);
            xPropertyData.Add(WaterSurfaceByLocationData.PointsToXML(points));
            return xPropertyData;
        }

        public override void fromXML(XObjectElement xPropertyData, XDocumentWithMetadata xDoc)
        {
            if (xPropertyData == null)
            {
                return;
            }
            base.fromXML(xPropertyData, xDoc);
            points = WaterSurfaceByLocationData.PointsFromXML(xPropertyData, points);
        }

        public override object Clone()
        {
            AnisotropicSurfaceByLocationData copy = new AnisotropicSurfaceByLocationData(StagedProject);
            copy.copyFrom(this);
            return copy;
        }
    }
}
