// Stand-in for the framework's function library (namespace RFC): tabulated functions such as discrete strength and user-defined support.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using devDept.Geometry;
using RFC.PropertyDefinitions;
using RFCInterpolation;

namespace RFC
{
    /// <summary>
    /// Base of a function stored in the project's function library, identified by UUID.
    /// </summary>
    public abstract partial class FunctionData : PropertyChangedRaiser
    {
        private string _uuid = Guid.NewGuid().ToString();
        private string _name;

        public string UUID
        {
            get { return _uuid; }
            set
            {
                if (_uuid != value)
                {
                    string old = _uuid;
                    _uuid = value;
                    RaisePropertyChanged("UUID", old, value);
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    string old = _name;
                    _name = value;
                    RaisePropertyChanged("Name", old, value);
                }
            }
        }

        public abstract FunctionData clone();

        /// <summary>Copies UUID and name; subclasses copy their own data.</summary>
        public virtual void copyProperties(FunctionData to_copy)
        {
            if (to_copy == null)
            {
                return;
            }
            UUID = to_copy.UUID;
            Name = to_copy.Name;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// Base of the project's function library.
    /// </summary>
    public partial class FunctionLibrary : PropertyChangedRaiser
    {
        public virtual void fromXML(XObjectElement xFunctionLibrary, XDocumentWithMetadata xDoc)
        {
        }

        public virtual XObjectElement toXML(XObjectElement xFunctionLibrary, XDocumentWithMetadata xDoc)
        {
            return xFunctionLibrary;
        }
    }

    /// <summary>
    /// One row of a discrete strength function: a location and the strength values there.
    /// </summary>
    public partial class DiscreteFunctionPoints : PropertyChangedRaiser
    {
        [DisplayName("X")]
        public double X { get; set; }

        [DisplayName("Y")]
        public double Y { get; set; }

        [DisplayName("Z")]
        public double Z { get; set; }

        [DisplayName("C")]
        public double C { get; set; }

        [DisplayName("Phi")]
        public double Phi { get; set; }

        [DisplayName("Cu")]
        public double Cu { get; set; }

        [DisplayName("Gsi")]
        public double Gsi { get; set; }

        [DisplayName("Mi")]
        public double Mi { get; set; }

        [DisplayName("D")]
        public double D { get; set; }

        [DisplayName("UCS")]
        public double UCS { get; set; }

        public DiscreteFunctionPoints clone()
        {
            return (DiscreteFunctionPoints)MemberwiseClone();
        }

        public Point3D GetAsPoint()
        {
            return new Point3D(X, Y, Z);
        }

        public XObjectElement toXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            xPoint.Item("X", X);
            xPoint.Item("Y", Y);
            xPoint.Item("Z", Z);
            xPoint.Item("C", C);
            xPoint.Item("Phi", Phi);
            xPoint.Item("Cu", Cu);
            xPoint.Item("Gsi", Gsi);
            xPoint.Item("Mi", Mi);
            xPoint.Item("D", D);
            xPoint.Item("UCS", UCS);
            return xPoint;
        }

        public void fromXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            X = xPoint.Item("X", X);
            Y = xPoint.Item("Y", Y);
            Z = xPoint.Item("Z", Z);
            C = xPoint.Item("C", C);
            Phi = xPoint.Item("Phi", Phi);
            Cu = xPoint.Item("Cu", Cu);
            Gsi = xPoint.Item("Gsi", Gsi);
            Mi = xPoint.Item("Mi", Mi);
            D = xPoint.Item("D", D);
            UCS = xPoint.Item("UCS", UCS);
        }

