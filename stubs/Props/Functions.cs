// Stand-in for the framework's function library (namespace RFC): tabulated functions such as discrete strength and user-defined support.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using RFC.PropertyDefinitions;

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
            set { _uuid = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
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
    }

    /// <summary>
    /// Strength values given at scattered points and interpolated between them.
    /// </summary>
    public partial class DiscreteFunctionStrengthFunction : FunctionData
    {
        /// <summary>Which strength values the points carry.</summary>
        public enum eDiscreteFunctionType
        {
            COHESION_PHI,
            MOHR_COULOMB = COHESION_PHI,
            UCS,
            COHESION = UCS,
            HOEK_BROWN,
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
            DataPoints = new DelayedObservableCollection<DiscreteFunctionPoints>();
            foreach (DiscreteFunctionPoints p in other.DataPoints)
            {
                DataPoints.Add(p.clone());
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
        }

        public virtual XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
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
