/*
 * Lets a material's strength follow a user-defined cohesion/friction-angle function, which it
 * picks from the project's function library by UUID and keeps only as that ID.
 * CPhiStrengthFunction holds the function itself, a named table of CPhiPoints rows that each pair
 * a normal stress with a cohesion and a phi value. XML output nests in the same way: the strength
 * writes the selected ID, the function writes UUID, Name, a point count and one child element per
 * point, and each point writes its three doubles. Unit conversion passes from the function to
 * every point, where Normal and Cohesion are converted as pressures and Phi is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using RFC;
namespace Slide3
{
    public class CPhiStrength : strength
    {
        /// <summary>
        /// UUID of the chosen CPhiStrengthFunction; an empty string means no function has been
        /// chosen yet.
        /// </summary>
        private string _selectedFunctionID;

        public CPhiStrength(MaterialData m)
            : base(m)
        {
            _selectedFunctionID = string.Empty;
        }
        /// <summary>
        /// Copies only the selected ID; state held by the base strength class is not touched here.
        /// </summary>
        public void copyFrom(CPhiStrength temp)
        {
            this._selectedFunctionID = temp._selectedFunctionID;
        }
        [ResettingProperty]
        public string SelectedFunctionID
        {
            get { return _selectedFunctionID; }
            set {
                // The equality check keeps PropertyChanged from firing when the same ID is
                // assigned again.
                if (_selectedFunctionID != value)
                {
                    _selectedFunctionID = value;
                    RaisePropertyChanged("SelectedFunctionID");
                }                
            }
        }

        /// <summary>
        /// The combo shows each function's Name, and choosing one writes that function's UUID into
        /// SelectedFunctionID, linking the list to the stored ID.
        /// </summary>
        [DisplayProperty("C/Phi Function", "ProjCPhiFunctions")]
        [ListComboProperty(typeof(CPhiStrengthFunction), "Name", "SelectedFunctionID", "UUID")]
        [SubDialogProperty]
        public List<CPhiStrengthFunction> ProjCPhiFunctions
        {
            get
            {
                // ToList builds a new list on every read, so changes to the returned list do not
                // reach the library.
                return ((material.StagedProject as SlideProject).functionLibrary.CPhiFunctions).ToList();
            }
            // Assignments have no effect; the getter always reads from the project's library.
            set
            {

            }
        }

        public override string Formula
        {
            get { return @"\tau = f\left(c_{1},\phi_{1},\sigma_{n1},c_{2},\phi_{2},\sigma_{n2},...\right)"; }
        }

        public override strength internal_clone(MaterialData m)
        {
            // Goes through the property setter, so a non-empty ID raises PropertyChanged on the
            // new instance bound to material m.
            return new CPhiStrength(m) { SelectedFunctionID = SelectedFunctionID };
        }
        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            // Clears the field directly after the base reset, so no PropertyChanged is raised for
            // the selection.
            _selectedFunctionID = string.Empty;
        }
        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);

            // Writes the strength type label next to the base properties so the saved element
            // records which strength model it holds.
            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.C_PHI_FUNCTION));
            xStrength.Item("SelectedFunctionID", SelectedFunctionID);

            return xStrength;
        }
        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            // The current ID is passed as the fallback value for a missing SelectedFunctionID
            // item.
            _selectedFunctionID = xStrength.Item("SelectedFunctionID", _selectedFunctionID);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject proj1 = proj as SlideProject;

            RFCPropertyTree tree = new RFCPropertyTree(this);

            // When proj is not a SlideProject, the tree is returned with no nodes added.
            if (proj1 != null)
            {
                int idxRoot = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.DURING_COMPUTATION);

                        tree.AddNodeAsChild(idxRoot, "ProjCPhiFunctions", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.DURING_COMPUTATION));
                        tree.AddNodeAsChild(idxRoot, "isTensile", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.DURING_COMPUTATION));

                        // The tree reflects isTensile at the moment it is built; TensileStrength
                        // appears only when it is true.
                        if (isTensile)
                        {
                            tree.AddNodeAsChild(idxRoot, "TensileStrength");
                        }
            }
            return tree;
        }
    }


    public class CPhiStrengthFunction : FunctionData, IXMLConvertible, IImportableProperty, IUnitConvertable
    {
        /// <summary>
        /// Each new function gets a freshly generated GUID as its UUID.
        /// </summary>
        public CPhiStrengthFunction() : this(Guid.NewGuid().ToString())
        {
        }

        public CPhiStrengthFunction(string uuid)
        {
            UUID = uuid;
            // Sets up the ten default points and the empty AllowedEntries list.
            restoreDefault();
        }

        /// <summary>
        /// Runs the default constructor first (new GUID, default points), then copyProperties
        /// overwrites UUID, Name and points, so the copy ends up with the same UUID as other.
        /// </summary>
        public  CPhiStrengthFunction(CPhiStrengthFunction other):this(){

            copyProperties(other);
        }

        private DelayedObservableCollection<CPhiPoints> _dataPoints;
        public DelayedObservableCollection<CPhiPoints> DataPoints
        {
            get { return _dataPoints; }
            set { _dataPoints = value; RaisePropertyChanged("DataPoints"); }
        }


        List<string> _allowedEntries = null;

        public List<string> AllowedEntries
        {
            get
            {
                // Every read clears the list and rebuilds it with the display names of Normal,
                // Cohesion and Phi in that order, so the contents of a list given to the setter
                // last only until the next read.
                _allowedEntries.Clear();
                _allowedEntries.AddDisplayNameToList(typeof(CPhiPoints),"Normal");
                _allowedEntries.AddDisplayNameToList(typeof(CPhiPoints), "Cohesion");
                _allowedEntries.AddDisplayNameToList(typeof(CPhiPoints), "Phi");
                return _allowedEntries;
            }
            set
            {
                _allowedEntries = value;
            }
        }

        public string DisplayNameOfType
        {
            get {
                return "C/Phi Function";
            }
        }

        public override FunctionData clone()
        {
            FunctionData data = new CPhiStrengthFunction(this);
            return data;
        }

        public override void copyProperties(FunctionData to_copy)
        {
            // Arguments of any other FunctionData type are ignored and leave this object
            // unchanged.
            if (to_copy is CPhiStrengthFunction)
            {
               
                CPhiStrengthFunction temp = to_copy as CPhiStrengthFunction;
                UUID=to_copy.UUID;
                Name = to_copy.Name;
                // Replaces the existing points with clones, so the two functions share no point
                // objects.
                DataPoints.ClearAndAddRange(temp.DataPoints.Select(point => point.clone()));
            }
          
        }
        public void restoreDefault()
        {
            
            _dataPoints = new DelayedObservableCollection<CPhiPoints>();
            
            // Example: yields ten rows with Normal 1 through 10, each with the CPhiPoints defaults
            // Phi 35 and Cohesion 1.
            for (int i = 0; i < 10; i++)
            {
                CPhiPoints p = new CPhiPoints();
                p.Normal = (i + 1);
                _dataPoints.Add(p);
            }
            _allowedEntries = new List<string>();
        }
        public void fromXML(XObjectElement xFunctionDefinitions, XDocumentWithMetadata xDoc)
        {
            // A missing UUID item gets a freshly generated GUID.
            this.UUID = xFunctionDefinitions.Item("UUID", Guid.NewGuid().ToString());
            this.Name = xFunctionDefinitions.Item("Name", this.Name);

            // Discards the current points, including the ten defaults, so a definition with no
            // point elements loads as an empty function; the field is set directly and no
            // PropertyChanged is raised.
            this._dataPoints = new DelayedObservableCollection<CPhiPoints>();
            int dt_count = xFunctionDefinitions.Item("DataPointsCount", 0);

            int i = 0;
            XObjectElement xdata_points = xFunctionDefinitions.ObjectElement("DataPoints");
            // Points are read only when the returned element is not the definitions element
            // itself; otherwise the collection stays empty.
            if (!xdata_points.Equals(xFunctionDefinitions))
            {
                foreach (XObjectElement xdata_point in xdata_points.ObjectElements())
                {
                    CPhiPoints psd = new CPhiPoints();
                    psd.fromXML(xdata_point, xDoc);
                    _dataPoints.Add(psd);
                    i++;
                }

            }
        }
        public XObjectElement toXML(XObjectElement xFunctionDefinitions, XDocumentWithMetadata xDoc)
        {

            xFunctionDefinitions.Item("UUID", UUID);
            xFunctionDefinitions.Item("Name", Name);


            // The count is written as its own element beside the point list.
            xFunctionDefinitions.Add(new XObjectElement("DataPointsCount", typeof(int), DataPoints.Count));

            XObjectElement xdata_points = new XObjectElement("DataPoints", typeof(ObservableCollection<ShearNormalPoints>));


                foreach (CPhiPoints psd in this.DataPoints)
                {
                    // Each point is stored as a one_data_point child carrying the point's runtime
                    // type.
                    XObjectElement xpsd = new XObjectElement("one_data_point", psd.GetType());
                    psd.toXML(xpsd, xDoc);
                    xdata_points.Add(xpsd);
                
            }
            xFunctionDefinitions.Add(xdata_points);


            return xFunctionDefinitions;
        }

        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // Converts every point in place.
            foreach (var point in _dataPoints)
            {
                point.ConvertToUnit(oldUnit, newUnit);
            }
        }
    }

    public class CPhiPoints : PropertyChangedRaiser,IXMLConvertible,RFC.IO.CSV.IExportablePoint
    {
        [ImportExportProperty(null, "Normal")]
        [DisplayName("cpp : Normal (%u) : %pressure")]
        public double Normal { get; set; }


        [ImportExportProperty(null, "Phi")]
        [DisplayName("Phi (°)")]
        public double Phi { get; set; }


        [ImportExportProperty(null, "Cohesion")]
        [DisplayName("cpp : Cohesion (%u) : %pressure")]
        public double Cohesion { get; set; }

        public CPhiPoints()
        {
            restoreDefault();
        }

        public CPhiPoints clone()
        {
            // Copies only the three values; the clone starts with no change listeners.
            return new CPhiPoints() { Normal = this.Normal, Phi = this.Phi, Cohesion = this.Cohesion };
        }

        public void restoreDefault()
        {
            // These defaults also become each point's value wherever fromXML finds an item
            // missing.
            Normal = 1.0;
            Phi = 35.0;
            Cohesion= 1.0;
        }
        public void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            // Each current value is passed as the fallback for a missing item.
            this.Normal = xStageFactors.Item("Normal", Normal);
            this.Phi = xStageFactors.Item("Phi", Phi);
            this.Cohesion= xStageFactors.Item("Cohesion", Cohesion);
        }
        public XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            xStageFactors.Item("Normal", this.Normal);
            xStageFactors.Item("Phi", this.Phi);
            xStageFactors.Item("Cohesion", this.Cohesion);

            return xStageFactors;
        }

        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {

            //These fields are pressure
            Normal= Units.SpecialConversions(Normal, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
            Cohesion = Units.SpecialConversions(Cohesion, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
        }

        /// <summary>
        /// Base name used when the points are exported to a CSV file.
        /// </summary>
        public string GetExportFileName()
        {
            return "c_phi_function_file";
        }

        public RFCPropertyTree buildTree()
        {
            // Lists Normal, Phi and Cohesion in that order, which differs from the AllowedEntries
            // order.
            RFCPropertyTree tree = new RFCPropertyTree("CPhiPoints");

            tree.AddNodeToRoot("Normal");
            tree.AddNodeToRoot("Phi");
            tree.AddNodeToRoot("Cohesion");
            return tree;
        }

    }

}
