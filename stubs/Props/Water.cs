// Stand-in for the framework's groundwater and surface properties (namespace RFC): water surfaces, pore-pressure point sets, boreholes and anisotropic surfaces.

using System.Collections.ObjectModel;
using System.Windows.Media;
using devDept.Geometry;

namespace RFC
{
    /// <summary>Interpolation used to build a surface from points.</summary>
    public enum SurfaceInterpolationMethod
    {
        LINEAR,
        I_LINEAR_LSQ_STAT,
    }

    /// <summary>How finely a surface built from points is resolved.</summary>
    public enum SurfaceResolutionType
    {
        LOW,
        MED,
        HIGH,
        CELL_SIZE,
    }

    /// <summary>What the values of a pore-pressure point set mean.</summary>
    public enum PWPPointSetType
    {
        TOTAL_HEAD,
        PORE_PRESSURE,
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

        public static Color getDefaultColor(int indx)
        {
            return _DEFAULT_COLOURS[indx % _DEFAULT_COLOURS.Length];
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

        /// <summary>Whether water above the ground surface is applied as ponded water.</summary>
        public bool ApplyPondedWater { get; set; }

        public override void copyProperties(PropertyData other)
        {
            PWPPointSetData o = other as PWPPointSetData;
            if (o == null)
            {
                return;
            }
            Type = o.Type;
            Is3D = o.Is3D;
            ApplyPondedWater = o.ApplyPondedWater;
        }

        public override object Clone()
        {
            return new PWPPointSetData(this);
        }
    }

    /// <summary>One material layer of a borehole.</summary>
    public partial class BoreholeLayer
    {
        public BoreholeLayer(PropertyData material)
        {
            Material = material;
        }

        public PropertyData Material { get; set; }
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
                BoreholeLayers.Add(new BoreholeLayer(layer.Material));
            }
            water_settings = o.water_settings;
        }

        public override object Clone()
        {
            return new BoreholeData(this);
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

        public override object Clone()
        {
            AnisotropicSurfaceByLocationData copy = new AnisotropicSurfaceByLocationData(StagedProject);
            copy.copyFrom(this);
            return copy;
        }
    }
}
