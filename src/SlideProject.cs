/*
 * Holds a Slide model document: its geometry graph, stages, property library, analysis,
 * groundwater and seismic settings, and cached results, and keeps them consistent while the model
 * is edited. The constructor builds these in a fixed order. The createDefaultProperties flag
 * chooses between seeding a new model and leaving parts such as seismic loading dormant until
 * notifyAfterLoad wakes them. Undoable actions pass through DoPreActions and DoPostActions, which
 * clear cached results and raise overlay notifications according to the action's Affects flags.
 * The results caches report changes back through handlers that remove result nodes from the graph.
 * The property library is exposed as filtered collection views that are refreshed after each add
 * or remove, plus a used-properties view whose filter scans materials, the function library and
 * geometry nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using RFC;
using RFC.BlockModel.DataTypeNameSet;
using RFC.StageFactors;
using Color = System.Windows.Media.Color;
using File = Alphaleonis.Win32.Filesystem.File;
using Path = Alphaleonis.Win32.Filesystem.Path;


namespace Slide3
{
  /// <summary>
  /// The base class from which all Slide model documents are derived.
  /// </summary>
  public class SlideProject : CAD3DProject, ICAD3DProject, IStagedProject, IProjectDependency, IExternalValidatedProject, IPropertyProject
  {
    #region Members and Properties
    /// <summary>
    /// Key looked up in an action's Affects map by DoPostActions; when present and true, the bolt
    /// overlay table notification is raised.
    /// </summary>
    public static readonly string AFFECTS_BOLT_OVERLAY = "BoltOverlay";

    /// <summary>
    /// Key looked up in an action's Affects map by DoPostActions; when present and true,
    /// SignalSeismicOverlayUpdate is raised.
    /// </summary>
    public static readonly string AFFECTS_SEISMIC_OVERLAY = "SeismicOverlay";

    /// <summary>
    /// Property names passed to RaisePropertyChanged by the Signal methods below. Observers match
    /// on these strings, so these fields and the listeners have to agree on the same text.
    /// </summary>
    public static string MaterialOverlayUpdate = "MaterialOverlayUpdate";
    public static string BoltOverlayUpdate = "BoltOverlayUpdate";
    public static string SeismicOverlayUpdate = "SeismicOverlayUpdate";
    public static string MMOOverlayRemoval = "MMOOverlayRemoval";
    public static string FOSOverlayRemoval = "FOSOverlayRemoval";

    /// <summary>
    /// Backing flag written only by CheckBombardmentResultsAvailability through the protected
    /// setter.
    /// </summary>
    bool _bombardmentResultsAvailable;
    public bool BombardmentResultsAvailable
    {
      get
      {
        return _bombardmentResultsAvailable;
      }

      // Raises a change only when the value actually flips, passing !value as the old value, which
      // for a bool is the previous state.
      protected set
      {
        if (_bombardmentResultsAvailable != value)
        {
          _bombardmentResultsAvailable = value;
          RaisePropertyChanged("BombardmentResultsAvailable", !value, value);
        }
      }

    }

    /// <summary>
    /// Returns the SlideFunctionLibrary built in the constructor, so callers through the base type
    /// get the same instance as the functionLibrary property.
    /// </summary>
    public override FunctionLibrary GetFunctionLibrary()
    {
      return _functionLibrary;
    }

    /// <summary>
    /// The list of user defined geosynthetic file paths
    /// </summary>
    public List<string> ProjectUserDefinedGeosyntheticFiles = new List<string>();
    /// <summary>
    /// Convenience property access to the document data container
    /// </summary>
    public PersistentSlideProjectData PersistDocData;

    /// <summary>
    /// Construction order matters: the graph exists before stages are added, settings exist before
    /// defaults are restored with their units, and InitializeProperties runs before the materials
    /// are synced and the results caches are created. With createDefaultProperties false, no stage
    /// or defaults are made and seismic loading starts dormant, so the object expects state from
    /// elsewhere and a later notifyAfterLoad.
    /// </summary>
    public SlideProject(string location, bool tempLoc, bool createDefaultProperties, ILongActionHandler longActionHandler, string tempTitle = "")
      : base(location, tempLoc, longActionHandler, tempTitle)
    {
      // The project settings dialog opens on the "Methods" tab unless persisted data says
      // otherwise.
      PersistDocData = new PersistentSlideProjectData();
      PersistDocData.projectSettingsTabOnOpen = "Methods";
      // The excavation material is built with no staged project attached.
      excavation_material = new ExcavationMaterial((IStagedProject)null);
      dummy_prop = new DummyProperty();

      // The graph is created early because default property creation, borehole water settings and
      // the discharge property all write into SlideModelGraph.
      _geomGraph = new SlideModelGraph(this, longActionHandler, new GeometrySettings());
      _geomGraph.GeometryDisplayControl.RoleForCADInteraction = "Geology";
      _geomGraph.GeometryDisplayControl.EntityLevelSelectionFilter = EntityLevel.Entity;
      // Geometry-change notifications from the graph are routed to two handlers on this project:
      // one for external geometry and one for applied-property changes on geometry nodes.
      SlideModelGraph.PropertyChangedExtended += OnGeomExternalChanged;
      SlideModelGraph.PropertyChangedExtended += OnGeometryNodeAppliedPropertyChanged;

      // Kept separate from the real UndoRedoManager so that CurrentUndoRedoManager can hand out a
      // manager whose records never reach the user's history.
      EmptyUndoRedoManager = new UndoRedoManager(this);

      // Only a new model gets a first stage here; without one, Stages.First in
      // GetPhreaticCondition would fail.
      if (createDefaultProperties)
      {
        addStage(new Stage("Stage 1"));
      }

      // Subscribed after the default stage is added, so creating "Stage 1" does not itself raise
      // NumStages.
      PreviewStageCollectionChange += OnPreviewStagesChange;
      ((INotifyCollectionChanged)Stages).CollectionChanged += OnStagesChanged;

      _surfaceOptions = new SurfaceOptions();
      // Analysis settings take the project's Units. Later restoreDefaults calls read units back
      // from _analysisSetting, so this has to come before them.
      _analysisSetting = new AnalysisSettings(Units);
      _statsSetting = new StatisticsSettings();
      _designStandardSettings = new DesignStandardSettings();
      _functionLibrary = new SlideFunctionLibrary(this);
      _genAnisoAdvancedOptions = new GeneralizedAnisotropicAdvancedOptions();
      _gwSetting = new GroundwaterSettings(this);
      AutomaticTensionCrackSettings = new TensionCrackData();

      if (createDefaultProperties)
      {
        // Groundwater defaults are only applied to a new model; a loaded model keeps its persisted
        // groundwater state.
        _gwSetting.restoreDefaults(_analysisSetting.Units);
      }

      // Starts the save-time clock at construction, so an unsaved new model counts its age from
      // creation.
      _lastFileSaveTime = DateTime.Now;
      // Author and company are seeded from the application's saved user settings.
      DescriptionSetting.author = Slide3.Properties.Settings.Default.Setting_Author;
      DescriptionSetting.company = Slide3.Properties.Settings.Default.Setting_Company;

      // When not creating defaults, seismic loading is marked dormant; notifyAfterLoad clears
      // IsDormant once the load has finished.
      SeismicLoad = new SlideSeismicLoading(this);
      if (createDefaultProperties)
      {
        SeismicLoad.restoreDefaults(_analysisSetting.Units);
      }
      else
      {
        SeismicLoad.IsDormant = true;
      }

      // After this call MultiPlanarSettings and the library views exist, which the sync below and
      // MultiPlanarSettings use rely on.
      InitializeProperties(createDefaultProperties);
      if (createDefaultProperties)
      {
        // The wedge units were built before the default materials existed; bind them now, as a load does.
        MultiPlanarSettings.SyncMaterials(MaterialsLibraryFull.Cast<MaterialData>().ToList());
      }

      // Two caches share one type: the second argument true marks the bombardment cache. Each
      // one's change event is handled by a method that removes the matching result nodes from the
      // graph.
      CachedResults = new ResultsCache(this, false);
      CachedBombardmentResults = new ResultsCache(this, true);
      CachedResults.PropertyChangedExtended += OnCachedResultsPropertyChanged;
      CachedBombardmentResults.PropertyChangedExtended += OnCachedBombardmentResultsPropertyChanged;
      StatsResults = new ResultsStatistics(this);
      _surfaceDisplayOptions = new SurfaceResultDisplayData();
    }

    /// <summary>
    /// Checks that the cached results were computed from the current model.
    /// </summary>
    /// <param name="temporaryPersistence"></param>
    /// <returns></returns>
    public override bool CheckAndWarnCRC(TemporaryPersistence temporaryPersistence)
    {
      // With no global minimum results cached there is nothing to compare, so the method returns
      // true. Otherwise it writes the current model as a compute file in temporary storage, takes
      // its CRC and returns true only when it equals CachedResults.ResultsCRC.
      if (CachedResults.GlobalMinResults.Any())
      {
        string computeFile = temporaryPersistence.getTemporaryFile("temp_compute", "crc");
        uint crc;
        // The file is created and closed at once so its attributes can be checked before writing.
        // A read-only temporary file makes the method return false without writing anything.
        using (System.IO.FileStream stream = File.Create(computeFile))
        {
          stream.Close();
          if ((File.GetAttributes(computeFile) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
          {
            return false;
          }

          Slide3DComputeFileWriter writer = new Slide3DComputeFileWriter(computeFile, this);
          writer.SaveSlide3ComputeFile();
          // The CRC is read back from the freshly written file, so any model change that alters
          // the written compute file changes this value.
          crc = RFCPersistence.GetCRCFromFile(computeFile);
        }

        if (crc != CachedResults.ResultsCRC)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// After a save the compute file CRC is refreshed (argument true) and results availability is
    /// rechecked. If results no longer match, the result files of both caches are invalidated.
    /// </summary>
    public override void notifyAfterSave()
    {
      base.notifyAfterSave();
      CheckResultsAvailability(true);
      if (!ResultsAvailable)
      {
        CachedResults.invalidate_results_files();
        CachedBombardmentResults.invalidate_results_files();
      }
    }

    /// <summary>
    /// Reverses the dormant state set up by a constructor run with createDefaultProperties false:
    /// seismic loading and geometry sub-entities are woken, the used-properties view is
    /// re-filtered, and results availability is checked against the loaded model.
    /// </summary>
    public override void notifyAfterLoad(out string log)
    {
      base.notifyAfterLoad(out log);
      SeismicLoad.IsDormant = false;
      _usedProperties.Refresh();

      foreach (GeometryNode node in GeomGraph.GeometryNodeEnumerator)
      {
        node.SetSubEntityDormant(false);
      }

      // The borehole container is bounded by the external volume. The call is made even when
      // External is null; only the CleanEntity read below is guarded.
      SlideModelGraph.BoreholeContainer.setBoundingVolume(SlideModelGraph.External);
      if (SlideModelGraph.External != null)
      {
        // The value of CleanEntity is discarded; only the work done by its getter is wanted here.
        _ = SlideModelGraph.External.CleanEntity;
      }

      // KeepAlive calls bracket the availability checks, which can be slow because they may
      // recompute compute-file CRCs.
      LongActionHandler.KeepAlive(1000L);
      CheckResultsAvailability(true);
      CheckBombardmentResultsAvailability(true);
      LongActionHandler.KeepAlive(1000L);
    }

    /// <summary>
    /// Returns the elevation of a location measured against the gravity direction.
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    public double GetElevationForLocation(devDept.Geometry.Point3D location)
    {
      // Elevation is the projection of the point onto the opposite of the gravity direction. For
      // example, gravity (0, 0, -1) and point (5, 2, 10) give up = (0, 0, 1) and elevation 10. A
      // non-unit gravity vector scales the result by its length.
      devDept.Geometry.Vector3D up = -1d * AnalysisSetting.GravityDirection;
      return devDept.Geometry.Vector3D.Dot(location, up);
    }

    /// <summary>
    /// An accessor to return the concrete SlideModelGraph for slide
    /// </summary>
    public SlideModelGraph SlideModelGraph => _geomGraph as SlideModelGraph;

    /// <summary>
    /// An empty undo redo manager that serves as a placeholder to disable undo/redo record collection when a temporary geometry operation is occurring
    /// </summary>
    public UndoRedoManager EmptyUndoRedoManager { get; protected set; }

    /// <summary>
    /// Overridden to invoice a call to the SlideProject's GlobalMinResultManager.
    /// </summary>
    /// <param name="action"></param>
    public override void DoPreActions(UndoableAction action)
    {
      // invalidate the exterior mesh
      GeomGraph?.InvalidateExternalShell(action);

      // Actions with no "Results" entry leave cached results untouched; an entry set to false does
      // the same through the check below.
      if (!action.Affects.ContainsKey("Results"))
      {
        // results are not affected by the action
        return;
      }

      // Result invalidation order: interpret nodes are marked outdated, both caches are cleared,
      // and the compute is marked not valid. Clearing the caches can raise SurfaceResultsChange,
      // which removes result nodes through the handlers below.
      if (action.Affects.ContainsKey("Results") && action.Affects["Results"])
      {
        // make the interpret nodes outdated
        SlideModelGraph.invalidateInterpretNodes();

        // remove all surface results
        CachedResults.clearResults();

        // remove all bombardment results
        CachedBombardmentResults.clearResults();

        // Compute Validation
        UndoRedoManager.setIsComputeValid(UndoRedoManager.eComputeValid.No);
      }
    }

    /// <summary>
    /// Updates actions to change overlay visualizations and preview mesh as required.
    /// </summary>
    /// <param name="action"></param>
    public override void DoPostActions(UndoableAction action)
    {
      if (!action.Affects.ContainsKey("Results"))
      {
        // results are not affected by the action
        return;
      }

      // subsequent results are no longer valid
      SignalClearSurfaceMapContourSettings();

      if (action.Affects.ContainsKey(CAD3DProject.AFFECTS_MATERIAL_OVERLAY) &&
          action.Affects[CAD3DProject.AFFECTS_MATERIAL_OVERLAY])
      {
        SignalMaterialOverlayTableUpdate();
      }

      if (action.Affects.ContainsKey(AFFECTS_BOLT_OVERLAY) &&
          action.Affects[AFFECTS_BOLT_OVERLAY])
      {
        SignalBoltOverlayTableUpdate();
      }

      if (action.Affects.ContainsKey(AFFECTS_SEISMIC_OVERLAY) &&
          action.Affects[AFFECTS_SEISMIC_OVERLAY])
      {
        SignalSeismicOverlayUpdate();
      }

      // Runs for every action that carries a "Results" entry, after the overlay signals.
      TryInheritForAllDerivedNodes();
    }

    /// <summary>
    /// Roles that geometry can take in this model: construction and "Geology", the second matching
    /// the CAD interaction role set in the constructor.
    /// </summary>
    public override List<string> GetApplicableRoles()
    {
      return new List<string>() { CAD3DGraph.CONSTRUCTION_ROLE, "Geology" };
    }
    /// <summary>
    /// Special layers that cutting planes handle: anisotropic, weak layer, water and tension crack
    /// surfaces.
    /// </summary>
    public override List<string> GetApplicableCuttingPlaneSpecialLayers()
    {
      return new List<string>() {
        CAD3DGraph.ANISOTROPICSURFACE_ROLE,
        CAD3DGraph.WEAKLAYERSURFACE_ROLE,
        CAD3DGraph.WATERSURFACE_ROLE,
        CAD3DGraph.TENSIONCRACK_ROLE
      };
    }

    #region Undo/Redo management concerns

    /// <summary>
    /// Overrides the base class to ignore all undo/redo actions while the active operation is not "Idle"
    /// </summary>
    public override UndoRedoManager CurrentUndoRedoManager
    {
      get
      {
        if (ActiveOperation != "Idle")
        {
          if (DisableUndoRedoForTempGeomOperation)
          {
            return EmptyUndoRedoManager;
          }
          return SlideModelGraph.TemporaryGeom.UndoRedoManager;
        }
        else
        {
          return UndoRedoManager;
        }
      }
    }

    #endregion

    #region Cleared geometry event handlers
    /// <summary>
    /// Reacts only to "SurfaceResultsChange". It removes safety map, all-results, cutting plane and
    /// result-role overlay nodes, along with their subtrees, and resets the matching loaded flags
    /// so those results are reloaded on demand.
    /// </summary>
    public void OnCachedResultsPropertyChanged(object sender, PropertyChangedExtendedEventArgs args)
    {
      if (args.PropertyName == "SurfaceResultsChange")
      {
        // surface results have changed, remove relevant nodes
        List<CAD3DNode> safetymap_nodes = GeomGraph.Nodes.Where(x => x is SurfaceResultNode).ToList();
        foreach (CAD3DNode node in safetymap_nodes)
        {
          SurfaceResultNode safetyMapNode = node as SurfaceResultNode;
          GeomGraph.removeSubTreeFromGraph(safetyMapNode);
        }
        GlobalMinResultsLoaded = false;

        List<CAD3DNode> all_nodes = GeomGraph.Nodes.Where(x => x is AllResultNode).ToList();
        foreach (CAD3DNode node in all_nodes)
        {
          AllResultNode allNode = node as AllResultNode;
          GeomGraph.removeSubTreeFromGraph(allNode);
        }
        AllMinSurfaceResultsLoaded = false;

        List<CAD3DNode> cpnodes = GeomGraph.Nodes.Where(x => x is CuttingPlaneResultNode).ToList();
        foreach (CAD3DNode node in cpnodes)
        {
          CuttingPlaneResultNode cpNode = node as CuttingPlaneResultNode;
          GeomGraph.removeSubTreeFromGraph(cpNode);
        }

        // Only safety and elevation maps with the result role are removed; such nodes with other
        // roles stay in the graph.
        List<CAD3DNode> overlayNodes = GeomGraph.Nodes.Where(x =>
              (x is SurfaceSafetyMapNode || x is ElevationMapNode) && x.Role == CAD3DGraph.RESULT_ROLE
        ).ToList();
        foreach (CAD3DNode node in overlayNodes)
        {
          PrimitiveGeomNode geomNode = node as PrimitiveGeomNode;
          GeomGraph.removeSubTreeFromGraph(geomNode);
        }
        // These three flags are reset here, although their nodes are removed only through the
        // overlay and other branches above.
        VoxelGridResultsLoaded = false;
        SafetyMapResultsLoaded = false;
        SearchGridResultsLoaded = false;
      }
    }

    /// <summary>
    /// Same pattern as the surface results handler, limited to bombardment nodes and their flag.
    /// </summary>
    public void OnCachedBombardmentResultsPropertyChanged(object sender, PropertyChangedExtendedEventArgs args)
    {
      if (args.PropertyName == "SurfaceResultsChange")
      {
        // bombardment surfaca results have changed, remove relevant nodes
        List<CAD3DNode> nodes = GeomGraph.Nodes.Where(x => x is BombardmentNode).ToList();
        foreach (CAD3DNode node in nodes)
        {
          BombardmentNode cpNode = node as BombardmentNode;
          GeomGraph.removeSubTreeFromGraph(cpNode);
        }
        BombardmentSurfaceResultsLoaded = false;
      }
    }
    #endregion


    #region Temporary Changes to PropertyData (due to units change)
    /// <summary>
    /// Converts stored material and bolt values from oldUnit to newUnit and keeps user edits. Other
    /// property types are not touched.
    /// </summary>
    public void ChangePropertyUnits(Units oldUnit, Units newUnit)
    {
      foreach (PropertyData p in PropertyLibrary)
      {
        if (p is MaterialData || p is SlideBoltData)
        {
          p.ConvertToUnit(oldUnit, newUnit);
        }
      }
    }

    /// <summary>
    /// Unlike the two-unit overload, this discards material and bolt values and resets them to
    /// defaults expressed in newUnit.
    /// </summary>
    public void ChangePropertyUnits(Units newUnit)
    {
      foreach (PropertyData p in PropertyLibrary)
      {
        if (p is MaterialData)
        {
          (p as MaterialData).restoreDefaults(newUnit);
        }
        else if (p is SlideBoltData)
        {
          (p as BoltData).restoreDefaults(newUnit);
        };
      }
    }

    /// <summary>
    /// Sets the same groundwater method on every material, derived ones included.
    /// </summary>
    public void ChangeGroundwaterMethod(GroundwaterSettings.GroundwaterMethod method)
    {
      foreach (PropertyData p in PropertyLibrary)
      {
        if (p is MaterialData)
        {
          (p as MaterialData).groundwaterMethod = method;
        }
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns the phreatic condition of the material applied to a geometry node in a stage.
    /// </summary>
    /// <param name="gn"></param>
    /// <param name="s"></param>
    /// <param name="project"></param>
    /// <returns></returns>
    public static PhreaticCondition GetPhreaticCondition(GeometryNode gn, Stage s, SlideProject project)
    {
      Stage first_stage = project.Stages.First();

      StageDictionary<PropertyData> dict = gn.AppliedProperties;
      if (!dict.ProjectContainsStage(s))
      {
        return null;
      }

      PropertyData orderedValue = dict[s];
      if (!(orderedValue is MaterialData))
      {
        return null;
      }

      MaterialData mDataForS = orderedValue as MaterialData;
      if (mDataForS == null)
      {
        return null;
      }

      PhreaticCondition pCond = null;
      // check groundwater method
      if (mDataForS.groundwaterMethod == GroundwaterSettings.GroundwaterMethod.WATER_SURFACES)
      {
        // Both conditions are needed. With UseGWStageFactors on but no stage values recorded, the
        // material's default phreatic surface is used instead.
        if (mDataForS.StageFactors.StageValues.Any() && mDataForS.UseGWStageFactors)
        {
          // check stage factors
          pCond = mDataForS.StageFactors[s].PhreaticCondition;
        }
        else
        {
          // use default
          pCond = mDataForS.Hydraulic.Phreatic;
        }
      }

      return pCond;
    }

    /// <summary>
    /// Compares by reference, not by ID, so an equal copy of prop is not counted as used. Only
    /// geometry nodes are scanned.
    /// </summary>
    public override bool IsMaterialUsed(PropertyData prop, Stage s)
    {
      foreach (GeometryNode node in SlideModelGraph.GeometryNodeEnumerator)
      {
        if (node.AppliedProperties[s] == prop)
        {
          return true;
        }
      }
      return false;
    }
    #endregion

    /// <summary>
    /// Adds PropertyData to the model's property library (unless the PropertyData there already).
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public override bool AddPropertyData(PropertyData data)
    {
      bool rv = false; // was the property added to the collection?

      if (!_propertyLibrary.Contains(data.ID))
      {
        // Derived materials count here too, so after CreateDefaultProperties the count is never
        // zero.
        int numMats = _propertyLibrary.OfType<MaterialData>().Count();
        if (numMats == 0)
        {
          // no material => set property argument to default
          if (data is MaterialData)
          {
            SlideModelGraph.DefaultPropertyData = data;
          }
        }
        else
        {
          // check derived material
          MaterialData DefProp = SlideModelGraph.GetCurrentDefaultProperty() as MaterialData;
          if (DefProp == null || DefProp.isDerivedMaterial)
          {
            // set default property argument to default
            if (data is MaterialData)
            {
              SlideModelGraph.DefaultPropertyData = data;
            }
          }
        }

        _propertyLibrary.Add(data);

        RaisePropertyChanged("PropertyLibrary", _propertyLibrary, _propertyLibrary);
        RefreshAllPropertyLibraries();
        rv = true;
      }

      return rv;
    }

    /// <summary>
    /// Removes all PropertyData from the model's propertly library.
    /// </summary>
    /// <returns></returns>
    public override bool FlushPropertyData()
    {
      List<PropertyData> clist = new List<PropertyData>(); // which properties are to be removed?
      foreach (PropertyData p in _propertyLibrary)
      {
        if (((p is MaterialData) && !(p as MaterialData).isDerivedMaterial) ||
            (p is SlideBoltData) || p is SlideLoadConditions)
        {
          clist.Add(p);
        }
      }

      foreach (PropertyData p in clist)
      {
        _ = _propertyLibrary.Remove(p);
      }

      RaisePropertyChanged("PropertyLibrary", _propertyLibrary, _propertyLibrary);
      RefreshAllPropertyLibraries();
      return true;
    }

    /// <summary>
    /// Interface to remove the input PropertyData and to replace back with a default.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public override bool RemovePropertyData(PropertyData data)
    {
      bool rmv = base.RemovePropertyData(data);
      if (rmv &&
          GeomGraph.GetCurrentDefaultProperty() != null &&
          data.ID == GeomGraph.GetCurrentDefaultProperty().ID)
      {
        GeomGraph.DefaultPropertyData = PropertyLibrary.FirstOrDefault(p => p is MaterialData && !((MaterialData)p).isDerivedMaterial);
      }
      return rmv;
    }

    /// <summary>
    /// Materials come from the filtered view, so derived materials are excluded; bolts follow them
    /// in view order.
    /// </summary>
    public override List<PropertyData> GetPropertyList()
    {
      return MaterialsLibrary.Cast<PropertyData>().ToList().Concat(BoltPropsLibrary.Cast<PropertyData>().ToList()).ToList();
    }

    /// <summary>
    /// Calls SignalMaterialOverlayTableUpdate, SignalBoltOverlayTableUpdate and SignalSeismicOverlayUpdate.
    /// </summary>
    public override void SignalOverlayTableUpdates()
    {
      SignalMaterialOverlayTableUpdate();
      SignalBoltOverlayTableUpdate();
      SignalSeismicOverlayUpdate();
    }

    #region Methods for IPropertyProject
    /// <summary>
    /// Notifies observers that the material overlay table has been updated.
    /// </summary>
    public void SignalMaterialOverlayTableUpdate()
    {
      RaisePropertyChanged(MaterialOverlayUpdate);
    }

    /// <summary>
    /// Notifies observers that the bolt overlay table has been updated.
    /// </summary>
    public void SignalBoltOverlayTableUpdate()
    {
      RaisePropertyChanged(BoltOverlayUpdate);
    }

    /// <summary>
    /// Notifies observers that the seismic overlay has been updated.
    /// </summary>
    public void SignalSeismicOverlayUpdate()
    {
      RaisePropertyChanged(SeismicOverlayUpdate);
    }

    /// <summary>
    /// Notifies observers that the MMO overlay has been removed.
    /// </summary>
    public void SignalRemoveMMOOverlay()
    {
      RaisePropertyChanged(MMOOverlayRemoval);
    }
    /// <summary>
    /// Notifies observers that the FOS overlay has been removed.
    /// </summary>
    public void SignalRemoveFOSOverlay()
    {
      RaisePropertyChanged(FOSOverlayRemoval);
    }

    /// <summary>
    /// The constant's text differs from its name. Listeners must match on the string value.
    /// </summary>
    public const string SURFACE_MAP_PROPERTY_CHANGED = "ClearSurfaceMapContourSettings";
    public void SignalClearSurfaceMapContourSettings()
    {
      RaisePropertyChanged(SURFACE_MAP_PROPERTY_CHANGED);
    }

    /// <summary>
    /// These notifications use the method's own name as the property name, so renaming a method
    /// changes what observers receive.
    /// </summary>
    public void SignalSafetyResultsMapDeleted()
    {
      RaisePropertyChanged(nameof(SignalSafetyResultsMapDeleted));
    }

    public void SignalElevationMapDeleted()
    {
      RaisePropertyChanged(nameof(SignalElevationMapDeleted));
    }
    public void SignalContourPlaneMapDeleted()
    {
      RaisePropertyChanged(nameof(SignalContourPlaneMapDeleted));
    }
    public void SignalAllResultsMapDeleted()
    {
      RaisePropertyChanged(nameof(SignalAllResultsMapDeleted));
    }
    public void SignalBoltForceResultsMapDeleted()
    {
      RaisePropertyChanged(nameof(SignalBoltForceResultsMapDeleted));
    }
    public void SignalGridSearchResultsMapDeleted()
    {
      RaisePropertyChanged(nameof(SignalGridSearchResultsMapDeleted));
    }
    public void SignalMinContoursResultsMapDeleted()
    {
      RaisePropertyChanged(nameof(SignalMinContoursResultsMapDeleted));
    }

    /// <summary>
    /// Explicit interface members that forward straight to the base class, so IPropertyProject
    /// callers share the base event and the last-selected state.
    /// </summary>
    event NotifyCollectionChangedEventHandler IPropertyProject.PropertyLibraryCollectionChanged
    {
      add
      {
        base.PropertyLibraryCollectionChanged += value;
      }
      remove
      {
        base.PropertyLibraryCollectionChanged -= value;
      }
    }

    void IPropertyProject.SetLastSelectedProperty(PropertyData newDefault)
    {
      base.SetLastSelectedProperty(newDefault);
    }

    PropertyData IPropertyProject.GetLastSelectedProperty(Type propType)
    {
      return base.GetLastSelectedProperty(propType);
    }
    #endregion

    /// <summary>
    /// Filtered views over the one PropertyLibrary, built in InitializeAllPropertyLibraries.
    /// MaterialsLibrary hides derived materials; MaterialsLibraryFull includes them.
    /// </summary>
    public ICollectionView MaterialsLibrary { get; private set; }
    public ICollectionView MaterialsLibraryFull { get; private set; }
    public ICollectionView BoltPropsLibrary { get; private set; }
    public ICollectionView WaterByLocationPropsLibrary { get; private set; }

    public ICollectionView TensionCrackByLocationPropsLibrary { get; private set; }

    public ICollectionView AnisotropicSurfaceByLocationPropsLibrary { get; private set; }

    public ICollectionView WeakLayerByLocationPropsLibrary { get; private set; }
    public ICollectionView PWPPointSetPropsLibrary { get; private set; }
    public ICollectionView BoreholePropsLibrary { get; private set; }

    public ICollectionView SectionDataLibrary { get; private set; }

    /// <summary>
    /// Every item in BoltPropsLibrary is cast to SlideBoltData, which holds because that view is
    /// filtered on that type. Returns true at the first geotextile; an empty library gives false.
    /// </summary>
    public bool AnyGeotextileDefined
    {
      get
      {
        IEnumerator iter = BoltPropsLibrary.GetEnumerator();
        while (iter.MoveNext() != false)
        {
          object o = iter.Current;
          SlideBoltData sld = (SlideBoltData)o;
          if (sld.BoltType == BoltType.GEOTEXTILE)
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// The counterpart of AnyGeotextileDefined: true at the first bolt whose type is anything other
    /// than geotextile.
    /// </summary>
    public bool AnyBoltsDefined
    {
      get
      {
        IEnumerator iter = BoltPropsLibrary.GetEnumerator();
        while (iter.MoveNext() != false)
        {
          object o = iter.Current;
          SlideBoltData sld = (SlideBoltData)o;
          if (sld.BoltType != BoltType.GEOTEXTILE)
          {
            return true;
          }
        }
        return false;
      }
    }

    // COLLECTION VIEW SOURCE - for UI bindings

    private CollectionViewSource _usedPropertiesViewSource;
    private CollectionViewSource _materialsViewSource;
    private CollectionViewSource _materialsViewSourceFull;
    private CollectionViewSource _boltPropsViewSource;
    private CollectionViewSource _waterSurfaceByLocationPropsViewSource;
    private CollectionViewSource _tensionCrackByLocationPropsViewSource;
    private CollectionViewSource _anisotropicSurfaceByLocationPropsViewSource;
    private CollectionViewSource _weakLayerByLocationPropsViewSource;
    private CollectionViewSource _pwpPointSetPropsViewSource;
    private CollectionViewSource _boreholePropsViewSource;

    private CollectionViewSource _sectionDataViewSource;

    /// <summary>
    /// Default bolt property, set only by SetDefaultProperty. Material defaults live on
    /// SlideModelGraph instead.
    /// </summary>
    private SlideBoltData _defaultSupportProperty;
    private SurfaceOptions _surfaceOptions;
    private AnalysisSettings _analysisSetting;
    private DesignStandardSettings _designStandardSettings;
    private GroundwaterSettings _gwSetting;
    private bool _globalMinResultsLoaded;
    private bool _allMinSurfaceResultsLoaded;
    private bool _bombardmentSurfaceResultsLoaded;
    private bool _voxelGridResultsLoaded;
    private bool _safetyMapResultsLoaded;
    private bool _searchGridResultsLoaded;
    private bool _showOutput;
    private bool _resultsHideNoMaterialFlag;
    /// <summary>
    /// Created once in the constructor and never replaced, so event subscriptions made there stay
    /// valid.
    /// </summary>
    public readonly ResultsCache CachedBombardmentResults;
    public readonly ResultsCache CachedResults;
    public readonly ResultsStatistics StatsResults;
    private SurfaceResultDisplayData _surfaceDisplayOptions;
    private SlideFunctionLibrary _functionLibrary;
    private GeneralizedAnisotropicAdvancedOptions _genAnisoAdvancedOptions;
    private StatisticsSettings _statsSetting;

    /// <summary>
    /// Each InitPropDataLib call fills _temp with a new view, which is then copied into its public
    /// property before the next call reuses _temp. MultiPlanarSettings is built right after the
    /// full materials view exists.
    /// </summary>
    protected override void InitializeAllPropertyLibraries()
    {

      ICollectionView _temp = null;
      // The predicate accepts only non-derived materials, so the "Derive" material is hidden from
      // MaterialsLibrary.
      InitPropDataLib(PropertyLibrary, ref this._materialsViewSource, ref _temp, p =>
      {
        MaterialData md = p as MaterialData;
        bool rv = md != null;// md are always mp
        if (rv && md.isDerivedMaterial)
        {
          rv = false;
        }

        return rv;
      }
      , true);
      MaterialsLibrary = _temp;
      InitPropDataLib(PropertyLibrary, ref _materialsViewSourceFull, ref _temp, typeof(MaterialData), true);
      MaterialsLibraryFull = _temp;

      // Takes a snapshot list of the materials present at this moment. Materials added later are
      // bound through MultiPlanarSettings.SyncMaterials, as in the constructor.
      MultiPlanarSettings = new MultiPlanarModel(MaterialsLibraryFull.Cast<MaterialData>().ToList(), GeomGraph);

      InitPropDataLib(PropertyLibrary, ref this._boltPropsViewSource, ref _temp, typeof(SlideBoltData), true);
      BoltPropsLibrary = _temp;
      InitPropDataLib(PropertyLibrary, ref this._waterSurfaceByLocationPropsViewSource, ref _temp, typeof(WaterSurfaceByLocationData));
      WaterByLocationPropsLibrary = _temp;

      InitPropDataLib(PropertyLibrary, ref this._tensionCrackByLocationPropsViewSource, ref _temp, typeof(TensionCrackByLocationData), true);
      TensionCrackByLocationPropsLibrary = _temp;

      InitPropDataLib(PropertyLibrary, ref this._anisotropicSurfaceByLocationPropsViewSource, ref _temp, typeof(AnisotropicSurfaceByLocationData), true);
      AnisotropicSurfaceByLocationPropsLibrary = _temp;

      InitPropDataLib(PropertyLibrary, ref this._weakLayerByLocationPropsViewSource, ref _temp, typeof(WeakLayerSurfaceByLocationData), true);
      WeakLayerByLocationPropsLibrary = _temp;

      InitPropDataLib(PropertyLibrary, ref this._pwpPointSetPropsViewSource, ref _temp, typeof(PWPPointSetData), true);
      PWPPointSetPropsLibrary = _temp;
      InitPropDataLib(PropertyLibrary, ref this._boreholePropsViewSource, ref _temp, typeof(BoreholeData), true);
      BoreholePropsLibrary = _temp;
      InitPropDataLib(PropertyLibrary, ref this._sectionDataViewSource, ref _temp, typeof(SectionPlaneNodeData), true);
      SectionDataLibrary = _temp;
    }

    /// <summary>
    /// The used-properties view shares PropertyLibrary as its source and is filtered by
    /// EachUsedProperty. It is refreshed after a load in notifyAfterLoad.
    /// </summary>
    protected override void InitializeUsedPropertyLibrary()
    {
      _usedPropertiesViewSource = new CollectionViewSource();
      _usedPropertiesViewSource.Source = PropertyLibrary;

      // Retrieve the Collection View Source
      _usedProperties = _usedPropertiesViewSource.View;

      // set a filter on used properties
      _usedProperties.Filter = EachUsedProperty;
    }

    /// <summary>
    /// Decides whether a property counts as used. For a material it checks, in order, references
    /// from other materials (alternate strength, generalized anisotropic functions, block model
    /// data points), wedge multiplanar units, and surface, weak layer, multiplanar and borehole
    /// geometry. Any property type is then matched by ID against every stage value applied to each
    /// geometry node. Non-PropertyData items give false.
    /// </summary>
    private bool EachUsedProperty(Object p)
    {
      PropertyData propertyData = p as PropertyData;
      if (propertyData != null)
      {
        if (p is MaterialData)
        {
          foreach (MaterialData mat in MaterialsLibrary)
          {
            // A material is used as an alternate when some material defining an alternate strength
            // under water surfaces, with a water surface ID other than the fixed string compared
            // here, points to it.
            if ((mat.DefineAlternateStrengthType) && mat.groundwaterMethod == GroundwaterSettings.GroundwaterMethod.WATER_SURFACES && mat.WaterSurfaceID != "<RS-WaterCondition-Dry>" && mat.AlternateMaterialID == (p as PropertyData).ID)
            {
              return true;
            }

            // GENERALIZED ANISOTROPIC
            if (mat.StrengthType == MaterialStrengthType.GENERALIZED_ANISOTROPIC)
            {
              GeneralizedAnisotropicStrength gaStrength = mat.Strength as GeneralizedAnisotropicStrength;
              // An index of -1 means the selected function ID is not in the library, which leads
              // to the recovery branch below.
              int functionIndex = functionLibrary.get_index_of_function(gaStrength.SelectedFunctionID, false);
              GeneralizedAnisotropicStrengthFunction functionLib = functionIndex != -1 ? functionLibrary.GeneralizedAnisotropicFunctions[functionIndex] : null;

              if (functionLib != null)
              {
                if (functionLib.BaseMaterialID == (p as PropertyData).ID)
                {
                  return true;
                }

                foreach (var point in functionLib.DataPoints)
                {
                  if (point.MaterialID == (p as PropertyData).ID)
                  {
                    return true;
                  }
                }

              }
              else
              {
                // This filter changes the model: it points the strength at the first library
                // function and binds that function's base material and every data point to the
                // first non-derived material. A property tested during this pass is not reported
                // as used through it.
                ObservableCollection<GeneralizedAnisotropicStrengthFunction> libFunctions = functionLibrary.GeneralizedAnisotropicFunctions;

                // recover from broken connection.
                if (libFunctions != null && libFunctions.Count > 0)
                {
                  // do the default thing.
                  gaStrength.SelectedFunctionID = libFunctions[0].UUID;

                  PropertyData materialProp = _propertyLibrary.FirstOrDefault(mat => mat is MaterialData && !(mat as MaterialData).isDerivedMaterial);
                  if (materialProp != null)
                  {
                    libFunctions[0].BaseMaterialID = materialProp.ID;
                    libFunctions[0].BaseMaterialName = materialProp.Name;

                    for (int i = 0; i < libFunctions[0].DataPoints.Count; i++)
                    {
                      libFunctions[0].DataPoints[i].MaterialID = materialProp.ID;
                      libFunctions[0].DataPoints[i].MaterialName = materialProp.Name;
                    }
                  }
                }
              }
            }

            // Block model usage is judged from the single library-wide BlockModelFunction, not
            // from the material's own strength object.
            if (mat.StrengthType == MaterialStrengthType.BLOCK_MODEL)
            {
              var s = mat.Strength;
              BlockModelStrengthFunction bmf = functionLibrary.BlockModelFunction;
              if (bmf?.MaterialsFromDataPoints != null && bmf.MaterialsFromDataPoints.Contains(propertyData.ID))
              {
                return true;
              }
            }
          }

          // Multiplanar units only count when the surface type is WEDGE; with other surface types
          // they are ignored here.
          if (MultiPlanarSettings != null)
          {
            if (SurfOptions.surfaceType == SurfaceOptions.SurfaceType.WEDGE)
            {
              foreach (var mp in MultiPlanarSettings.multiplanar_units)
              {
                if (mp?.material?.ID == (p as PropertyData).ID)
                {
                  return true;
                }
              }
            }
          }

          // Geometry checks for materials held inside applied properties rather than applied
          // directly: multiplanar models on surface nodes, weak layer and multiplanar surface
          // properties, and borehole layers.
          foreach (GeometryNode gn in GeomGraph.GeometryNodeEnumerator)
          {
            // check for surface properties (weak layer and multiplanar)

            if (gn is SurfaceNode)
            {
              foreach (PropertyData pd in gn.AppliedProperties.OrderedValues())
              {
                if (pd is MultiPlanarModel mpm)
                {
                  if (mpm.multiplanar_units.Any(oneModule => oneModule?.material?.ID == propertyData.ID))
                  {
                    return true;
                  }
                }
              }
            }

            if (gn is WeakLayerSurfaceGeometryNode || gn is WeakLayerSurfaceByLocationNode)
            {
              if (gn is WeakLayerSurfaceGeometryNode)
              {
                if ((p as PropertyData).ID == (gn as WeakLayerSurfaceGeometryNode)?.current_property?.MaterialID)
                {
                  return true;
                }
              }
              else
              {
                if ((p as PropertyData).ID == (gn as WeakLayerSurfaceByLocationNode)?.current_property?.MaterialID)
                {
                  return true;
                }
              }
            }

            if (gn is MultiplanarSurfaceGeometryNode)
            {
              if ((p as PropertyData).ID == (gn as MultiplanarSurfaceGeometryNode)?.current_property?.MaterialID)
              {
                return true;
              }
            }

            if (gn is BoreholeNode)
            {
              foreach (PropertyData pd in gn.AppliedProperties.OrderedValues())
              {
                if (pd is BoreholeData bd)
                {
                  if (bd.BoreholeLayers.Any(one => one.Material.ID.Equals(propertyData.ID)))
                  {
                    return true;
                  }
                }
              }
            }
          }
        }
        // The direct check for all property types: true when any geometry node has this property's
        // ID among its stage values. Null stage values are skipped.
        foreach (GeometryNode gn in GeomGraph.GeometryNodeEnumerator)
        {
          foreach (PropertyData pd in gn.AppliedProperties.OrderedValues())
          {
            if (pd == null)
            {
              continue;
            }

            if ((p as PropertyData).ID.Equals(pd.ID))
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Set the default ExcavationMaterial.
    /// </summary>
    /// <param name="newDefault"></param>
    public void SetDefaultProperty(PropertyData newDefault)
    {
      if (newDefault.GetType() == typeof(MaterialData))
      {
        SlideModelGraph.DefaultPropertyData = newDefault;
      }
      else if (newDefault.GetType() == typeof(SlideBoltData))
      {
        _defaultSupportProperty = (SlideBoltData)newDefault;
      }
    }

    /// <summary>
    /// Return the default ExcavationMaterial.
    /// </summary>
    /// <param name="propType"></param>
    /// <returns></returns>
    public PropertyData GetDefaultProperty(Type propType)
    {
      PropertyData pd = null;
      if (propType == typeof(MaterialData))
      {
        pd = SlideModelGraph.DefaultPropertyData;
      }
      else if (propType == typeof(SlideBoltData))
      {
        pd = _defaultSupportProperty;
      }

      if (pd != null)
      {
        return pd;
      }

      return PropertyLibrary.FirstOrDefault(x => x.GetType() == propType);
    }

    /// <summary>
    /// Seeds a new model: a white derived "Derive" material with view order 0, five materials, one
    /// anchor, a borehole water table surface and a discharge section, all with defaults in the
    /// analysis units. "Material 1" ends as the graph default, replacing "Derive", which held it
    /// only briefly.
    /// </summary>
    protected override void CreateDefaultProperties(bool createDefaultProperties)
    {
      if (createDefaultProperties)
      {
        // Create default properties
        /////////////////////////////////////////////////

        Color DeriveColour = Color.FromRgb(255, 255, 255);
        MaterialData DeriveMat = new MaterialData(this, "Derive", DeriveColour);
        DeriveMat.restoreDefaults(_analysisSetting.Units);
        DeriveMat.ViewOrder = 0;
        DeriveMat.isDerivedMaterial = true;

        _propertyLibrary.Add(DeriveMat);

        // set the DeriveMat to the default MaterialData
        SlideModelGraph.DefaultPropertyData = DeriveMat;

        // Create the default materials

        Color aColor = PropertyList.getDefaultPropertyColor(
              0,
              MaterialData.DEFAULT_COLOURS,
            MaterialData.BLEND_MAX_FACTOR,
              MaterialData.BLEND_STEP_SIZE);

        MaterialData mat = new MaterialData(this, "Material 1", aColor);
        mat.restoreDefaults(_analysisSetting.Units);
        _propertyLibrary.Add(mat);

        // set the first material to the default MaterialData
        SlideModelGraph.DefaultPropertyData = mat;

        // Colour indices continue from the first material: i from 1 to 4 gives "Material 2" to
        // "Material 5" with colour indices 1 to 4.
        for (int i = 1; i < 5; i++)
        {
          aColor = PropertyList.getDefaultPropertyColor(
              i,
              MaterialData.DEFAULT_COLOURS,
              MaterialData.BLEND_MAX_FACTOR,
              MaterialData.BLEND_STEP_SIZE);

          MaterialData anotherMat = new MaterialData(this, "Material " + (i + 1).ToString(), aColor);
          anotherMat.restoreDefaults(_analysisSetting.Units);
          _propertyLibrary.Add(anotherMat);
        }

        aColor = PropertyList.getDefaultPropertyColor(
              0,
              BoltData.DEFAULT_COLOURS,
        BoltData.BLEND_MAX_FACTOR,
              BoltData.BLEND_STEP_SIZE);

        SlideBoltData sldBolt = new SlideBoltData(this, "Anchor 1", aColor);
        sldBolt.restoreDefaults(_analysisSetting.Units);
        _propertyLibrary.Add(sldBolt);

        // create default water surface for borehole water layers
        WaterSurfaceData waterSurfaceData = new WaterSurfaceData(
          "Borehole Water Table", // name
          WaterSurfaceData.getDefaultColor(), // colour
          CAD3DGraph.WATERTABLE_ROLE);

        // The water surface is flagged as the borehole setting and registered on the graph as well
        // as in the library.
        waterSurfaceData.is_borehole_setting = true;
        SlideModelGraph.borehole_water_settings = waterSurfaceData;
        _propertyLibrary.Add(waterSurfaceData);

        // set the WaterSurface to the default borehole water surface settings
        SlideModelGraph.borehole_water_settings = waterSurfaceData;

        // discharge section
        DischargeSectionData discSecData = new DischargeSectionData(
          "Discharge Section",
          DischargeSectionData.getDefaultColor());

        _propertyLibrary.Add(discSecData);
        SlideModelGraph.discharge_property = discSecData;
      }
    }

    /// <summary>
    /// Re-applies the filter of every typed view. The used-properties view is not part of this
    /// refresh.
    /// </summary>
    protected override void RefreshAllPropertyLibraries()
    {
      MaterialsLibrary.Refresh();
      MaterialsLibraryFull.Refresh();
      BoltPropsLibrary.Refresh();
      WaterByLocationPropsLibrary.Refresh();
      TensionCrackByLocationPropsLibrary.Refresh();
      AnisotropicSurfaceByLocationPropsLibrary.Refresh();
      WeakLayerByLocationPropsLibrary.Refresh();
      BoreholePropsLibrary.Refresh();
      PWPPointSetPropsLibrary.Refresh();
      SectionDataLibrary.Refresh();
    }

    /// <summary>
    /// Returns the full names of all stages.
    /// </summary>
    /// <param name="units"></param>
    /// <param name="includeUnits"></param>
    /// <returns></returns>
    public List<string> GetFullNameStageList(Units units, bool includeUnits)
    {
      List<string> materialTypes = new List<string>();
      foreach (Stage stage in Stages)
      {
        materialTypes.Add(stage.GetFullName(units, includeUnits));
      };
      return materialTypes;
    }

    public void OnPreviewStagesChange(object sender, NotifyCollectionChangedEventArgs args)
    {
    }

    /// <summary>
    /// Tells observers the stage count may have changed on every add, remove or reset of Stages.
    /// </summary>
    public void OnStagesChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
      RaisePropertyChanged("NumStages");
    }

    /// <summary>
    /// Time is considered on exactly when the groundwater settings are transient.
    /// </summary>
    public bool isTimeOn()
    {
      return GWSetting.isTransient();
    }

    /// <summary>
    /// Date mode is never on for this project.
    /// </summary>
    public bool isDateOn()
    {
      return false;
    }

    public RFC.SlopeWizardModel slope_wizard { get; set; } = new SlopeWizardModel();

    public TensionCrackData AutomaticTensionCrackSettings { get; set; }

    public SurfaceOptions SurfOptions
    {
      get
      {
        return _surfaceOptions;
      }
    }

    /// <summary>
    /// Returns all geometry nodes that carry one of the slope limit roles.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<SlopeLimitGeometryNode> GetSlopeLimitGeometryNodes()
    {
      return GeomGraph.GeometryNodeEnumerator.Where(gn =>
        gn.Role == CAD3DGraph.SLOPELIMIT_ROLE ||
        gn.Role == CAD3DGraph.SLOPELIMITAREA_ROLE ||
        gn.Role == CAD3DGraph.SLOPELIMITENTITY_ROLE ||
        gn.Role == CAD3DGraph.SLOPELIMITNPSURFACE_ROLE ||
        gn.Role == CAD3DGraph.SLOPELIMITZSURFACE_ROLE).Cast<SlopeLimitGeometryNode>();
    }

    public AnalysisSettings AnalysisSetting
    {
      get
      {
        return _analysisSetting;
      }
    }

    public DesignStandardSettings DesignStandardSetting
    {
      get
      {
        return _designStandardSettings;
      }
    }

    public GroundwaterSettings GWSetting
    {
      get
      {
        return _gwSetting;
      }
    }

    public SlideSeismicLoading SeismicLoad { get; private set; }

    public MultiPlanarModel MultiPlanarSettings { get; private set; }

    /// <summary>
    /// The argument is passed to the cache and tells it whether to refresh the compute file CRC
    /// while checking.
    /// </summary>
    public void CheckResultsAvailability(bool update_compute_file_crc)
    {
      ResultsAvailable = CachedResults.check_results_available(update_compute_file_crc);
    }

    public void CheckBombardmentResultsAvailability(bool update_compute_file_crc)
    {
      BombardmentResultsAvailable = CachedBombardmentResults.check_results_available(update_compute_file_crc);
    }

    /// <summary>
    /// Like the other Loaded flags below, this raises a change only when the value flips. The
    /// result-change handlers set it to false when its nodes are removed.
    /// </summary>
    public bool GlobalMinResultsLoaded
    {
      get
      {
        return _globalMinResultsLoaded;
      }
      set
      {
        if (_globalMinResultsLoaded != value)
        {
          _globalMinResultsLoaded = value;
          RaisePropertyChanged("GlobalMinResultsLoaded", !value, value);
        }
      }
    }

    public bool AllMinSurfaceResultsLoaded
    {
      get
      {
        return _allMinSurfaceResultsLoaded;
      }
      set
      {
        if (_allMinSurfaceResultsLoaded != value)
        {
          _allMinSurfaceResultsLoaded = value;
          RaisePropertyChanged("AllMinSurfaceResultsLoaded", !value, value);
        }
      }
    }

    public bool BombardmentSurfaceResultsLoaded
    {
      get
      {
        return _bombardmentSurfaceResultsLoaded;
      }
      set
      {
        if (_bombardmentSurfaceResultsLoaded != value)
        {
          _bombardmentSurfaceResultsLoaded = value;
          RaisePropertyChanged("BombardmentSurfaceResultsLoaded", !value, value);
        }
      }
    }

    public bool VoxelGridResultsLoaded
    {
      get
      {
        return _voxelGridResultsLoaded;
      }
      set
      {
        if (_voxelGridResultsLoaded != value)
        {
          _voxelGridResultsLoaded = value;
          RaisePropertyChanged("VoxelGridResultsLoaded", !value, value);
        }
      }
    }

    public bool SafetyMapResultsLoaded
    {
      get
      {
        return _safetyMapResultsLoaded;
      }
      set
      {
        if (_safetyMapResultsLoaded != value)
        {
          _safetyMapResultsLoaded = value;
          RaisePropertyChanged("SafetyMapResultsLoaded", !value, value);
        }
      }
    }

    public bool SearchGridResultsLoaded
    {
      get
      {
        return _searchGridResultsLoaded;
      }
      set
      {
        if (_searchGridResultsLoaded != value)
        {
          _searchGridResultsLoaded = value;
          RaisePropertyChanged("SearchGridResultsLoaded", !value, value);
        }
      }
    }

    /// <summary>
    /// Unlike the Loaded flags, this raises a change on every set, even when the value is
    /// unchanged.
    /// </summary>
    public bool ShowOutput
    {
      get
      {
        return _showOutput;
      }
      set
      {
        _showOutput = value;
        RaisePropertyChanged("ShowOutput");
      }
    }

    public bool ResultsHideNoMaterialFlag
    {
      get
      {
        return _resultsHideNoMaterialFlag;
      }
      set
      {
        _resultsHideNoMaterialFlag = value;
        RaisePropertyChanged("ResultsHideNoMaterialFlag");
      }
    }

    public SurfaceResultDisplayData SurfaceDisplayOptions
    {
      get
      {
        return _surfaceDisplayOptions;
      }
    }

    /// <summary>
    /// Labels follow the seismic mode: "Factor of Safety" normally, "Critical Seismic Coefficient"
    /// when the critical coefficient is being computed; the short forms below are "FS" and "Ky".
    /// </summary>
    public string FOSNameOutput
    {
      get
      {
        if (!SeismicLoad.IsComputeKY)
        {
          return "Factor of Safety";
        }
        return "Critical Seismic Coefficient";
      }
    }

    public string FOSNameOutputShort
    {
      get
      {
        if (!SeismicLoad.IsComputeKY)
        {
          return "FS";
        }
        return "Ky";
      }
    }

    public SlideFunctionLibrary functionLibrary
    {
      get
      {
        return _functionLibrary;
      }
    }

    public GeneralizedAnisotropicAdvancedOptions genAnisoAdvancedOptions
    {
      get
      {
        return _genAnisoAdvancedOptions;
      }
    }

    public StatisticsSettings StatsSetting
    {
      get
      {
        return _statsSetting;
      }
    }

    /// <summary>
    /// Tells whether the water node is used by any external volume in the given stage.
    /// </summary>
    /// <param name="node"></param>
    /// <param name="CurrentStage"></param>
    /// <returns></returns>
    public bool isWaterActive(CAD3DNode node, Stage CurrentStage)
    {
      foreach (GeometryNode leaf in GeomGraph.getExternalVolumeLeaves())
      {
        PhreaticCondition condition = GetPhreaticCondition(leaf, CurrentStage, this);
        if (condition != null && condition.UID == node.UID)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Checks each stage in order and stops at the first one where the node is active. No stages
    /// gives false.
    /// </summary>
    public bool isWaterActiveInAnyStage(CAD3DNode node)
    {
      foreach (Stage stage in Stages)
      {
        if (isWaterActive(node, stage))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Project summary edits are marked as affecting neither mesh nor results. Because "Results" is
    /// present but false, DoPreActions keeps cached results, while DoPostActions still runs its
    /// results path.
    /// </summary>
    public override void update_affects_flags_for_action(UndoableAction action)
    {
      if (action is UpdateProjectSummaryAction)
      {
        action.Affects.Add("Mesh", false);
        action.Affects.Add("Results", false);
      }
    }

    /// <summary>
    /// The log base name is the project location with its extension removed. For example, location
    /// projects\model.ext gives projects\model, which Results.getSurfaceLogFilename turns into the
    /// log file name.
    /// </summary>
    public bool SurfaceLogFileExists()
    {
      string directory = Path.GetDirectoryName(Location);
      char separator = Path.DirectorySeparatorChar;
      return File.Exists(Results.getSurfaceLogFilename(directory + separator.ToString() + Path.GetFileNameWithoutExtension(Location)));
    }

    /// <summary>
    /// Reads the whole log file built from the same base name; SurfaceLogFileExists tells whether
    /// it is there first.
    /// </summary>
    public string[] GetSurfaceLogFile()
    {
      string directory = Path.GetDirectoryName(Location);
      char separator = Path.DirectorySeparatorChar;
      return File.ReadAllLines(Results.getSurfaceLogFilename(directory + separator.ToString() + Path.GetFileNameWithoutExtension(Location)));
    }

    /// <summary>
    /// Null when analysis settings have not been created yet.
    /// </summary>
    public override Units GetUnits()
    {
      return AnalysisSetting?.Units;
    }

    /// <summary>
    /// Checks the external volumes that carry a material in every stage.
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public bool ValidateExternalGeometries(out string msg)
    {
      msg = "";
      IEnumerable<GeometryNode> leaves = SlideModelGraph?.getExternalVolumeLeaves()?.Where(gn =>
        gn != null &&
        !CAD3DGraph.CONSTRUCTION_ROLE.Equals(gn.Role) &&
        gn.AppliedProperties != null &&
        !gn.AppliedProperties.StageValues.Any(kv => kv.Value is ExcavationMaterial || kv.Value == null));

      ExternalValidation.Error error = default;
      int index = default;
      if (!ExternalValidation.Check(leaves, ref error, ref index))
      {
        msg = ExternalValidation.Interpret(error, index);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Searches only non-derived materials and returns the first one whose strength is both a
    /// BlockModelStrength object and of type BLOCK_MODEL.
    /// </summary>
    public MaterialData GetMaterialDataThatContainsBlockModel()
    {
      ICollectionView materials = MaterialsLibrary;
      if (materials == null)
      {
        return null;
      }

      return materials.OfType<MaterialData>().FirstOrDefault(m => m?.Strength is BlockModelStrength && m.StrengthType == MaterialStrengthType.BLOCK_MODEL);
    }

    /// <summary>
    /// The library's block model function counts as active only when some material also uses block
    /// model strength; otherwise null is returned.
    /// </summary>
    public BlockModelStrengthFunction GetActiveBlockModelStrengthFunction()
    {
      BlockModelStrengthFunction function = functionLibrary?.BlockModelFunction;
      if (function == null)
      {
        return null;
      }

      if (GetMaterialDataThatContainsBlockModel() == null)
      {
        return null;
      }

      return function;
    }

    public BlockModelStrengthFunction TempBlockModelStrengthFunction { get; set; }

    /// <summary>
    /// A parameter is disabled when the caller says so, when the temporary function's block model
    /// lacks that data type, when rapid drawdown is on, or when staged pseudostatic strength is on.
    /// Missing settings count as off.
    /// </summary>
    public bool IsBlockModelParameterEnabled(DataTypeName dataType, bool disabled)
    {
      if (disabled ||
          TempBlockModelStrengthFunction?.BlockModelNew?.TryGetDataType(dataType) == null ||
          (GWSetting?.IsRapidDrawdownOn ?? false) ||
          (SeismicLoad?.StagedPsuedostaticStrength ?? false))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// True when at least one geometry node carries the weak layer surface role.
    /// </summary>
    public bool WeakLayersExist()
    {
      return SlideModelGraph.GeometryNodeEnumerator.Where(gn => gn.Role == CAD3DGraph.WEAKLAYERSURFACE_ROLE).ToList().Count > 0;
    }
    #endregion
  }
}
