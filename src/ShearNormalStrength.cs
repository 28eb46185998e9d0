/*
 * Defines a strength model whose shear strength comes from a user-entered shear/normal curve,
 * together with the curve and point types it refers to. ShearNormalStrength stores only the UUID
 * of a ShearNormalStrengthFunction. It lists the project's function library so the property
 * editor's combo box can write the chosen UUID into SelectedFunctionID. Each
 * ShearNormalStrengthFunction owns an observable collection of ShearNormalPoints, each holding a
 * normal and a shear stress. The function handles copying, XML round-trips and pressure unit
 * conversion by handing each step down to its points.
 */
using System;
using System.Linq;
using EntityOperators;
using RFC;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Slide3
{
    public class ShearNormalStrength : strength
    {
        #region fields

        /// <summary>
        /// An empty string means no function is selected; the constructor and restoreDefaults both
        /// start from it.
        /// </summary>
        private string _selectedFunctionID;

        #endregion fields

        #region constructor / copy

        public ShearNormalStrength(MaterialData m)
            : base(m)
        {
            _selectedFunctionID = string.Empty;
        }

        /// <summary>
        /// Goes through the setter, so a change event is raised when the ID differs.
        /// </summary>
        public void copyFrom(ShearNormalStrength temp)
        {
            this.SelectedFunctionID = temp.SelectedFunctionID;
        }

        /// <summary>
        /// Only the ID is copied; the clone refers to the same library function, not to a copy of
        /// its points.
        /// </summary>
        public override strength internal_clone(MaterialData m)
        {
            return new ShearNormalStrength(m)
            {
                SelectedFunctionID = this.SelectedFunctionID
            };
        }

        /// <summary>
        /// Clears the selection by writing the field directly, so no change notification is raised.
        /// </summary>
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            _selectedFunctionID = String.Empty;
        }

        #endregion constructor / copy

        #region interface implement
        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.SHEAR_NORMAL_FUNCTION));
            xStrength.Item("SelectedFunctionID", SelectedFunctionID);

            return xStrength;
        }

        /// <summary>
        /// The current ID is the fallback when the key is missing; the field is written directly,
        /// without notification.
        /// </summary>
        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            _selectedFunctionID = xStrength.Item("SelectedFunctionID", _selectedFunctionID);
        }

        /// <summary>
        /// Shows the function selector and isTensile as editable. TensileStrength appears only if
        /// isTensile is on when the tree is built, and a project that is not a SlideProject gets an
        /// empty tree.
        /// </summary>
        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject slideProj = proj as SlideProject;
            RFCPropertyTree tree = new RFCPropertyTree(this);
            if (slideProj != null)
            {
                int tenProp = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.READONLY);
                int shNPoke = tree.AddNodeAsChild(tenProp, "ProjShearFunctions", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.READONLY));
                int isTensile = tree.AddNodeAsChild(tenProp, "isTensile", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.READONLY));
                if (this.isTensile)
                    tree.AddNodeAsChild(tenProp, "TensileStrength");
            }
            return tree;
        }

        #endregion interface implement

        #region Properties

        /// <summary>
        /// The GUID ID of the selected function for this Strength.
        /// </summary>
        [ResettingProperty]
        public string SelectedFunctionID
        {
            get { return _selectedFunctionID; }
            set
            {
                // Raises a change only for a different string, and passes no old or new value with
                // it.
                if (_selectedFunctionID != value)
                {
                    _selectedFunctionID = value;
                    RaisePropertyChanged("SelectedFunctionID");
                }
            }
        }

        /// <summary>
        /// The function selector of this Strength.
        /// Contains a list of all available shear/normal functions.
        /// </summary>
        [DisplayProperty("Shear/Normal Function", "ProjShearFunctions"),
         ListComboProperty(typeof(ShearNormalStrengthFunction), "Name", "SelectedFunctionID", "UUID"),
         SubDialogProperty]
        public List<ShearNormalStrengthFunction> ProjShearFunctions
        {
            get
            {
                // Each read returns a fresh list copy of the library, so adding to or removing
                // from the returned list does not change the library, and the setter discards
                // assignments. The material's project is taken to be a SlideProject.
                SlideProject proj = material.StagedProject as SlideProject;
                return proj.functionLibrary.ShearNormalFunctions.ToList();
            }
            set
            {
                //Do Nothing
            }
        }

        #endregion Properties

        public override string Formula => """
            \tau = func\left(\tau_{1},\sigma_{n1},\tau_{2},\sigma_{n2},...\right)
            """;
    }

    /// <summary>
    /// Shear/Normal Strength Functions, with normal Values on x Axis.
    /// </summary>    
    public class ShearNormalStrengthFunction : FunctionData, IXMLConvertible, IImportableProperty, IUnitConvertable
    {
        /// <summary>
        /// Points in entry order; fromXML starts from an empty collection and appends in file
        /// order.
        /// </summary>
        private DelayedObservableCollection<ShearNormalPoints> _dataPoints;
        /// <summary>
        /// Reused list instance that the AllowedEntries getter refills on every read.
        /// </summary>
        private List<string> _allowedEntries;

        #region constructor / copy

        /// <summary>
        /// Each new function gets a fresh GUID as its UUID.
        /// </summary>
        public ShearNormalStrengthFunction() : this(Guid.NewGuid().ToString()) { }

        public ShearNormalStrengthFunction(string uuid)
        {
            UUID = uuid;
            restoreDefault();
        }

        /// <summary>
        /// Starts with a fresh GUID and default points, then copyProperties overwrites UUID, Name
        /// and points, so the copy carries the same UUID as other.
        /// </summary>
        public ShearNormalStrengthFunction(ShearNormalStrengthFunction other)
            : this()
        {
            copyProperties(other);
        }

        #endregion constructor / copy

        #region properties

        public DelayedObservableCollection<ShearNormalPoints> DataPoints
        {
            get { return _dataPoints; }
            set
            {
                if (_dataPoints != value)
                {
                    _dataPoints = value;
                    RaisePropertyChanged("DataPoints");
                }
            }
        }

        public List<string> AllowedEntries
        {
            get
            {
                // Cleared and refilled on each read with the display names of Normal and Shear, so
                // entries added to the returned list are lost at the next read.
                _allowedEntries.Clear();
                _allowedEntries.AddDisplayNameToList(typeof(ShearNormalPoints), "Normal");
                _allowedEntries.AddDisplayNameToList(typeof(ShearNormalPoints), "Shear");
                return _allowedEntries;
            }
            set { _allowedEntries = value; }
        }

        #endregion properties

        public string DisplayNameOfType
        {
            get { return "Shear/Normal Function"; }
        }

        #region interface implements

        /// <summary>
        /// The clone shares UUID and Name with this function but has its own point objects.
        /// </summary>
        public override FunctionData clone()
        {
            var to_ret = new ShearNormalStrengthFunction(this);
            return to_ret;
        }

        public override void copyProperties(FunctionData to_copy)
        {
            // Input of any other FunctionData type is ignored without error. The existing
            // DataPoints instance is kept and refilled with clones, so no point object is shared
            // with the source.
            var temp = to_copy as ShearNormalStrengthFunction;
            if (temp != null)
            {
                UUID = to_copy.UUID;
                Name = to_copy.Name;
                DataPoints.ClearAndAddRange(temp.DataPoints.Select(point => point.clone()));
            }
        }

        public void restoreDefault()
        {
            // Seeds the collection through CreateInstances with a count of 5; the
            // ShearNormalPoints constructor sets each point to (0, 0).
            _dataPoints = new DelayedObservableCollection<ShearNormalPoints>(IEnumerableExtension.CreateInstances<ShearNormalPoints>(5));
            _allowedEntries = new List<string>();
        }

        public void fromXML(XObjectElement xFunctionDefinitions, XDocumentWithMetadata xDoc)
        {
            // A missing UUID gets a fresh GUID, and a missing Name keeps the current one.
            UUID = xFunctionDefinitions.Item("UUID", Guid.NewGuid().ToString());
            Name = xFunctionDefinitions.Item("Name", Name);
            // The field is replaced directly, so no DataPoints change event fires for the new
            // collection.
            _dataPoints = new DelayedObservableCollection<ShearNormalPoints>();
            int pointCount = xFunctionDefinitions.Item("DataPointsCount", 0);

            int i = 0;
            XObjectElement xscFunctionDefPoints = xFunctionDefinitions.ObjectElement("DataPoints");
            // The Equals check skips reading points when the lookup for DataPoints gives back the
            // parent element itself.
            if (!xscFunctionDefPoints.Equals(xFunctionDefinitions))
            {
                foreach (XObjectElement point in xscFunctionDefPoints.ObjectElements())
                {
                    ShearNormalPoints pnt = new ShearNormalPoints();
                    pnt.fromXML(point, xDoc);
                    DataPoints.Add(pnt);
                    i++;
                }
            }
        }

        public XObjectElement toXML(XObjectElement xFunctionDefinitions, XDocumentWithMetadata xDoc)
        {
            xFunctionDefinitions.Item("UUID", UUID);
            xFunctionDefinitions.Item("Name", Name);

            // Writes the count, then each point as a one_data_point child of a DataPoints element
            // in collection order; fromXML reads these children back in the same order.
            xFunctionDefinitions.Add(new XObjectElement("DataPointsCount", typeof(int), DataPoints.Count));
            var DataPointsElement = new XObjectElement("DataPoints", typeof(System.Collections.ObjectModel.ObservableCollection<ShearNormalPoints>));
            foreach (ShearNormalPoints ShNPoke in DataPoints)
            {
                DataPointsElement.Add(ShNPoke.toXML(new XObjectElement("one_data_point", ShNPoke.GetType()), xDoc));
            }
            xFunctionDefinitions.Add(DataPointsElement);
            return xFunctionDefinitions;
        }

        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // Both coordinates of every point are pressures and are converted in place.
            foreach (ShearNormalPoints point in _dataPoints)
            {
                point.ConvertToUnit(oldUnit, newUnit);
            }
        }
        #endregion interface implements
    }

    /// <summary>
    /// ShearNormalPoints is a Container for Shear/Normal Strength Function points.
    /// </summary>
    public class ShearNormalPoints : PropertyChangedRaiser, IXMLConvertible, RFC.IO.CSV.IExportablePoint
    {
        #region fields

        /// <summary>
        /// The Normal axis coordinate of this point.
        /// </summary>
        [ImportExportProperty("Effective Normal", "Normal"), DisplayName("snp : Effective Normal (%u) : %pressure")]
        public double Normal { get; set; }

        /// <summary>
        /// The Shear axis coordinate of this point.
        /// </summary>
        [ImportExportProperty(null, "Shear"), DisplayName(@"snp : Shear (%u) : %pressure")]
        public double Shear { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Standard constructor.
        /// Restores default to all fields.
        /// </summary>
        public ShearNormalPoints()
        {
            restoreDefault();
        }

        #endregion

        #region interface implements

        public ShearNormalPoints clone()
        {
            // Copies both coordinates into a new point, so edits to the clone do not reach this
            // point.
            var to_ret = new ShearNormalPoints
                  {
                      Normal = this.Normal,
                      Shear = this.Shear
                  };

            return to_ret;
        }

        /// <summary>
        /// This ShearNormalPoints is defaultized
        /// </summary>
        public void restoreDefault()
        {
            Normal = 0.0;
            Shear = 0.0;
        }

        /// <summary>
        /// Extracts this ShearNormalPoints' values from an XObjectElement.
        /// </summary>
        /// <param name="xStageFactors">This ShearNormalPoints' XObjectElement.</param>
        public void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            // The current values act as fallbacks for missing keys.
            Normal = xStageFactors.Item("Normal", Normal);
            Shear = xStageFactors.Item("Shear", Shear);
        }

        /// <summary>
        /// Dumps this ShearNormalPoints' values to an XObjectElement.
        /// </summary>
        /// <param name="xStageFactors">This ShearNormalPoints' XObjectElement.</param>
        public XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            xStageFactors.Item("Normal", Normal);
            xStageFactors.Item("Shear", Shear);

            return xStageFactors;
        }

        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            Normal = Units.SpecialConversions(Normal, oldUnit, newUnit, Unit.UnitType.PRESSURE);
            Shear = Units.SpecialConversions(Shear, oldUnit, newUnit, Unit.UnitType.PRESSURE);
        }

        public string GetExportFileName()
        {
            // The same export file name is returned for every point.
            return "shear_normal_function_file";
        }

        public RFCPropertyTree buildTree()
        {
            // Node names must match the Normal and Shear property names.
            RFCPropertyTree tree = new RFCPropertyTree("ShearNormalPoints");
            tree.AddNodeToRoot("Normal");
            tree.AddNodeToRoot("Shear");
            return tree;
        }

        #endregion
    }
}
