// Stand-in for the outside library namespace RFC (project documents): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace RFC
{
    /// <summary>A project that owns a model graph and a property library.</summary>
    public partial interface ICAD3DProject
    {
        CAD3DGraph GeomGraph { get; }

        ReadOnlyObservableCollection<PropertyData> PropertyLibrary { get; }
    }

    /// <summary>A project with construction stages.</summary>
    public partial interface IStagedProject
    {
        IReadOnlyObservableCollection<Stage> Stages { get; }

        /// <summary>True when the project has a single implicit stage.</summary>
        bool IsStageImplicit { get; }

        Units Units { get; }

        event NotifyCollectionChangedEventHandler PreviewStageCollectionChange;
    }

    /// <summary>A project whose properties can be listed and selected.</summary>
    public partial interface IPropertyProject
    {
        event NotifyCollectionChangedEventHandler PropertyLibraryCollectionChanged;

        void SetLastSelectedProperty(PropertyData newDefault);

        PropertyData GetLastSelectedProperty(Type propType);
    }

    /// <summary>A project whose properties may depend on each other.</summary>
    public partial interface IProjectDependency
    {
    }

    /// <summary>A project that checks its external geometry before computing.</summary>
    public partial interface IExternalValidatedProject
    {
        bool ValidateExternalGeometries(out string msg);
    }

    /// <summary>A graph whose nodes carry one property for all stages.</summary>
    public partial interface IPropertyWithoutStage
    {
    }

    /// <summary>The stage list of a project.</summary>
    public class StageCollection : ObservableCollection<Stage>, IReadOnlyObservableCollection<Stage>
    {
    }

    /// <summary>The property library of a project; properties are also looked up by ID.</summary>
    public class PropertyLibraryCollection : ObservableCollection<PropertyData>
    {
        public bool Contains(string id)
        {
            return this.Any(p => p != null && p.ID == id);
        }

        public PropertyData this[string id]
        {
            get { return this.FirstOrDefault(p => p != null && p.ID == id); }
        }
    }

    /// <summary>
    /// A document: location on disk, title, the long-action handler and the undo history.
    /// </summary>
    public partial class Project : PropertyChangedRaiser
    {
        private string _location;
        private string _title;

        public Project(string location, bool tempLoc, ILongActionHandler longActionHandler, string tempTitle = "")
        {
            _location = location;
            IsNewNoLocation = tempLoc;
            LongActionHandler = longActionHandler;
            _title = string.IsNullOrEmpty(tempTitle) ? getDefaultTitle() : tempTitle;
            _lastFileSaveTime = DateTime.Now;
            ActiveOperation = "Idle";
            Units = new Units();
            UndoRedoManager = new UndoRedoManager(this);
        }

        /// <summary>The unit system of the document.</summary>
        public Units Units { get; protected set; }

        /// <summary>Version of the file format the document was last read from or saved in.</summary>
        public double file_saved_version { get; set; }

        public string Location
        {
            get { return _location; }
            set
            {
                if (_location != value)
                {
                    _location = value;
                    IsNewNoLocation = false;
                    RaisePropertyChanged("Location");
                }
            }
        }

        /// <summary>True for a new document that has not been saved yet.</summary>
        public bool IsNewNoLocation { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>The file name of the location without extension, or "Untitled".</summary>
        public string getDefaultTitle()
        {
            if (string.IsNullOrEmpty(_location))
            {
                return "Untitled";
            }
            return Path.GetFileNameWithoutExtension(_location);
        }

        public ILongActionHandler LongActionHandler { get; protected set; }

        protected DateTime _lastFileSaveTime;

        public DateTime LastFileSaveTime
        {
            get { return _lastFileSaveTime; }
            set { _lastFileSaveTime = value; }
        }

        /// <summary>The interactive operation in progress ("Idle" when none).</summary>
        public string ActiveOperation { get; set; }

        /// <summary>When set, edits of a temporary geometry operation are not recorded.</summary>
        public bool DisableUndoRedoForTempGeomOperation { get; set; }

        public UndoRedoManager UndoRedoManager { get; protected set; }

        /// <summary>The undo history that receives new actions.</summary>
        public virtual UndoRedoManager CurrentUndoRedoManager
        {
            get { return UndoRedoManager; }
        }

        private bool _resultsAvailable;

        public bool ResultsAvailable
        {
            get { return _resultsAvailable; }
            set
            {
                if (_resultsAvailable != value)
                {
                    _resultsAvailable = value;
                    RaisePropertyChanged("ResultsAvailable", !value, value);
                }
            }
        }

        /// <summary>Runs before an undoable action is done or undone.</summary>
        public virtual void DoPreActions(UndoableAction action)
        {
        }

        /// <summary>Runs after an undoable action is done or undone.</summary>
        public virtual void DoPostActions(UndoableAction action)
        {
        }

        /// <summary>Sets the Affects flags of actions the project knows about.</summary>
        public virtual void update_affects_flags_for_action(UndoableAction action)
        {
        }

        public virtual void notifyAfterSave()
        {
            _lastFileSaveTime = DateTime.Now;
        }

        public virtual void notifyAfterLoad(out string log)
        {
            log = "";
        }

        /// <summary>Checks stored results against the current model; true when they match.</summary>
        public virtual bool CheckAndWarnCRC(TemporaryPersistence temporaryPersistence)
        {
            return true;
        }
    }

    /// <summary>A document with construction stages and units.</summary>
    public partial class StagedProject : Project, IStagedProject
    {
        private readonly StageCollection _stages = new StageCollection();

        public StagedProject(string location, bool tempLoc, ILongActionHandler longActionHandler, string tempTitle = "")
            : base(location, tempLoc, longActionHandler, tempTitle)
        {
            _stages.CollectionChanged += (s, e) => RaisePropertyChanged("Stages");
        }

        public IReadOnlyObservableCollection<Stage> Stages
        {
            get { return _stages; }
        }

        /// <summary>True while the project has at most one stage.</summary>
        public bool IsStageImplicit
        {
            get { return _stages.Count <= 1; }
        }

        /// <summary>Raised before the stage list changes.</summary>
        public event NotifyCollectionChangedEventHandler PreviewStageCollectionChange;

        public void addStage(Stage stage)
        {
            PreviewStageCollectionChange?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, stage, _stages.Count));
            _stages.Add(stage);
        }

        public virtual Units GetUnits()
        {
            return Units;
        }
    }

    /// <summary>
    /// A 3-D model document: stages, the model graph, the property library and its views.
    /// </summary>
    public partial class CAD3DProject : StagedProject, ICAD3DProject, IPropertyProject
    {
        /// <summary>Affects key: the material overlay table must be rebuilt.</summary>
        public static readonly string AFFECTS_MATERIAL_OVERLAY = "MaterialOverlay";

        protected CAD3DGraph _geomGraph;
        protected PropertyLibraryCollection _propertyLibrary;
        protected ICollectionView _usedProperties;
        protected PropertyData excavation_material;
        protected PropertyData dummy_prop;
        private readonly ReadOnlyObservableCollection<PropertyData> _propertyLibraryView;
        private readonly Dictionary<Type, PropertyData> _lastSelected = new Dictionary<Type, PropertyData>();

        public CAD3DProject(string location, bool tempLoc, ILongActionHandler longActionHandler, string tempTitle = "")
            : base(location, tempLoc, longActionHandler, tempTitle)
        {
            DescriptionSetting = new DescriptionSettings();
            _propertyLibrary = new PropertyLibraryCollection();
            _propertyLibraryView = new ReadOnlyObservableCollection<PropertyData>(_propertyLibrary);
            _propertyLibrary.CollectionChanged += (s, e) => PropertyLibraryCollectionChanged?.Invoke(this, e);
        }

        #region Graph, units

        public CAD3DGraph GeomGraph
        {
            get { return _geomGraph; }
        }

        public DescriptionSettings DescriptionSetting { get; protected set; }

        public virtual FunctionLibrary GetFunctionLibrary()
        {
            return null;
        }

        public virtual List<string> GetApplicableRoles()
        {
            return new List<string> { "Geology", CAD3DGraph.CONSTRUCTION_ROLE };
        }

        public virtual List<string> GetApplicableCuttingPlaneSpecialLayers()
        {
            return new List<string>();
        }

        #endregion

        #region Property library

        public ReadOnlyObservableCollection<PropertyData> PropertyLibrary
        {
            get { return _propertyLibraryView; }
        }

        /// <summary>The library filtered to properties in use.</summary>
        public ICollectionView UsedProperties
        {
            get { return _usedProperties; }
        }

        public event NotifyCollectionChangedEventHandler PropertyLibraryCollectionChanged;

        /// <summary>The property that marks a region as excavated.</summary>
        public PropertyData ExcavatedMaterialOb()
        {
            return excavation_material;
        }

        /// <summary>Builds the library views, then the default properties.</summary>
        protected void InitializeProperties(bool createDefaultProperties)
        {
            InitializeAllPropertyLibraries();
            InitializeUsedPropertyLibrary();
            CreateDefaultProperties(createDefaultProperties);
            RefreshAllPropertyLibraries();
        }

        protected virtual void InitializeAllPropertyLibraries()
        {
        }

        protected virtual void InitializeUsedPropertyLibrary()
        {
        }

        protected virtual void CreateDefaultProperties(bool createDefaultProperties)
        {
        }

        protected virtual void RefreshAllPropertyLibraries()
        {
        }

        /// <summary>A view of the library that shows only properties of the given type.</summary>
        protected void InitPropDataLib(ReadOnlyObservableCollection<PropertyData> library, ref CollectionViewSource source, ref ICollectionView view, Type type, bool sortByViewOrder = false)
        {
            InitPropDataLib(library, ref source, ref view, p => p != null && type.IsInstanceOfType(p), sortByViewOrder);
        }

        /// <summary>A view of the library filtered by a predicate.</summary>
        protected void InitPropDataLib(ReadOnlyObservableCollection<PropertyData> library, ref CollectionViewSource source, ref ICollectionView view, Predicate<object> filter, bool sortByViewOrder = false)
        {
            source = new CollectionViewSource();
            source.Source = library;
            view = source.View;
            view.Filter = filter;
            if (sortByViewOrder)
            {
                view.SortDescriptions.Add(new SortDescription("ViewOrder", ListSortDirection.Ascending));
            }
        }

        /// <summary>Adds the property unless one with its ID is already in the library.</summary>
        public virtual bool AddPropertyData(PropertyData data)
        {
            if (data == null || _propertyLibrary.Contains(data.ID))
            {
                return false;
            }
            _propertyLibrary.Add(data);
            RaisePropertyChanged("PropertyLibrary", _propertyLibrary, _propertyLibrary);
            RefreshAllPropertyLibraries();
            return true;
        }

        public virtual bool RemovePropertyData(PropertyData data)
        {
            if (data == null)
            {
                return false;
            }
            PropertyData existing = _propertyLibrary.Contains(data) ? data : _propertyLibrary[data.ID];
            bool removed = existing != null && _propertyLibrary.Remove(existing);
            if (removed)
            {
                RaisePropertyChanged("PropertyLibrary", _propertyLibrary, _propertyLibrary);
                RefreshAllPropertyLibraries();
            }
            return removed;
        }

        /// <summary>Removes every removable property from the library.</summary>
        public virtual bool FlushPropertyData()
        {
            _propertyLibrary.Clear();
            RaisePropertyChanged("PropertyLibrary", _propertyLibrary, _propertyLibrary);
            RefreshAllPropertyLibraries();
            return true;
        }

        /// <summary>Copies the values of data into the library entry with the same ID.</summary>
        public void UpdatePropertyData(PropertyData data)
        {
            if (data == null)
            {
                return;
            }
            PropertyData existing = _propertyLibrary[data.ID];
            if (existing != null && existing != data)
            {
                existing.copyProperties(data);
            }
            RaisePropertyChanged("PropertyLibrary", _propertyLibrary, _propertyLibrary);
            RefreshAllPropertyLibraries();
        }

        /// <summary>Puts back saved values of a property (the entry with the same ID).</summary>
        public void ChangePropertyData(PropertyData data)
        {
            UpdatePropertyData(data);
        }

        /// <summary>Gives the listed properties their list position as view order.</summary>
        public void UpdatePropertyDataViewOrder(PropertyList list)
        {
            int i = 0;
            foreach (PropertyData p in list)
            {
                PropertyData existing = _propertyLibrary.Contains(p) ? p : _propertyLibrary[p.ID];
                (existing ?? p).ViewOrder = i++;
            }
            RefreshAllPropertyLibraries();
        }

        public void RefreshPropertyData()
        {
            RefreshAllPropertyLibraries();
            _usedProperties?.Refresh();
        }

        public virtual List<PropertyData> GetPropertyList()
        {
            return _propertyLibrary.ToList();
        }

        /// <summary>True when some geometry node has the property applied in stage s.</summary>
        public virtual bool IsMaterialUsed(PropertyData prop, Stage s)
        {
            return _geomGraph != null && _geomGraph.GeometryNodeEnumerator.Any(n => n.AppliedProperties.ContainsStage(s) && n.AppliedProperties[s] == prop);
        }

        public virtual void SignalOverlayTableUpdates()
        {
        }

        public void SetLastSelectedProperty(PropertyData newDefault)
        {
            if (newDefault != null)
            {
                _lastSelected[newDefault.GetType()] = newDefault;
            }
        }

        public PropertyData GetLastSelectedProperty(Type propType)
        {
            PropertyData p;
            return propType != null && _lastSelected.TryGetValue(propType, out p) ? p : null;
        }

        #endregion

        #region Graph events

        /// <summary>Handler for graph changes of the external volume.</summary>
        protected virtual void OnGeomExternalChanged(object sender, PropertyChangedExtendedEventArgs args)
        {
        }

        /// <summary>Handler for changes of properties applied to geometry nodes.</summary>
        protected virtual void OnGeometryNodeAppliedPropertyChanged(object sender, PropertyChangedExtendedEventArgs args)
        {
            if (args != null && args.PropertyName == "AppliedProperty")
            {
                _usedProperties?.Refresh();
            }
        }

        /// <summary>
        /// Volume pieces made by modelling operations take the properties of the node they came
        /// from while they have none of their own.
        /// </summary>
        public void TryInheritForAllDerivedNodes()
        {
            if (_geomGraph == null)
            {
                return;
            }
            foreach (DerivedGeometryNode n in _geomGraph.GeometryNodeEnumerator.OfType<DerivedGeometryNode>().ToList())
            {
                bool volume = n.Role == "Geology" || n.Role == CAD3DGraph.EXCAVATION_ROLE || n.Role == CAD3DGraph.CONSTRUCTION_ROLE || n.Role == CAD3DGraph.GEOLOGY_ROLE_PREDIVIDED;
                if (!volume || n.AppliedProperties.Count > 0 || n.ParentOperation is PropertyApplicatorNode)
                {
                    continue;
                }
                GeometryNode source = n.ParentOperation?.Parents.OfType<GeometryNode>().FirstOrDefault();
                if (source == null)
                {
                    continue;
                }
                foreach (KeyValuePair<Stage, PropertyData> kv in source.AppliedProperties.StageValues.ToList())
                {
                    n.ApplyProperty(kv.Key, kv.Value);
                }
            }
        }

        #endregion
    }

    /// <summary>Author and company recorded with a document.</summary>
    public partial class DescriptionSettings
    {
        public string author { get; set; } = "";
        public string company { get; set; } = "";
        public string title { get; set; } = "";
        public string comments { get; set; } = "";

        public void fromXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            if (xData == null)
            {
                return;
            }
            author = xData.Item("author", author);
            company = xData.Item("company", company);
            title = xData.Item("title", title);
            comments = xData.Item("comments", comments);
        }

        public XObjectElement toXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            xData.Item("author", author);
            xData.Item("company", company);
            xData.Item("title", title);
            xData.Item("comments", comments);
            return xData;
        }
    }

    /// <summary>
    /// A construction stage. BEFORE_FIRST and AFTER_LAST mark open ends of a stage range.
    /// </summary>
    public partial class Stage : PropertyChangedRaiser
    {
        public static readonly Stage BEFORE_FIRST = new Stage("Before First", "BEFORE_FIRST");
        public static readonly Stage AFTER_LAST = new Stage("After Last", "AFTER_LAST");

        private string _name;

        public Stage(string name)
            : this(name, Guid.NewGuid().ToString())
        {
        }

        public Stage(string name, string uid)
        {
            _name = name;
            UID = uid;
        }

        public string UID { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>Stage time (used when time is shown with the name).</summary>
        public double Time { get; set; }

        /// <summary>The name, with the stage time when includeTime is set.</summary>
        public string GetFullName(Units units, bool includeTime)
        {
            if (!includeTime)
            {
                return Name;
            }
            return Name + " (" + Time.ToString() + ")";
        }

        public void fromXML(XObjectElement xStage, XDocumentWithMetadata xDoc)
        {
            Name = xStage.Item("Name", Name);
            UID = xStage.Item("UID", UID);
            Time = xStage.Item("Time", Time);
            xDoc.ArbitraryData[UID] = this;
        }

        public XObjectElement toXML(XObjectElement xStage, XDocumentWithMetadata xDoc)
        {
            xStage.Item("Name", Name);
            xStage.Item("UID", UID);
            xStage.Item("Time", Time);
            return xStage;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A placeholder property for nodes that must carry one but have no real property.</summary>
    public partial class DummyProperty : PropertyData
    {
        public const string DUMMY_PROPERTY_STRING = "Dummy Property";

        public DummyProperty()
            : base(DUMMY_PROPERTY_STRING)
        {
        }

        public override object Clone()
        {
            DummyProperty c = new DummyProperty();
            c.copyPropertyDataFrom(this);
            return c;
        }
    }
}
