/*
 * Stores the settings of a bolt of type RSPILE: batter and ground-slope modifiers, where batter
 * values come from, a soil displacement limit, the linked RSPile file with its selected pile,
 * version and analysis mode, and material assignments. Setters raise change notifications only on
 * real changes, except Length, which always raises. restoreDefaults fills the settings, copyFrom
 * copies them from another RSPileBolt, and toXML/fromXML persist them using enum file labels and a
 * numbered list for the assignments. buildTree shows dependent nodes only while their controlling
 * flag is on. VerifyAndSetFileName relinks a moved RSPile file found next to the project document.
 */
using RFC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Slide3
{
    public class RSPileBolt : Bolt
    {

        private bool _applyBatter;
        private RSPileValuesLocation _valuesLocation;
        /// <summary>
        /// Starts true, so a newly constructed bolt already reports the Maximum displacement type.
        /// </summary>
        private bool _useMaximumSoilDisplacement = true;
        private double _maximumSoilDisplacement;
        private string _rspileFileName;
        private string _rspileSelectedPileID;
        private double _rspileFileVersion;
        private eRSPileAnalysisMode _analysisMode;
        /// <summary>
        /// Null until restoreDefaults or a copy assigns a list. toXML, fromXML and
        /// VerifyAndSetFileName call members on it directly, so one of those must have run first.
        /// </summary>
        private List<int> _rspileMaterialAssignments;
        /// <summary>
        /// Length is not copied, saved, loaded or reset by the methods below.
        /// </summary>
        private double _length;

        /// <summary>
        /// Leaves every field at its language default, with the material list null, until
        /// restoreDefaults or copyFrom runs.
        /// </summary>
        public RSPileBolt()
        { }

        /// <summary>
        /// Copies only when other is itself an RSPileBolt; for any other bolt type, the new object
        /// keeps its field defaults.
        /// </summary>
        public RSPileBolt(Bolt other)
        {
            copyFrom(other);
        }

        public override BoltType BoltType
        {
            get
            {
                return BoltType.RSPILE;
            }
        }

        /// <summary>
        /// Copies through the setters, so changes are announced. The material list setter takes its
        /// own copy, which leaves the two bolts with separate lists. Length, CommonType and
        /// ShortCommonType are not copied here.
        /// </summary>
        public override void copyFrom(Bolt temp)
        {
            if (temp != null && temp is RSPileBolt)
            {
                RSPileBolt other = temp as RSPileBolt;

                this.ValuesLocation = other.ValuesLocation;
                this.ApplyBatter = other.ApplyBatter;
                this.UseMaximumSoilDisplacement = other.UseMaximumSoilDisplacement;
                this.MaximumSoilDisplacement = other.MaximumSoilDisplacement;
                this.RSPileFileName = other.RSPileFileName;
                this.RSPileMaterialAssignments = other.RSPileMaterialAssignments;
                this.RSPileSelectedPileID = other.RSPileSelectedPileID;
                this.RSPileFileVersion = other.RSPileFileVersion;
                this.AnalysisMode = other.AnalysisMode;
            }
        }

        /// <summary>
        /// Decides whether buildTree shows the ValuesLocation node under the batter group.
        /// </summary>
        [DisplayProperty("Apply Batter and Ground Slope Modifiers", "ApplyBatter"),ResettingProperty()]
        public bool ApplyBatter
        {
            get
            {
                return _applyBatter;
            }
            set
            {
                if (_applyBatter != value)
                {
                    _applyBatter = value;
                    RaisePropertyChanged("ApplyBatter");
                }
            }
        }

        [DisplayProperty("Values From", "ValuesLocation"), SearchableProperty(true, true), DisplayName("Batter Values Location"), ComboProperty(typeof(RSPileValuesLocation))]
        public RSPileValuesLocation ValuesLocation
        {
            get
            {
                return _valuesLocation;
            }
            set
            {
                if (_valuesLocation != value)
                {
                    RSPileValuesLocation lo = _valuesLocation;
                    _valuesLocation = value;
                    // This overload receives the old value before the new one.
                    RaisePropertyChanged("ValuesLocation", lo, value,null);
                }
            }
        }

        /// <summary>
        /// Controls both the SoilDisplacementType text and whether buildTree shows
        /// MaximumSoilDisplacement.
        /// </summary>
        [DisplayProperty("Use Maximum Soil Displacement", "UseMaximumSoilDisplacement"), ResettingProperty()]
        public bool UseMaximumSoilDisplacement
        {
            get
            {
                return _useMaximumSoilDisplacement;
            }
            set
            {
                if (_useMaximumSoilDisplacement != value)
                {
                    bool old = _useMaximumSoilDisplacement;
                    _useMaximumSoilDisplacement = value;
                    RaisePropertyChanged("UseMaximumSoilDisplacement",old,value,null);
                }
            }
        }

        /// <summary>
        /// Held in the current unit system. restoreDefaults converts 25 into it, and ConvertToUnit
        /// rescales it when units change.
        /// </summary>
        [DisplayProperty("Maximum Displacement", "(0,inf)", Unit.UnitType.CM_SMALL, "MaximumSoilDisplacement"), SearchableProperty(true, true), DisplayName("Maximum Displacement")]
        public double MaximumSoilDisplacement
        {
            get
            {
                return _maximumSoilDisplacement;
            }
            set
            {
                if (_maximumSoilDisplacement != value)
                {
                    double old = _maximumSoilDisplacement;
                    _maximumSoilDisplacement = value;
                    RaisePropertyChanged("MaximumSoilDisplacement", old, value, null);
                }
            }
        }

        public string RSPileFileName
        {
            get
            {
                return _rspileFileName;
            }
            set
            {
                if (_rspileFileName != value)
                {
                    string old = _rspileFileName;
                    _rspileFileName = value;
                    RaisePropertyChanged("RSPileFileName", old, value, null);
                }
            }
        }

        public string RSPileSelectedPileID
        {
            get
            {
                return _rspileSelectedPileID;
            }
            set
            {
                if (_rspileSelectedPileID != value)
                {
                    string old = _rspileSelectedPileID;
                    _rspileSelectedPileID = value;
                    RaisePropertyChanged("RSPileSelectedPileID", old, value, null);
                }
            }
        }

        public double RSPileFileVersion
        {
            get
            {
                return _rspileFileVersion;
            }
            set
            {
                if (_rspileFileVersion != value)
                {
                    double old = _rspileFileVersion;
                    _rspileFileVersion = value;
                    RaisePropertyChanged("RSPileFileVersion", old, value, null);
                }
            }
        }

        public eRSPileAnalysisMode AnalysisMode
        {
            get
            {
                return _analysisMode;
            }
            set
            {
                if (_analysisMode != value)
                {
                    eRSPileAnalysisMode old = _analysisMode;
                    _analysisMode = value;
                    RaisePropertyChanged("AnalysisMode", old, value, null);
                }
            }
        }

        /// <summary>
        /// The getter hands out the internal list, so edits made through it raise no change.
        /// Assigning a list stores a copy, and assigning the instance already held does nothing.
        /// </summary>
        public List<int> RSPileMaterialAssignments
        {
            get
            {
                return _rspileMaterialAssignments;
            }
            set
            {
                // This is a reference comparison, so a different list with equal contents still
                // counts as a change and is copied.
                if ((_rspileMaterialAssignments != value))
                {
                    if (value != null)
                    {
                        _rspileMaterialAssignments = new List<int>(value);
                    }
                    else
                    {
                        _rspileMaterialAssignments = value;
                    }
                    RaisePropertyChanged("RSPileMaterialAssignments");
                }
            }
        }

        /// <summary>
        /// Read-only text derived from UseMaximumSoilDisplacement: true gives "Maximum" and false
        /// gives "Ultimate". It raises no change of its own, so listeners must follow
        /// UseMaximumSoilDisplacement.
        /// </summary>
        [SearchableProperty(true, true), DisplayProperty("Soil Displacement Type", "SoilDisplacementType"), DisplayName("Soil Displacement Type")]
        public string SoilDisplacementType
        {
            get
            {
                return this.UseMaximumSoilDisplacement ? "Maximum" : "Ultimate";
            }
        }

        /// <summary>
        /// Raises a change on every assignment, even when the value is the same.
        /// </summary>
        public double Length
        {
            get { return _length; }
            set
            {
                _length = value;
                RaisePropertyChanged("Length");
            }
        }

        public override Bolt clone()
        {
            return new RSPileBolt(this);
        }

        /// <summary>
        /// Sets each persisted setting through its setter. The 25.0 maximum displacement goes
        /// through the units object's very-small-length conversion before it is stored. The empty
        /// file name is the case VerifyAndSetFileName skips.
        /// </summary>
        public override void restoreDefaults(RFC.Units units)
        {
            this.ApplyBatter = true;
            this.ValuesLocation = RSPileValuesLocation.CALCULATE_SLIDE3;
            this.UseMaximumSoilDisplacement = true;
            this.MaximumSoilDisplacement = units.convert_very_small_length(25.0, 4);
            this.RSPileFileName = string.Empty;
            this.RSPileFileVersion = -1;
            this.RSPileSelectedPileID = string.Empty;
            this.AnalysisMode = eRSPileAnalysisMode.RSPILE_ANALYSIS_AXIAL;
            this.RSPileMaterialAssignments = new List<int>();
            this.CommonType = string.Empty;
            this.ShortCommonType = string.Empty;
        }

        /// <summary>
        /// Writes the bolt type label first, enums as file labels through EnumViewConverter, and
        /// fields directly rather than through properties. The material count is always written,
        /// but the list element only when the list is non-empty. Example: [3,5] writes count 2,
        /// MaterialAssignment0=3 and MaterialAssignment1=5.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            xBoltData.Item("BoltTypeName", EnumViewConverter.GetEnumFileLabel(BoltType.RSPILE));
            xBoltData.Item("ValuesLocation", EnumViewConverter.GetEnumFileLabel(this._valuesLocation));
            xBoltData.Item("UseMaximumSoilDisplacement", this._useMaximumSoilDisplacement);
            xBoltData.Item("MaximumSoilDisplacement", this._maximumSoilDisplacement);
            xBoltData.Item("RSPileFileName", this._rspileFileName);
            xBoltData.Item("ApplyBatter", this._applyBatter);
            xBoltData.Item("RSPileFileVersion", this._rspileFileVersion);
            xBoltData.Item("RSPileSelectedPileID", this._rspileSelectedPileID);
            xBoltData.Item("AnalysisMode", EnumViewConverter.GetEnumFileLabel(_analysisMode));

            xBoltData.Item("MaterialAssignmentsCount", this._rspileMaterialAssignments.Count);
            if (this._rspileMaterialAssignments.Count > 0)
            {
                XObjectElement MaterialAssignmentsList = new XObjectElement("MaterialAssignmentsList", typeof(List<int>));
                for (int i = 0; i < this._rspileMaterialAssignments.Count; ++i)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("MaterialAssignment{0}", i);
                    MaterialAssignmentsList.Item(sb.ToString(), this._rspileMaterialAssignments[i]);
                }
                xBoltData.Add(MaterialAssignmentsList);
            }

            return xBoltData;
        }

        /// <summary>
        /// Reads each setting back through its setter, passing the current value with each key.
        /// Enum fields are read as labels and mapped back with EnumViewConverter. BoltTypeName is
        /// written by toXML but not read here.
        /// </summary>
        public override void fromXML(XObjectElement xBoltData, XDocumentWithMetadata xDoc)
        {
            string s = xBoltData.Item("ValuesLocation", EnumViewConverter.GetEnumFileLabel(this.ValuesLocation));
            this.ValuesLocation = (RSPileValuesLocation)EnumViewConverter.GetEnumValueFromFileLabel(typeof(RSPileValuesLocation), s);
            this.UseMaximumSoilDisplacement = xBoltData.Item("UseMaximumSoilDisplacement", this._useMaximumSoilDisplacement);
            this.MaximumSoilDisplacement = xBoltData.Item("MaximumSoilDisplacement", this._maximumSoilDisplacement);
            this.RSPileFileName = xBoltData.Item("RSPileFileName", this._rspileFileName);
            this.ApplyBatter = xBoltData.Item("ApplyBatter", this._applyBatter);
            this.RSPileFileVersion = xBoltData.Item("RSPileFileVersion", this._rspileFileVersion);
            this.RSPileSelectedPileID = xBoltData.Item("RSPileSelectedPileID", this._rspileSelectedPileID);
            s = xBoltData.Item("AnalysisMode", EnumViewConverter.GetEnumFileLabel(_analysisMode));
            AnalysisMode = (eRSPileAnalysisMode)EnumViewConverter.GetEnumValueFromFileLabel(typeof(eRSPileAnalysisMode), s);

            // The stored count drives the loop, so the names MaterialAssignment0 to count-1 must
            // match what toXML wrote. The list is cleared only when the list element exists;
            // without it, as toXML leaves an empty list, the current assignments stay. Entries are
            // added directly, so no change is raised for the list.
            int previous_assignments_count = xBoltData.Item("MaterialAssignmentsCount", 0);
            XObjectElement MaterialAssignmentsList = xBoltData.ObjectElement("MaterialAssignmentsList");
            if (MaterialAssignmentsList != null)
            {
                this._rspileMaterialAssignments.Clear();

                for (int i = 0; i < previous_assignments_count; ++i)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("MaterialAssignment{0}", i);
                    int def_val = MaterialAssignmentsList.Item(sb.ToString(), 0);
                    this._rspileMaterialAssignments.Add(def_val);
                }
            }
        }

        /// <summary>
        /// Rescales the maximum displacement as a CM_SMALL quantity after the base conversion; the
        /// setter then announces the change if the value moved.
        /// </summary>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            base.ConvertToUnit(oldUnit, newUnit);
            MaximumSoilDisplacement = Units.SpecialConversions(_maximumSoilDisplacement,
                oldUnit, newUnit, Unit.UnitType.CM_SMALL, 3);
        }

        /// <summary>
        /// Adds two groups after the base tree. Nodes are chosen from the flag values at build
        /// time, so a tree built earlier does not reflect later toggles of ApplyBatter or
        /// UseMaximumSoilDisplacement.
        /// </summary>
        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree ptree = base.buildTree(proj);

            int batterNode = ptree.AddNodeToRoot("Batter and Ground Slope Modifiers");
            ptree.AddNodeAsChild(batterNode, "ApplyBatter");
            if (ApplyBatter)
            {
                ptree.AddNodeAsChild(batterNode, "ValuesLocation");
            }

            int displacementNode = ptree.AddNodeToRoot("Soil Displacement");
            // SoilDisplacementType carries the read-only filter while UseMaximumSoilDisplacement
            // carries its negation, so the two nodes are tied to opposite states of that filter.
            ptree.AddNodeAsChild(displacementNode, "SoilDisplacementType", eRFCPropertyTreeFilters.READ_ONLY);
            ptree.AddNodeAsChild(displacementNode, "UseMaximumSoilDisplacement", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.READ_ONLY));
            if (UseMaximumSoilDisplacement)
            {
                ptree.AddNodeAsChild(displacementNode, "MaximumSoilDisplacement");
            }

            return ptree;
        }

        /// <summary>
        /// Returns the same tree as buildTree; the active flag is not used.
        /// </summary>
        public override RFCPropertyTree buildGeneralTree(IStagedProject proj, bool active)
        {
            return buildTree(proj);
        }

        /// <summary>
        /// If the stored file no longer exists, looks for a file of the same name in the project
        /// document's folder. Example: a missing stored "old\piles.dat" with doc_path
        /// "proj\model.dat" tries "proj\piles.dat". If that exists, it becomes the new name;
        /// otherwise the name is cleared and the assignments emptied. An empty name is left alone.
        /// </summary>
        public void VerifyAndSetFileName(string doc_path)
        {
            if (this.RSPileFileName != string.Empty)
            {
                if (System.IO.File.Exists(this.RSPileFileName) == false)
                {
                    string project_dir = System.IO.Path.GetDirectoryName(doc_path);
                    string fname = System.IO.Path.GetFileName(this.RSPileFileName);
                    // The folder and file name are joined with a literal backslash separator.
                    string potential_name = String.Format(@"{0}\{1}", project_dir, fname);
                    if (System.IO.File.Exists(potential_name) == true)
                    {
                        this.RSPileFileName = potential_name;
                    }
                    else
                    {
                        this.RSPileFileName = string.Empty;
                        // Clears the list in place, bypassing the RSPileMaterialAssignments
                        // setter, so no change is raised for it.
                        this._rspileMaterialAssignments.Clear();
                    }
                }
            }
        }
    }
}