        /// <summary>Converts coordinates as lengths and the cohesions and UCS as pressures.</summary>
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            X = Units.SpecialConversions(X, oldUnit, newUnit, Unit.UnitType.LENGTH, 4);
            Y = Units.SpecialConversions(Y, oldUnit, newUnit, Unit.UnitType.LENGTH, 4);
            Z = Units.SpecialConversions(Z, oldUnit, newUnit, Unit.UnitType.LENGTH, 4);
            C = Units.SpecialConversions(C, oldUnit, newUnit, Unit.UnitType.PRESSURE, 4);
            Cu = Units.SpecialConversions(Cu, oldUnit, newUnit, Unit.UnitType.PRESSURE, 4);
            UCS = Units.SpecialConversions(UCS, oldUnit, newUnit, Unit.UnitType.PRESSURE, 4);
        }
    }

    /// <summary>
    /// Strength values given at scattered points and interpolated between them.
    /// </summary>
    public partial class DiscreteFunctionStrengthFunction : FunctionData
    {
        /// <summary>Which strength values the points carry.</summary>
        public enum eDiscreteFunctionType
        {
            [DescriptionWithFileLabel("Cohesion and Phi", "CohesionPhi")]
            COHESION_PHI = 0,
            [DescriptionWithFileLabel("Cohesion and Phi", "CohesionPhi")]
            MOHR_COULOMB = 0,
            [DescriptionWithFileLabel("Undrained Cohesion", "Cohesion")]
            UCS = 1,
            [DescriptionWithFileLabel("Undrained Cohesion", "Cohesion")]
            COHESION = 1,
            [DescriptionWithFileLabel("Hoek-Brown", "HoekBrown")]
            HOEK_BROWN = 2,
        }

        public DiscreteFunctionStrengthFunction()
            : this(Guid.NewGuid().ToString())
        {
        }

        public DiscreteFunctionStrengthFunction(string uuid)
        {
            UUID = uuid;
            Name = "Discrete Function";
            DataPoints = new DelayedObservableCollection<DiscreteFunctionPoints>();
            Is3D = true;
        }

        public DiscreteFunctionStrengthFunction(DiscreteFunctionStrengthFunction other)
            : this(other.UUID)
        {
            copyProperties(other);
        }

        public DelayedObservableCollection<DiscreteFunctionPoints> DataPoints { get; set; }

        public eDiscreteFunctionType DiscreteFunctionType { get; set; }

        public Color PointColor { get; set; } = Color.FromArgb(255, 0, 0, 255);

        /// <summary>True for points in 3D; false for points in a vertical 2D plane.</summary>
        public bool Is3D { get; set; }

        /// <summary>The vertical plane of 2D points.</summary>
        public Plane2DType Plane2D_type { get; set; }

        public RFCInterpolationType InterpolationMethod { get; set; }

        /// <summary>Names of the columns a table import may fill.</summary>
        public virtual List<string> AllowedEntries
        {
            get { return new List<string>(); }
        }

        public override FunctionData clone()
        {
            return new DiscreteFunctionStrengthFunction(this);
        }

        public override void copyProperties(FunctionData to_copy)
        {
            base.copyProperties(to_copy);
            DiscreteFunctionStrengthFunction other = to_copy as DiscreteFunctionStrengthFunction;
            if (other == null)
            {
                return;
            }
            DiscreteFunctionType = other.DiscreteFunctionType;
            PointColor = other.PointColor;
            Is3D = other.Is3D;
            Plane2D_type = other.Plane2D_type;
            InterpolationMethod = other.InterpolationMethod;
            DataPoints = new DelayedObservableCollection<DiscreteFunctionPoints>();
            foreach (DiscreteFunctionPoints p in other.DataPoints)
            {
                DataPoints.Add(p.clone());
            }
        }

        public XObjectElement toXML(XObjectElement xFunction, XDocumentWithMetadata xDoc)
        {
            xFunction.Item("UUID", UUID);
            xFunction.Item("Name", Name);
            xFunction.Item("DiscreteFunctionType", EnumViewConverter.GetEnumFileLabel(DiscreteFunctionType));
            xFunction.Item("InterpolationMethod", (int)InterpolationMethod);
            xFunction.Item("Is3D", Is3D);
            xFunction.Item("Plane2D_type", (int)Plane2D_type);
            xFunction.Item("PointColor", (PointColor.A << 24) | (PointColor.R << 16) | (PointColor.G << 8) | PointColor.B);
            XObjectElement xPoints = new XObjectElement("DataPoints", typeof(List<DiscreteFunctionPoints>));
            foreach (DiscreteFunctionPoints p in DataPoints)
            {
                xPoints.Add(p.toXML(new XObjectElement("one_data_point", p.GetType()), xDoc));
            }
            xFunction.Add(xPoints);
            return xFunction;
        }

        public void fromXML(XObjectElement xFunction, XDocumentWithMetadata xDoc)
        {
            if (xFunction == null)
            {
                return;
            }
            UUID = xFunction.Item("UUID", UUID);
            Name = xFunction.Item("Name", Name);
            string type = xFunction.Item("DiscreteFunctionType", EnumViewConverter.GetEnumFileLabel(DiscreteFunctionType));
            DiscreteFunctionType = (eDiscreteFunctionType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(eDiscreteFunctionType), type);
            InterpolationMethod = (RFCInterpolationType)xFunction.Item("InterpolationMethod", (int)InterpolationMethod);
            Is3D = xFunction.Item("Is3D", Is3D);
            Plane2D_type = (Plane2DType)xFunction.Item("Plane2D_type", (int)Plane2D_type);
            int argb = xFunction.Item("PointColor", (PointColor.A << 24) | (PointColor.R << 16) | (PointColor.G << 8) | PointColor.B);
            PointColor = Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            XObjectElement xPoints = xFunction.ObjectElement("DataPoints");
            if (xPoints != null && !xPoints.Equals(xFunction))
            {
                DataPoints = new DelayedObservableCollection<DiscreteFunctionPoints>();
                foreach (XObjectElement xPoint in xPoints.ObjectElements())
                {
                    DiscreteFunctionPoints p = new DiscreteFunctionPoints();
                    p.fromXML(xPoint, xDoc);
                    DataPoints.Add(p);
                }
            }
        }

        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            foreach (DiscreteFunctionPoints p in DataPoints)
            {
                p.ConvertToUnit(oldUnit, newUnit);
            }
        }
    }

    /// <summary>
    /// One row of a user-defined support function: capacity at a distance along the support.
    /// </summary>
    public partial class UserDefSupportPoints : PropertyChangedRaiser
    {
        [DisplayName("Distance")]
        public double Distance { get; set; }

        [DisplayName("Capacity")]
        public double Capacity { get; set; }

        public UserDefSupportPoints clone()
        {
            return (UserDefSupportPoints)MemberwiseClone();
        }

        public XObjectElement toXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            xPoint.Item("Distance", Distance);
            xPoint.Item("Capacity", Capacity);
            return xPoint;
        }

        public void fromXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            Distance = xPoint.Item("Distance", Distance);
            Capacity = xPoint.Item("Capacity", Capacity);
        }
    }

    /// <summary>
    /// Support capacity as a function of distance along the support.
    /// </summary>
    public partial class UserDefinedSupport : FunctionData
    {
        public UserDefinedSupport()
            : this(Guid.NewGuid().ToString())
        {
        }

        public UserDefinedSupport(string uuid)
        {
            UUID = uuid;
            Name = "User Defined Support";
            DataPoints = new DelayedObservableCollection<UserDefSupportPoints>();
        }

        public UserDefinedSupport(UserDefinedSupport other)
            : this(other.UUID)
        {
            copyProperties(other);
        }

        public DelayedObservableCollection<UserDefSupportPoints> DataPoints { get; set; }

        public override FunctionData clone()
        {
            return new UserDefinedSupport(this);
        }

        public override void copyProperties(FunctionData to_copy)
        {
            base.copyProperties(to_copy);
            UserDefinedSupport other = to_copy as UserDefinedSupport;
            if (other == null)
            {
                return;
            }
            DataPoints = new DelayedObservableCollection<UserDefSupportPoints>();
            foreach (UserDefSupportPoints p in other.DataPoints)
            {
                DataPoints.Add(p.clone());
            }
        }

        public XObjectElement toXML(XObjectElement xFunction, XDocumentWithMetadata xDoc)
        {
            xFunction.Item("UUID", UUID);
            xFunction.Item("Name", Name);
            XObjectElement xPoints = new XObjectElement("DataPoints", typeof(List<UserDefSupportPoints>));
            foreach (UserDefSupportPoints p in DataPoints)
            {
                xPoints.Add(p.toXML(new XObjectElement("one_data_point", p.GetType()), xDoc));
            }
            xFunction.Add(xPoints);
            return xFunction;
        }

        public void fromXML(XObjectElement xFunction, XDocumentWithMetadata xDoc)
        {
            if (xFunction == null)
            {
                return;
            }
            UUID = xFunction.Item("UUID", UUID);
            Name = xFunction.Item("Name", Name);
            XObjectElement xPoints = xFunction.ObjectElement("DataPoints");
            if (xPoints != null && !xPoints.Equals(xFunction))
            {
                DataPoints = new DelayedObservableCollection<UserDefSupportPoints>();
                foreach (XObjectElement xPoint in xPoints.ObjectElements())
                {
                    UserDefSupportPoints p = new UserDefSupportPoints();
                    p.fromXML(xPoint, xDoc);
                    DataPoints.Add(p);
                }
            }
        }

        /// <summary>Converts distances as lengths and capacities as forces.</summary>
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            foreach (UserDefSupportPoints p in DataPoints)
            {
                p.Distance = Units.SpecialConversions(p.Distance, oldUnit, newUnit, Unit.UnitType.LENGTH, 4);
                p.Capacity = Units.SpecialConversions(p.Capacity, oldUnit, newUnit, Unit.UnitType.FORCE, 4);
            }
        }
    }

    /// <summary>
    /// One entry of a generalized anisotropic strength function: a weakness orientation (dip and
    /// dip direction) or a surface, the bedding material and the mapping parameters A and B.
    /// </summary>
    public partial class GeneralizedAnisotropicPoint : PropertyChangedRaiser
    {
        protected DynamicProperty<double> _dip;
        protected DynamicProperty<double> _dipDir;
        protected StandardProvider<double> _dipStandardProvider = new StandardProvider<double>();
        protected StandardProvider<double> _dipDirectionStandardProvider = new StandardProvider<double>();

        public GeneralizedAnisotropicPoint()
        {
            restoreDefault();
        }

        /// <summary>Dip, read through the provider chosen by GetCurrentDipProvider.</summary>
        public DynamicProperty<double> Dip
        {
            get { return GetCurrentDipProvider(); }
            set { _dip = value; }
        }

        /// <summary>Dip direction, read through the provider chosen by GetCurrentDipDirProvider.</summary>
        public DynamicProperty<double> DipDir
        {
            get { return GetCurrentDipDirProvider(); }
            set { _dipDir = value; }
        }

        public double A1 { get; set; }

        public double A2 { get; set; }

        public double B1 { get; set; }

        public double B2 { get; set; }

        public string SurfaceID { get; set; }

        public string SurfaceName { get; set; }

        public string MaterialID { get; set; }

        public string MaterialName { get; set; }

        /// <summary>Sets the stored (standard) dip value.</summary>
        public void SetDip(double dip)
        {
            _dipStandardProvider.Value = dip;
        }

        /// <summary>Sets the stored (standard) dip direction value.</summary>
        public void SetDipDirection(double dipDirection)
        {
            _dipDirectionStandardProvider.Value = dipDirection;
        }

        /// <summary>The dip property with its provider set; the base always uses the stored value.</summary>
        protected virtual DynamicProperty<double> GetCurrentDipProvider()
        {
            _dip.UpdatedProvider(_dipStandardProvider);
            return _dip;
        }

        protected virtual DynamicProperty<double> GetCurrentDipDirProvider()
        {
            _dipDir.UpdatedProvider(_dipDirectionStandardProvider);
            return _dipDir;
        }

        /// <summary>Resets to dip 0, dip direction 0, A1 = A2 = 0, B1 = B2 = 90 and no surface or material.</summary>
        public virtual void restoreDefault()
        {
            _dipStandardProvider = new StandardProvider<double>(0);
            _dipDirectionStandardProvider = new StandardProvider<double>(0);
            _dip = NewDipProperty("Dip", _dipStandardProvider);
            _dipDir = NewDipProperty("Dip Direction", _dipDirectionStandardProvider);
            A1 = 0;
            A2 = 0;
            B1 = 90;
            B2 = 90;
            SurfaceID = string.Empty;
            SurfaceName = string.Empty;
            MaterialID = string.Empty;
            MaterialName = string.Empty;
        }

        public virtual GeneralizedAnisotropicPoint clone()
        {
            GeneralizedAnisotropicPoint copy = new GeneralizedAnisotropicPoint();
            copy._dipStandardProvider = new StandardProvider<double>(_dipStandardProvider.Value);
            copy._dipDirectionStandardProvider = new StandardProvider<double>(_dipDirectionStandardProvider.Value);
            copy.A1 = A1;
            copy.A2 = A2;
            copy.B1 = B1;
            copy.B2 = B2;
            copy.SurfaceID = SurfaceID;
            copy.SurfaceName = SurfaceName;
            copy.MaterialID = MaterialID;
            copy.MaterialName = MaterialName;
            return copy;
        }

        public virtual void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            if (xStageFactors == null)
            {
                return;
            }
            _dipStandardProvider.Value = xStageFactors.Item("Dip", _dipStandardProvider.Value);
            _dipDirectionStandardProvider.Value = xStageFactors.Item("DipDir", _dipDirectionStandardProvider.Value);
            A1 = xStageFactors.Item("A1", A1);
            A2 = xStageFactors.Item("A2", A2);
            B1 = xStageFactors.Item("B1", B1);
            B2 = xStageFactors.Item("B2", B2);
            SurfaceID = xStageFactors.Item("SurfaceID", SurfaceID);
            SurfaceName = xStageFactors.Item("SurfaceName", SurfaceName);
            MaterialID = xStageFactors.Item("MaterialID", MaterialID);
            MaterialName = xStageFactors.Item("MaterialName", MaterialName);
        }

        public virtual XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            xStageFactors.Item("Dip", _dipStandardProvider.Value);
            xStageFactors.Item("DipDir", _dipDirectionStandardProvider.Value);
            xStageFactors.Item("A1", A1);
            xStageFactors.Item("A2", A2);
            xStageFactors.Item("B1", B1);
            xStageFactors.Item("B2", B2);
            xStageFactors.Item("SurfaceID", SurfaceID);
            xStageFactors.Item("SurfaceName", SurfaceName);
            xStageFactors.Item("MaterialID", MaterialID);
            xStageFactors.Item("MaterialName", MaterialName);
            return xStageFactors;
        }

        /// <summary>Dip angles carry no units, so nothing changes.</summary>
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
        }

        private static DynamicProperty<double> NewDipProperty(string name, StandardProvider<double> provider)
        {
            DynamicProperty<double> property = new DynamicProperty<double>();
            property.metaData = new List<MetaData>
            {
                new DescriptionMeta { name = name },
                new BlockModelParamExistsMeta { disabled = false, blockModelParamExists = disabled => false },
                new UseBlockModelParamMeta { useBlockModelParam = false },
            };
            property.UpdatedProvider(provider);
            return property;
        }
    }
}
