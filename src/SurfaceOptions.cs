using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using devDept.Geometry;
using RFC;
using EnumviewConverter = RFC.EnumViewConverter;

namespace Slide3;

/// <summary>
/// SurfaceOptions class, a class to store surface options in Slide3
/// </summary>
public class SurfaceOptions : PropertyChangedRaiser, IXMLConvertible
{
    #region Constants and Enums

    /// <summary>
    /// Grid resolution type
    /// </summary>
    public enum GridResolutionType
    {
        /// <summary>
        /// The first label is shown to users; the second is written to and read from project files
        /// and must stay stable.
        /// </summary>
        [DescriptionWithFileLabel("Low", "Low")]
        LOW,
        [DescriptionWithFileLabel("Medium", "Medium")]
        MEDIUM,
        [DescriptionWithFileLabel("High", "High")]
        HIGH
    }

    /// <summary>
    /// Search Method Enum
    /// </summary>
    public enum SearchMethod
    {
        /// <summary>
        /// NONE shows as "User-Defined Surfaces" but is a search method value; the compute engine
        /// receives "none" for it.
        /// </summary>
        [DescriptionWithFileLabel("User-Defined Surfaces", "None")]
        NONE,
        [DescriptionWithFileLabel("Grid Search", "GridSearch")]
        GRID,
        [DescriptionWithFileLabel("Cuckoo Search", "CuckooSearch")]
        CUCKOO_SEARCH,
        [DescriptionWithFileLabel("Particle Swarm Search", "ParticleSwarmSearch")]
        PARTICLE_SWARM_SEARCH,
        [DescriptionWithFileLabel("Auto Refine Search", "AutoRefineSearch")]
        AUTO_REFINE
    }

    /// <summary>
    /// Surface Type Enum
    /// </summary>
    public enum SurfaceType
    {
        [DescriptionWithFileLabel("Sphere", "Sphere")]
        SPHERE,
        [DescriptionWithFileLabel("Ellipsoid", "Ellipsoid")]
        ELLIPSOID,
        [DescriptionWithFileLabel("Multi-Planar", "Multiplanar")]
        MULTIPLANAR,
        /// <summary>
        /// The member is NURB, but its display and file label is "Spline".
        /// </summary>
        [DescriptionWithFileLabel("Spline", "Spline")]
        NURB,
        [DescriptionWithFileLabel("General", "General")]
        GENERAL,
        [DescriptionWithFileLabel("Wedge", "Wedge")]
        WEDGE,
        [DescriptionWithFileLabel("Multi-Planar-Conglomerate", "Multiplanar_Conglomerate")]
        MULTIPLANAR_CONGLOMERATE,
    }

    /// <summary>
    /// Weak Layer Handling Enum
    /// </summary>
    public enum WeakLayerHandling
    {
        [DescriptionWithFileLabel("Automatic case generation", "automatic")]
        AUTOMATIC,
        [DescriptionWithFileLabel("Always snap to highest layer", "highest")]
        HIGHEST,
        /// <summary>
        /// The file label "metaheuristic" is what saved files contain for this member.
        /// </summary>
        [DescriptionWithFileLabel("Heuristic (recommended)", "metaheuristic")]
        METAHEURISTIC,
    }

    /// <summary>
    /// Surface generation method
    /// </summary>
    public enum eSurfaceGenerationMethod
    {
        /// <summary>
        /// Explicit values keep each member's integer stable. The file stores the label, not this
        /// number.
        /// </summary>
        [DescriptionWithFileLabel("Classic Search Method", "SURFACE_GEN_SEARCH_METHOD")]
        SURFACE_GEN_SEARCH_METHOD = 0,
        [DescriptionWithFileLabel("User-Defined Surfaces", "SURFACE_GEN_USER_DEFINED")]
        SURFACE_GEN_USER_DEFINED = 1,
        [DescriptionWithFileLabel("Taper search", "SURFACE_GEN_TAPER")]
        SURFACE_GEN_TAPER = 2
    }

    
    /// <summary>
    /// Method to copy one SurfaceOption to another
    /// </summary>
    /// <param name="surfaceOptionsToCopy"></param>
    /// <param name="objectRecieving"></param>
    /// <returns></returns>
    public static SurfaceOptions Copy(SurfaceOptions surfaceOptionsToCopy, SurfaceOptions objectRecieving)
    {
        // Properties are assigned through their setters, so the receiving object raises change
        // events for each value that differs.
        objectRecieving.surfaceType = surfaceOptionsToCopy.surfaceType;
        // Setting this raises the Is...Searching and optimize_max_iteration events on the
        // receiver.
        objectRecieving.SurfaceGenerationMethod = surfaceOptionsToCopy.SurfaceGenerationMethod;        
        objectRecieving.method = surfaceOptionsToCopy.method;
        objectRecieving.composite_surfaces = surfaceOptionsToCopy.composite_surfaces;
        objectRecieving.weak_layers_active = surfaceOptionsToCopy.weak_layers_active;
        objectRecieving.grid_radius_increment = surfaceOptionsToCopy.grid_radius_increment;

        objectRecieving.cuckoo_max_iterations = surfaceOptionsToCopy.cuckoo_max_iterations;
        objectRecieving.cuckoo_num_nests = surfaceOptionsToCopy.cuckoo_num_nests;
        objectRecieving.cuckoo_random_seed = surfaceOptionsToCopy.cuckoo_random_seed;
        objectRecieving.cuckoo_min_reject_ratio = surfaceOptionsToCopy.cuckoo_min_reject_ratio;
        objectRecieving.cuckoo_max_reject_ratio = surfaceOptionsToCopy.cuckoo_max_reject_ratio;
        objectRecieving.cuckoo_is_search_region = surfaceOptionsToCopy.cuckoo_is_search_region;
        objectRecieving.cuckoo_sr_p1 = surfaceOptionsToCopy.cuckoo_sr_p1;
        objectRecieving.cuckoo_sr_p2 = surfaceOptionsToCopy.cuckoo_sr_p2;
        objectRecieving.cuckoo_num_control_points = surfaceOptionsToCopy.cuckoo_num_control_points;

        objectRecieving.pswrm_max_iterations = surfaceOptionsToCopy.pswrm_max_iterations;
        objectRecieving.pswrm_num_particles = surfaceOptionsToCopy.pswrm_num_particles;
        objectRecieving.pswrm_is_search_region = surfaceOptionsToCopy.pswrm_is_search_region;
        objectRecieving.pswrm_sr_p1 = surfaceOptionsToCopy.pswrm_sr_p1;
        objectRecieving.pswrm_sr_p2 = surfaceOptionsToCopy.pswrm_sr_p2;
        objectRecieving.pswrm_num_control_points = surfaceOptionsToCopy.pswrm_num_control_points;
        objectRecieving.pswrm_is_multi_modal = surfaceOptionsToCopy.pswrm_is_multi_modal;
        objectRecieving.pswrm_radius_span = surfaceOptionsToCopy.pswrm_radius_span;
        objectRecieving.pswrm_max_num_mins = surfaceOptionsToCopy.pswrm_max_num_mins;
        objectRecieving.pswrm_max_fs = surfaceOptionsToCopy.pswrm_max_fs;

        objectRecieving.autorefine_max_iterations = surfaceOptionsToCopy.autorefine_max_iterations;
        objectRecieving.autorefine_nx = surfaceOptionsToCopy.autorefine_nx;
        objectRecieving.autorefine_ny = surfaceOptionsToCopy.autorefine_ny;
        objectRecieving.autorefine_num_surf = surfaceOptionsToCopy.autorefine_num_surf;


        //filtering
        objectRecieving.is_min_elevation = surfaceOptionsToCopy.is_min_elevation;
        objectRecieving.is_min_depth = surfaceOptionsToCopy.is_min_depth;
        objectRecieving.is_min_volume = surfaceOptionsToCopy.is_min_volume;
        objectRecieving.is_min_weight = surfaceOptionsToCopy.is_min_weight;
        objectRecieving.min_elevation = surfaceOptionsToCopy.min_elevation;
        objectRecieving.min_depth = surfaceOptionsToCopy.min_depth;
        objectRecieving.min_volume = surfaceOptionsToCopy.min_volume;
        objectRecieving.min_weight = surfaceOptionsToCopy.min_weight;

        objectRecieving.is_max_elevation = surfaceOptionsToCopy.is_max_elevation;
        objectRecieving.is_max_depth = surfaceOptionsToCopy.is_max_depth;
        objectRecieving.is_max_volume = surfaceOptionsToCopy.is_max_volume;
        objectRecieving.is_max_weight = surfaceOptionsToCopy.is_max_weight;
        objectRecieving.max_elevation = surfaceOptionsToCopy.max_elevation;
        objectRecieving.max_depth = surfaceOptionsToCopy.max_depth;
        objectRecieving.max_volume = surfaceOptionsToCopy.max_volume;
        objectRecieving.max_weight = surfaceOptionsToCopy.max_weight;

        objectRecieving.is_optimized = surfaceOptionsToCopy.is_optimized;
        objectRecieving.is_optimized_user_defined = surfaceOptionsToCopy.is_optimized_user_defined;
        objectRecieving.is_optimized_taper = surfaceOptionsToCopy.is_optimized_taper;
        objectRecieving.optimize_iteration_tol = surfaceOptionsToCopy.optimize_iteration_tol;
        objectRecieving.optimize_max_concave_angle = surfaceOptionsToCopy.optimize_max_concave_angle;
        // The backing field is copied rather than the property, so the taper-mode redirect to the
        // selected preset does not apply here. The preset's own count travels with the preset
        // objects below.
        objectRecieving._optimize_max_iteration = surfaceOptionsToCopy._optimize_max_iteration;


        objectRecieving.weak_layer_handling = surfaceOptionsToCopy.weak_layer_handling;
        objectRecieving.weak_layer_extrapolate = surfaceOptionsToCopy.weak_layer_extrapolate;

        objectRecieving.grid_resolution = surfaceOptionsToCopy.grid_resolution;

        objectRecieving.conversion_grid_resolution = surfaceOptionsToCopy.conversion_grid_resolution;

        objectRecieving.grid_basal_grid_points = surfaceOptionsToCopy.grid_basal_grid_points;


        // The depth presets are assigned as objects, so both instances refer to the same preset
        // objects afterwards. A change to one preset's values shows in both.
        objectRecieving.UserDefDepthOfSearch = surfaceOptionsToCopy.UserDefDepthOfSearch;
        objectRecieving.CoarseDefDepthOfSearch = surfaceOptionsToCopy.CoarseDefDepthOfSearch;
        objectRecieving.MediumDefDepthOfSearch = surfaceOptionsToCopy.MediumDefDepthOfSearch;
        objectRecieving.FineDefDepthOfSearch = surfaceOptionsToCopy.FineDefDepthOfSearch;
        // The selected preset is copied by reference as well. If it was one of the source's
        // presets, it stays the same object as that preset on the receiver.
        objectRecieving.SelectedDepthOfSearch = surfaceOptionsToCopy.SelectedDepthOfSearch;

        // Returns the receiver so the call can be used in an expression.
        return objectRecieving;
    }

    /// <summary>
    /// Non-heuristic weak layer warning num
    /// </summary>
    public static readonly int NON_HEURISTIC_WEAK_LAYER_WARNING_NUM = 4;
    /// <summary>
    /// Weak layer info link
    /// </summary>
    public static readonly string WEAK_LAYER_INFO_LINK = "https://help.example/slide3/documentation/material-properties/weak-layer";
    /// <summary>
    /// Weak layer tolerance
    /// </summary>
    public static readonly double WEAK_LAYER_TRIANGLE_TOLERANCE = 0.05;
    
    #endregion
    #region Constants
    
    /// <summary>
    /// Defaults applied to the four maximum surface filters on reset.
    /// </summary>
    protected const double SURFACE_FILTER_MAX_DEFAULT = 50.0;
    /// <summary>
    /// Defaults applied to the four minimum surface filters on reset.
    /// </summary>
    protected const double SURFACE_FILTER_MIN_DEFAULT = 0.0;
    /// <summary>
    /// Default iteration count shared by cuckoo and particle swarm search.
    /// </summary>
    public const int NUM_DEFAULT_ITERS_METAHEURISTIC = 40;
    /// <summary>
    /// Default nest or particle count shared by cuckoo and particle swarm search.
    /// </summary>
    public const int NUM_DEFAULT_ENT_METAHEURISTIC = 20;
    public const int NUM_DEFAULT_ITERS_SA = 20;

    #endregion
    #region Fields

    
    #region base stuff
    
    /// <summary>
    /// Surface type
    /// </summary>
    private SurfaceType _surfaceType;

    /// <summary>
    /// Weak layer handling
    /// </summary>
    private WeakLayerHandling _weakLayerHandling;

    /// <summary>
    /// Weak layer extrapolate
    /// </summary>
    private bool _weakLayerExtrapolate;


    /// <summary>
    /// Surface generation method
    /// </summary>
    private eSurfaceGenerationMethod _surface_generation_method;
    /// <summary>
    /// Search method
    /// </summary>
    private SearchMethod _method;

    /// <summary>
    /// Composite surfaces
    /// </summary>
    private bool _composite_surfaces;

    /// <summary>
    /// Weak layers active
    /// </summary>
    private bool _weak_layers_active;

    /// <summary>
    /// Grid resolution
    /// </summary>
    private GridResolutionType _grid_resolution;

    /// <summary>
    /// Conversion grid resolution
    /// </summary>
    private GridResolutionType _conversion_grid_resolution;
    #endregion
    #region Filtering
    /// <summary>
    /// Is minimum elevation
    /// </summary>
    private bool _is_min_elevation;

    /// <summary>
    /// Is minimum depth
    /// </summary>
    private bool _is_min_depth;

    /// <summary>
    /// Is minimum volume
    /// </summary>
    private bool _is_min_volume;

    /// <summary>
    /// Is minimum weight
    /// </summary>
    private bool _is_min_weight;

    /// <summary>
    /// Minimum elevation
    /// </summary>
    private double _min_elevation;

    /// <summary>
    /// Minimum depth
    /// </summary>
    private double _min_depth;

    /// <summary>
    /// Minimum volume
    /// </summary>
    private double _min_volume;

    /// <summary>
    /// Minimum weight
    /// </summary>
    private double _min_weight;

    /// <summary>
    /// Is maximum elevation
    /// </summary>
    private bool _is_max_elevation;

    /// <summary>
    /// Is maximum depth
    /// </summary>
    private bool _is_max_depth;

    /// <summary>
    /// Is maximum volume
    /// </summary>
    private bool _is_max_volume;

    /// <summary>
    /// Is maximum weight
    /// </summary>
    private bool _is_max_weight;

    /// <summary>
    /// Maximum elevation
    /// </summary>
    private double _max_elevation;

    /// <summary>
    /// Maximum depth
    /// </summary>
    private double _max_depth;

    /// <summary>
    /// Maximum volume
    /// </summary>
    private double _max_volume;

    /// <summary>
    /// Maximum weight
    /// </summary>
    private double _max_weight;
    #endregion
    #region Auto Refine
    /// <summary>
    /// Auto refine iterations max
    /// </summary>
    private int _autorefine_max_iterations;

    /// <summary>
    /// Auto refine nx
    /// </summary>
    private int _autorefine_nx;

    /// <summary>
    /// Auto refine ny
    /// </summary>
    private int _autorefine_ny;

    /// <summary>
    /// Auto refine num surf
    /// </summary>
    private int _autorefine_num_surf;
    #endregion
    #region Cuckoo Search
    /// <summary>
    /// Cuckoo iterations max
    /// </summary>
    private int _cuckoo_max_iterations;

    /// <summary>
    /// Cuckoo nests
    /// </summary>
    private int _cuckoo_num_nests;

    /// <summary>
    /// Cuckoo random seed
    /// </summary>
    private double _cuckoo_random_seed;

    /// <summary>
    /// Cuckoo min rejection
    /// </summary>
    private double _cuckoo_min_reject_ratio;

    /// <summary>
    /// Cuckoo max rejection
    /// </summary>
    private double _cuckoo_max_reject_ratio;

    /// <summary>
    /// Cuckoo is searching a region
    /// </summary>
    private bool _cuckoo_is_search_region;

    /// <summary>
    /// Cuckoo point 1 of search region
    /// </summary>
    private Point2D _cuckoo_sr_p1;

    /// <summary>
    /// Cuckoo point 2 of search region
    /// </summary>
    private Point2D _cuckoo_sr_p2;

    /// <summary>
    /// Number of control points for the cuckoo search
    /// </summary>
    private int _cuckoo_num_control_points;

    /// <summary>
    /// Increment of the radius in the grid search
    /// </summary>
    private int _grid_radius_increment;
    #endregion
    #region PSWRM
    /// <summary>
    /// Particle swarm iterations max
    /// </summary>
    private int _pswrm_max_iterations;

    /// <summary>
    /// Particle swarm is searching a region
    /// </summary>
    private bool _pswrm_is_search_region;

    /// <summary>
    /// Point 1 of search region for particle swarm
    /// </summary>
    private Point2D _pswrm_sr_p1;

    /// <summary>
    /// Point 2 of search region for particle swarm
    /// </summary>
    private Point2D _pswrm_sr_p2;

    /// <summary>
    /// Number of control points for particle swarm
    /// </summary>
    private int _pswrm_num_control_points;

    /// <summary>
    /// Number of particles
    /// </summary>
    private int _pswrm_num_particles;

    /// <summary>
    /// Swarm is multi-modal
    /// </summary>
    private bool _pswrm_is_multi_modal;

    /// <summary>
    /// Particle swarm radius span
    /// </summary>
    private int _pswrm_radius_span;

    /// <summary>
    /// Particle swarm maximum number of minima
    /// </summary>
    private int _pswrm_max_num_mins;

    /// <summary>
    /// Particle swarm maximum factor of safety
    /// </summary>
    private double _pswrm_max_fs;
    #endregion
    #region Is Optimized
    /// <summary>
    /// Result is optimized
    /// </summary>
    private bool _is_optimized;

    /// <summary>
    /// Is optimized user defined
    /// </summary>
    private bool _is_optimized_user_defined;

    /// <summary>
    /// Is optimized taper
    /// </summary>
    private bool _is_optimized_taper = true;

    /// <summary>
    /// Optimization max iteration
    /// </summary>
    private int _optimize_max_iteration;

    /// <summary>
    /// Optimization iteration tolerance
    /// </summary>
    private double _optimize_iteration_tol;

    /// <summary>
    /// Optimization maximum concave angle
    /// </summary>
    private double _optimize_max_concave_angle;
    #endregion
    #region Grid
    /// <summary>
    /// Grid number of points along each basal line
    /// </summary>
    public int grid_basal_grid_points { get; set; }


    #endregion
    #region Taper
    /// <summary>
    /// The user-defined depth of search
    /// </summary>
    private UserDefinedDepthOfSearch _userDefDepthOfSearch = new();

    /// <summary>
    /// Coarse depth of search
    /// </summary>
    private CoarseDepthOfSearch _coarseDefDepthOfSearch = new();

    /// <summary>
    /// Medium depth of search
    /// </summary>
    private MediumDepthOfSearch _mediumDefDepthOfSearch = new();

    /// <summary>
    /// Fine depth of search
    /// </summary>
    private FineDepthOfSearch _fineDefDepthOfSearch = new ();

    /// <summary>
    /// The ITaperDepthOfSearch object that is being currently used
    /// </summary>
    private ITaperDepthOfSearch _selectedDepthOfSearch = new MediumDepthOfSearch();
    #endregion
    #endregion
    #region Constructors/Finalizers
    
    /// <summary>
    /// Default Constructor. Creates an instance of SurfaceOptions. This is used to create a thread task on GenerateSurfaces. Uses defaults values for members.
    /// </summary>
    public SurfaceOptions()
    {
        // Sets every option through its property, so a new instance already holds the defaults.
        ResetDefaults();
    }

    /// <summary>
    /// Copy Constructor, Creates an instance of SurfaceOptions from another SurfaceOptions object. This is used to create a thread task on GenerateSurfaces.
    /// </summary>
    /// <param name="other">The SurfaceOptions object to copy</param>
    public SurfaceOptions(SurfaceOptions other)
    {
        // ResetDefaults is not called here. Every value comes from other, and the preset objects
        // initialised at declaration are replaced by other's.
        Copy(other, this);
    }

    /// <summary>
    /// Reset the SurfaceOptions object
    /// </summary>
    public void ResetDefaults()
    {
        #region FileStuff

        // Ellipsoid surfaces with cuckoo search under the classic search method are the starting
        // configuration.
        surfaceType = SurfaceType.ELLIPSOID;
        SurfaceGenerationMethod = eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD;
        method = SearchMethod.CUCKOO_SEARCH;
        composite_surfaces = false;
        weak_layers_active = false;


        // Cuckoo and particle swarm share these iteration and population defaults: 40 iterations
        // and 20 nests or particles.
        cuckoo_max_iterations = NUM_DEFAULT_ITERS_METAHEURISTIC;
        cuckoo_num_nests = NUM_DEFAULT_ENT_METAHEURISTIC;
        cuckoo_random_seed = 10000;
        cuckoo_min_reject_ratio = 0.1;
        cuckoo_max_reject_ratio = 0.6;
        cuckoo_is_search_region = false;
        // The search-region corners start at the origin and are used only when
        // cuckoo_is_search_region is true.
        cuckoo_sr_p1 = new Point2D(0, 0);
        cuckoo_sr_p2 = new Point2D(0, 0);
        cuckoo_num_control_points = 8;

        grid_radius_increment = 10;

        autorefine_max_iterations = 5;
        autorefine_nx = 5;
        autorefine_ny = 5;
        autorefine_num_surf = 8;

        optimize_iteration_tol = 0.0001;
        optimize_max_concave_angle = 5;
        _optimize_max_iteration = 20;

        // Only the classic and taper modes start with optimization on.
        is_optimized = true;
        is_optimized_user_defined = false;
        is_optimized_taper = true;

        pswrm_max_iterations = NUM_DEFAULT_ITERS_METAHEURISTIC;
        pswrm_num_particles = NUM_DEFAULT_ENT_METAHEURISTIC;
        pswrm_is_search_region = false;
        pswrm_sr_p1 = new Point2D(0, 0);
        pswrm_sr_p2 = new Point2D(0, 0);
        pswrm_num_control_points = 8;

        pswrm_is_multi_modal = false;
        pswrm_radius_span = 10;
        pswrm_max_num_mins = 3;
        pswrm_max_fs = 3;

        // Newly reset options use AUTOMATIC, whereas a file lacking the element loads as HIGHEST
        // (see fromXML).
        weak_layer_handling = WeakLayerHandling.AUTOMATIC;
        weak_layer_extrapolate = true;

        grid_resolution = GridResolutionType.MEDIUM;

        conversion_grid_resolution = GridResolutionType.MEDIUM;

        #endregion

        #region InternalStuff
        
        // All four minimum filters start off, with their limits at 0.
        is_min_elevation = is_min_depth = is_min_volume = is_min_weight = false;
        min_elevation = min_depth = min_volume = min_weight = SURFACE_FILTER_MIN_DEFAULT;

        // All four maximum filters start off, with their limits at 50.
        is_max_elevation = is_max_depth = is_max_volume = is_max_weight = false;
        max_elevation = max_depth = max_volume = max_weight = SURFACE_FILTER_MAX_DEFAULT;

        grid_basal_grid_points = 5;

        // Replaces the user-defined preset with a fresh one, dropping any values it held.
        UserDefDepthOfSearch = new UserDefinedDepthOfSearch();
        // The selected preset is a fresh medium object, separate from the MediumDefDepthOfSearch
        // instance, until fromXML selects from the stored presets.
        SelectedDepthOfSearch = new MediumDepthOfSearch();
        
        #endregion
    }

    #endregion

    
    
    
    
    #region File Stuff

    /// <summary>
    /// SurfaceType
    /// </summary>
    public SurfaceType surfaceType
    {
        get
        {
            return _surfaceType;
        }
        set
        {
            _surfaceType = value;
            RaisePropertyChanged("surfaceType");
        }
    }
    
    /// <summary>
    /// Weak Layer Handling option
    /// </summary>
    public WeakLayerHandling weak_layer_handling
    {
        get
        {
            return _weakLayerHandling;
        }
        set
        {
            _weakLayerHandling = value;
            RaisePropertyChanged("weak_layer_handling");
        }
    }

    /// <summary>
    /// Weak Layer extrapolate
    /// </summary>
    public bool weak_layer_extrapolate
    {
        get
        {
            return _weakLayerExtrapolate;
        }
        set
        {
            _weakLayerExtrapolate = value;
            RaisePropertyChanged("weak_layer_extrapolate");
        }
    }

    /// <summary>
    /// Surface type to string
    /// </summary>
    /// <returns></returns>
    public string surfaceTypeToComputeString()
    {
        // the surface type to string when in metaheuristic/manual mode is determined by the method
        // instead of the surfaceType member due to taper search
        // taper just calls the appropriate metaheuristic type, any/sphere/ellipsoid
        // manual mode just sets surfaces from the user and is set to any

        if (IsManualSearching)
        {
            return "any";
        }

        // surfaceType is used only with the classic search method. MULTIPLANAR_CONGLOMERATE has no
        // case and falls to the default "sphere".
        if (IsAutomaticSearching)
        {
            switch (surfaceType)
            {
                case SurfaceType.SPHERE:
                    return "sphere";
                case SurfaceType.ELLIPSOID:
                    return "ellipsoid";
                case SurfaceType.MULTIPLANAR:
                    return "multiplanar";
                case SurfaceType.NURB:
                    return "nurbs";
                case SurfaceType.GENERAL:
                    return "surface";
                case SurfaceType.WEDGE:
                    return "wedge";
                default:
                    return "sphere";
            }
        }

        // Reached only in taper mode, which always sends "nurbs" whatever surfaceType holds.
        return "nurbs";
    }

    #region Method stuff

    /// <summary>
    /// The surface generation method.
    /// This determines if we are using search methods, user defined surfaces, or the taper search.
    /// </summary>
    public eSurfaceGenerationMethod SurfaceGenerationMethod
    {
        get
        {
            return _surface_generation_method;
        }
        set
        {
            // Events are raised only on a real change. Setting the same method again notifies
            // nothing, including the three Is...Searching flags.
            if (_surface_generation_method != value)
            {
                _surface_generation_method = value;
                RaisePropertyChanged("IsAutomaticSearching");
                RaisePropertyChanged("IsManualSearching");
                RaisePropertyChanged("IsTaperSearching");
                // optimize_max_iteration reads from a different source in taper mode, so bindings
                // must refresh it whenever the generation method changes.
                RaisePropertyChanged("optimize_max_iteration");
                RaisePropertyChanged("SurfaceGenerationMethod");
            }
        }
    }
    
    /// <summary>
    /// Gets the display name of the surface generation method.
    /// </summary>
    /// <returns>the name of the surface generation method</returns>
    public string SurfaceGenMethodToName()
    {
        // Any value outside the three defined methods gives an empty name.
        string val = string.Empty;
        switch (SurfaceGenerationMethod)
        {
            default:
                              val = string.Empty;
                              break;
            case eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD:
                              val = "Search Methods";
                              break;
            case eSurfaceGenerationMethod.SURFACE_GEN_USER_DEFINED:
                              val = "User-Defined Surfaces";
                              break;
            case eSurfaceGenerationMethod.SURFACE_GEN_TAPER:
                              val = "Taper search";
                              break;
        }

        return val;

    }

    /// <summary>
    /// Get or Set the automatic searching
    /// </summary>
    public bool IsAutomaticSearching
    {
        get
        {
            return _surface_generation_method == eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD;
        }
        set
        {
            // Setting false never changes anything. Setting true switches the method by writing
            // the field directly, so no change events are raised on this path.
            if (value && _surface_generation_method != eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD)
            {
                _surface_generation_method = eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD;
            }
        }
    }

    /// <summary>
    /// Get or set the manual searching
    /// </summary>
    public bool IsManualSearching
    {
        get
        {
            return _surface_generation_method == eSurfaceGenerationMethod.SURFACE_GEN_USER_DEFINED;
        }
        set
        {
            // Same rule as IsAutomaticSearching: only true switches the method, and no events are
            // raised.
            if (value && _surface_generation_method != eSurfaceGenerationMethod.SURFACE_GEN_USER_DEFINED)
            {
                _surface_generation_method = eSurfaceGenerationMethod.SURFACE_GEN_USER_DEFINED;
            }
        }
    }

    /// <summary>
    /// Get the taper searching
    /// </summary>
    public bool IsTaperSearching
    {
        get
        {
            return _surface_generation_method == eSurfaceGenerationMethod.SURFACE_GEN_TAPER;
        }
    }
    #endregion
    
    #region Search Method
    
    /// <summary>
    /// The search method
    /// </summary>
    public SearchMethod method
    {
        get
        {
            return _method;
        }
        set
        {
            _method = value;
            RaisePropertyChanged("method");
        }
    }

    /// <summary>
    /// Converts the search method to the appropriate input for the compute engine.
    /// </summary>
    /// <returns>The search method in compute format</returns>
    public string searchMethodToComputeString()
    {
        // User-defined mode always sends "none", whatever method holds.
        if (IsManualSearching)
        {
            return "none";
        }

        // The stored method is used only with the classic search method.
        if (IsAutomaticSearching)
        {
            switch (method)
            {
                case SearchMethod.NONE:
                    return "none";
                case SearchMethod.GRID:
                    return "grid";
                case SearchMethod.CUCKOO_SEARCH:
                    return "cuckoo";
                case SearchMethod.PARTICLE_SWARM_SEARCH:
                    return "pso";
                case SearchMethod.AUTO_REFINE:
                    return "autorefine";
                default:
                    return "none";
            }
        }
        
        // Reached only in taper mode, which always sends "pso" whatever method holds.
        return "pso";
    }

    #endregion

    /// <summary>
    /// TRUE composite surfaces
    /// </summary>
    public bool composite_surfaces
    {
        get
        {
            return _composite_surfaces;
        }
        set
        {
            _composite_surfaces = value;
            RaisePropertyChanged("composite_surfaces");
        }
    }

    /// <summary>
    /// Weak_layers_active
    /// </summary>
    public bool weak_layers_active
    {
        get
        {
            return _weak_layers_active;
        }
        set
        {
            _weak_layers_active = value;
            RaisePropertyChanged("weak_layers_active");
        }
    }

    #region Grid search options

    /// <summary>
    /// The latest grid resolution used for computations (required for refrehsing warnings)
    /// </summary>
    public GridResolutionType grid_resolution
    {
        get
        {
            return _grid_resolution;
        }
        set
        {
            // The old value is kept so the event can carry both old and new values. No event is
            // raised when the value does not change.
            GridResolutionType oldRes = _grid_resolution;
            if (oldRes != value)
            {
                _grid_resolution = value;
                RaisePropertyChanged("grid_resolution", value, oldRes);
            }
        }
    }

    /// <summary>
    /// The latest conversion grid resolution (required for refrehsing warnings)
    /// </summary>
    public GridResolutionType conversion_grid_resolution
    {
        get
        {
            return _conversion_grid_resolution;
        }
        set
        {
            GridResolutionType oldRes = _conversion_grid_resolution;
            if (oldRes != value)
            {
                _conversion_grid_resolution = value;
                RaisePropertyChanged("conversion_grid_resolution", value, oldRes);
            }
        }
    }
    #endregion

    #region Result Filtering Options
    /// <summary>
    /// True if is_min_elevation
    /// </summary>
    public bool is_min_elevation
    {
        get
        {
            return _is_min_elevation;
        }
        set
        {
            bool oldVal = _is_min_elevation;
            if (oldVal != value)
            {
                _is_min_elevation = value;
                RaisePropertyChanged("is_min_elevation", value, oldVal);
            }
        }
    }

    /// <summary>
    /// True if min_depth is active
    /// </summary>
    public bool is_min_depth
    {
        get
        {
            return _is_min_depth;
        }
        set
        {
            bool oldVal = _is_min_depth;
            if (oldVal != value)
            {
                _is_min_depth = value;
                RaisePropertyChanged("is_min_depth", value, oldVal);
            }
        }
    }

    /// <summary>
    /// True if is_min_volume is active
    /// </summary>
    public bool is_min_volume
    {
        get
        {
            return _is_min_volume;
        }
        set
        {
            bool oldVal = _is_min_volume;
            if (oldVal != value)
            {
                _is_min_volume = value;
                RaisePropertyChanged("is_min_volume", value, oldVal);
            }
        }
    }

    /// <summary>
    /// True if is_min_weight is active
    /// </summary>
    public bool is_min_weight
    {
        get
        {
            return _is_min_weight;
        }
        set
        {
            bool oldVal = _is_min_weight;
            if (oldVal != value)
            {
                _is_min_weight = value;
                RaisePropertyChanged("is_min_weight", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The min elevation
    /// </summary>
    public double min_elevation
    {
        get
        {
            return _min_elevation;
        }
        set
        {
            double oldVal = _min_elevation;
            if (oldVal != value)
            {
                _min_elevation = value;
                RaisePropertyChanged("min_elevation", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The min depth allowed in a surface
    /// </summary>
    public double min_depth
    {
        get
        {
            return _min_depth;
        }
        set
        {
            double oldVal = _min_depth;
            if (oldVal != value)
            {
                _min_depth = value;
                RaisePropertyChanged("min_depth", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The min volume allowed in a surface
    /// </summary>
    public double min_volume
    {
        get
        {
            return _min_volume;
        }
        set
        {
            double oldVal = _min_volume;
            if (oldVal != value)
            {
                _min_volume = value;
                RaisePropertyChanged("min_volume", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The min weight allowed in a surface
    /// </summary>
    public double min_weight
    {
        get
        {
            return _min_weight;
        }
        set
        {
            double oldVal = _min_weight;
            if (oldVal != value)
            {
                _min_weight = value;
                RaisePropertyChanged("min_weight", value, oldVal);
            }
        }
    }

    /// <summary>
    /// TRUE if the maximum elevation of any surface must not exceed the max_elevation
    /// </summary>
    public bool is_max_elevation
    {
        get
        {
            return _is_max_elevation;
        }
        set
        {
            bool oldVal = _is_max_elevation;
            if (oldVal != value)
            {
                _is_max_elevation = value;
                RaisePropertyChanged("is_max_elevation", value, oldVal);
            }
        }
    }

    /// <summary>
    /// TRUE if the maximum depth of any surface must not exceed the max_depth
    /// </summary>
    public bool is_max_depth
    {
        get
        {
            return _is_max_depth;
        }
        set
        {
            bool oldVal = _is_max_depth;
            if (oldVal != value)
            {
                _is_max_depth = value;
                RaisePropertyChanged("is_max_depth", value, oldVal);
            }
        }
    }

    /// <summary>
    /// TRUE if the maximum volume of any surface must not exceed the max_volume
    /// </summary>
    public bool is_max_volume
    {
        get
        {
            return _is_max_volume;
        }
        set
        {
            bool oldVal = _is_max_volume;
            if (oldVal != value)
            {
                _is_max_volume = value;
                RaisePropertyChanged("is_max_volume", value, oldVal);
            }
        }
    }

    /// <summary>
    /// TRUE if the maximum weight of any surface must not exceed the max_weight
    /// </summary>
    public bool is_max_weight
    {
        get
        {
            return _is_max_weight;
        }
        set
        {
            bool oldVal = _is_max_weight;
            if (oldVal != value)
            {
                _is_max_weight = value;
                RaisePropertyChanged("is_max_weight", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The upper limit of the surface maximum elevation allowed in cases
    /// </summary>
    public double max_elevation
    {
        get
        {
            return _max_elevation;
        }
        set
        {
            double oldVal = _max_elevation;
            if (oldVal != value)
            {
                _max_elevation = value;
                RaisePropertyChanged("max_elevation", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The upper limit of the maximum depth allowed in cases
    /// </summary>
    public double max_depth
    {
        get
        {
            return _max_depth;
        }
        set
        {
            double oldVal = _max_depth;
            if (oldVal != value)
            {
                _max_depth = value;
                RaisePropertyChanged("max_depth", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The upper limit of the maximum volume allowed in cases
    /// </summary>
    public double max_volume
    {
        get
        {
            return _max_volume;
        }
        set
        {
            double oldVal = _max_volume;
            if (oldVal != value)
            {
                _max_volume = value;
                RaisePropertyChanged("max_volume", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The upper limit of the maximum weight allowed in cases
    /// </summary>
    public double max_weight
    {
        get
        {
            return _max_weight;
        }
        set
        {
            double oldVal = _max_weight;
            if (oldVal != value)
            {
                _max_weight = value;
                RaisePropertyChanged("max_weight", value, oldVal);
            }
        }
    }
    #endregion
    #region AutoRefine stuff

    /// <summary>
    /// Maximum number of auto refine iterations
    /// </summary>
    public int autorefine_max_iterations
    {
        get
        {
            return _autorefine_max_iterations;
        }
        set
        {
            int oldVal = _autorefine_max_iterations;
            if (oldVal != value)
            {
                _autorefine_max_iterations = value;
                RaisePropertyChanged("autorefine_max_iterations", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Maximum nx value for intersections
    /// </summary>
    public int autorefine_nx
    {
        get
        {
            return _autorefine_nx;
        }
        set
        {
            int oldVal = _autorefine_nx;
            if (oldVal != value)
            {
                _autorefine_nx = value;
                RaisePropertyChanged("autorefine_nx", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Maximum ny value for intersections
    /// </summary>
    public int autorefine_ny
    {
        get
        {
            return _autorefine_ny;
        }
        set
        {
            int oldVal = _autorefine_ny;
            if (oldVal != value)
            {
                _autorefine_ny = value;
                RaisePropertyChanged("autorefine_ny", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Number of surfaces to store at end of search
    /// </summary>
    public int autorefine_num_surf
    {
        get
        {
            return _autorefine_num_surf;
        }
        set
        {
            int oldVal = _autorefine_num_surf;
            if (oldVal != value)
            {
                _autorefine_num_surf = value;
                RaisePropertyChanged("autorefine_num_surf", value, oldVal);
            }
        }
    }
    #endregion
    #region Cuckoo stuff

    /// <summary>
    /// Number of iterations of the search - larger generally gives better results
    /// </summary>
    public int cuckoo_max_iterations
    {
        get
        {
            return _cuckoo_max_iterations;
        }
        set
        {
            int oldVal = _cuckoo_max_iterations;
            if (oldVal != value)
            {
                _cuckoo_max_iterations = value;
                RaisePropertyChanged("cuckoo_max_iterations", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Number of nests in search - larger generally gives better results
    /// </summary>
    public int cuckoo_num_nests
    {
        get
        {
            return _cuckoo_num_nests;
        }
        set
        {
            int oldVal = _cuckoo_num_nests;
            if (oldVal != value)
            {
                _cuckoo_num_nests = value;
                RaisePropertyChanged("cuckoo_num_nests", value, oldVal);
            }
        }
    }


    /// <summary>
    /// Used to initialize the random number generator (vrand) in the compute engine - this allows for repeatable solutions
    /// </summary>
    public double cuckoo_random_seed
    {
        get
        {
            return _cuckoo_random_seed;
        }
        set
        {
            double oldVal = _cuckoo_random_seed;
            if (oldVal != value)
            {
                _cuckoo_random_seed = value;
                RaisePropertyChanged("cuckoo_random_seed", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The minimum ratio rejection of a new nest location, larger means less revisitation
    /// </summary>
    public double cuckoo_min_reject_ratio
    {
        get
        {
            return _cuckoo_min_reject_ratio;
        }
        set
        {
            double oldVal = _cuckoo_min_reject_ratio;
            if (oldVal != value)
            {
                _cuckoo_min_reject_ratio = value;
                RaisePropertyChanged("cuckoo_min_reject_ratio", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The maximum number of rejections of a new location in the search space
    /// </summary>
    public double cuckoo_max_reject_ratio
    {
        get
        {
            return _cuckoo_max_reject_ratio;
        }
        set
        {
            double oldVal = _cuckoo_max_reject_ratio;
            if (oldVal != value)
            {
                _cuckoo_max_reject_ratio = value;
                RaisePropertyChanged("cuckoo_max_reject_ratio", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The search bounds are given explicitly by the user
    /// </summary>
    public bool cuckoo_is_search_region
    {
        get
        {
            return _cuckoo_is_search_region;
        }
        set
        {
            bool oldVal = _cuckoo_is_search_region;
            if (oldVal != value)
            {
                _cuckoo_is_search_region = value;
                RaisePropertyChanged("cuckoo_is_search_region", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Point 1 of search region
    /// </summary>
    public Point2D cuckoo_sr_p1
    {
        get
        {
            return _cuckoo_sr_p1;
        }
        set
        {
            Point2D oldVal = _cuckoo_sr_p1;
            if (oldVal != value)
            {
                _cuckoo_sr_p1 = value;
                RaisePropertyChanged("cuckoo_sr_p1", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Point 2 of search region
    /// </summary>
    public Point2D cuckoo_sr_p2
    {
        get
        {
            return _cuckoo_sr_p2;
        }
        set
        {
            Point2D oldVal = _cuckoo_sr_p2;
            if (oldVal != value)
            {
                _cuckoo_sr_p2 = value;
                RaisePropertyChanged("cuckoo_sr_p2", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The number of control points that control the region.  Larger number gives more control over prohibited regions
    /// </summary>
    public int cuckoo_num_control_points
    {
        get
        {
            return _cuckoo_num_control_points;
        }
        set
        {
            int oldVal = _cuckoo_num_control_points;
            if (oldVal != value)
            {
                _cuckoo_num_control_points = value;
                RaisePropertyChanged("cuckoo_num_control_points", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Increment of the radius in the grid search
    /// </summary>
    public int grid_radius_increment
    {
        get
        {
            return _grid_radius_increment;
        }
        set
        {
            int oldVal = _grid_radius_increment;
            if (oldVal != value)
            {
                _grid_radius_increment = value;
                RaisePropertyChanged("grid_radius_increment", value, oldVal);
            }
        }
    }
    #endregion
    #region Particle Swarm Stuff
    /// <summary>
    /// Number of iterations of the search - larger generally gives better results
    /// </summary>
    public int pswrm_max_iterations
    {
        get
        {
            return _pswrm_max_iterations;
        }
        set
        {
            int oldVal = _pswrm_max_iterations;
            if (oldVal != value)
            {
                _pswrm_max_iterations = value;
                RaisePropertyChanged("pswrm_max_iterations", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The search bounds are given explicitly by the user
    /// </summary>
    public bool pswrm_is_search_region
    {
        get
        {
            return _pswrm_is_search_region;
        }
        set
        {
            bool oldVal = _pswrm_is_search_region;
            if (oldVal != value)
            {
                _pswrm_is_search_region = value;
                RaisePropertyChanged("pswrm_is_search_region", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Point 1 of search region
    /// </summary>
    public Point2D pswrm_sr_p1
    {
        get
        {
            return _pswrm_sr_p1;
        }
        set
        {
            Point2D oldVal = _pswrm_sr_p1;
            if (oldVal != value)
            {
                _pswrm_sr_p1 = value;
                RaisePropertyChanged("pswrm_sr_p1", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Point 2 of search region
    /// </summary>
    public Point2D pswrm_sr_p2
    {
        get
        {
            return _pswrm_sr_p2;
        }
        set
        {
            Point2D oldVal = _pswrm_sr_p2;
            if (oldVal != value)
            {
                _pswrm_sr_p2 = value;
                RaisePropertyChanged("pswrm_sr_p2", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The number of control points that control the region.  Larger number gives more control over prohibited regions
    /// </summary>
    public int pswrm_num_control_points
    {
        get
        {
            return _pswrm_num_control_points;
        }
        set
        {
            int oldVal = _pswrm_num_control_points;
            if (oldVal != value)
            {
                _pswrm_num_control_points = value;
                RaisePropertyChanged("pswrm_num_control_points", value, oldVal);
            }
        }
    }

    /// <summary>
    /// The number of particles in the swarm
    /// </summary>
    public int pswrm_num_particles
    {
        get
        {
            return _pswrm_num_particles;
        }
        set
        {
            int oldVal = _pswrm_num_particles;
            if (oldVal != value)
            {
                _pswrm_num_particles = value;
                RaisePropertyChanged("pswrm_num_particles", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Swarm is multimodal
    /// </summary>
    public bool pswrm_is_multi_modal
    {
        get
        {
            return _pswrm_is_multi_modal;
        }
        set
        {
            // This and the remaining particle swarm settings raise the event without old and new
            // values.
            if (_pswrm_is_multi_modal != value)
            {
                _pswrm_is_multi_modal = value;
                RaisePropertyChanged("pswrm_is_multi_modal");
            }
        }
    }

    /// <summary>
    /// Particle swarm's radius span
    /// </summary>
    public int pswrm_radius_span
    {
        get
        {
            return _pswrm_radius_span;
        }
        set
        {
            if (_pswrm_radius_span != value)
            {
                _pswrm_radius_span = value;
                RaisePropertyChanged("pswrm_radius_span");
            }
        }
    }

    /// <summary>
    /// Max number of minimums handler for the multimodal particle swarm
    /// </summary>
    public int pswrm_max_num_mins
    {
        get
        {
            return _pswrm_max_num_mins;
        }
        set
        {
            if (_pswrm_max_num_mins != value)
            {
                _pswrm_max_num_mins = value;
                RaisePropertyChanged("pswrm_max_num_mins");
            }
        }
    }

    /// <summary>
    /// Max fs for the particle swarm
    /// </summary>
    public double pswrm_max_fs
    {
        get
        {
            return _pswrm_max_fs;
        }
        set
        {
            if (_pswrm_max_fs != value)
            {
                _pswrm_max_fs = value;
                RaisePropertyChanged("pswrm_max_fs");
            }
        }
    }
    #endregion
    #region Is Optimized

    /// <summary>
    /// Optimization flag for the classic method
    /// </summary>
    public bool is_optimized
    {
        get
        {
            return _is_optimized;
        }
        set
        {
            bool oldVal = _is_optimized;
            if (oldVal != value)
            {
                _is_optimized = value;
                RaisePropertyChanged("is_optimized", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Optimization flag for the user defined method
    /// </summary>
    public bool is_optimized_user_defined
    {
        get
        {
            return _is_optimized_user_defined;
        }
        set
        {
            bool oldVal = _is_optimized_user_defined;
            if (oldVal != value)
            {
                _is_optimized_user_defined = value;
                RaisePropertyChanged("is_optimized_user_defined", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Optimization flag for the taper method
    /// </summary>
    public bool is_optimized_taper
    {
        get
        {
            return _is_optimized_taper;
        }
        set
        {
            bool oldVal = _is_optimized_taper;
            if (oldVal != value)
            {
                _is_optimized_taper = value;
                RaisePropertyChanged("is_optimized_taper", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Determines whether the surface optimization boolean is on depending on the current method.
    /// </summary>
    /// <returns></returns>
    public bool optimization_is_on()
    {
        bool result = false;

        // Each generation method has its own optimization flag. With defaults, search gives true,
        // user-defined false, taper true.
        switch (SurfaceGenerationMethod)
        {
            case eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD:
                result = is_optimized;
                break;
            case eSurfaceGenerationMethod.SURFACE_GEN_USER_DEFINED:
                result = is_optimized_user_defined;
                break;
            case eSurfaceGenerationMethod.SURFACE_GEN_TAPER:
                result = is_optimized_taper;
                break;
            // Reached only for an integer not defined in eSurfaceGenerationMethod.
            default:
                result = false;
                break;
        }

        return result;

    }
    /// <summary>
    /// Gets whether the surface optimization should be turned on for compute purposes.
    /// 
    /// The only time we don't send surface opt is when the search methods are used with the multiplanar surface type
    /// </summary>
    /// <returns></returns>
    public bool get_use_surface_altering_for_compute_file()
    {
        // Starts from the flag that belongs to the current generation method. Each method keeps
        // its own flag, so switching method changes the result without any flag being touched.
        bool result = optimization_is_on();

        // Search methods combined with the multi-planar surface type never send surface altering
        // to the compute engine, whatever is_optimized holds.
        if (SurfaceGenerationMethod == eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD && surfaceType == SurfaceType.MULTIPLANAR)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Optimization max iteration
    /// </summary>
    public int optimize_max_iteration
    {
        get
        {
            // In taper mode this value comes from the selected depth preset, not from
            // _optimize_max_iteration. Switching mode or preset therefore changes what this
            // property returns without it being set.
            return IsTaperSearching ? SelectedDepthOfSearch.SurfaceAlteringIterations : _optimize_max_iteration;
        }
        set
        {
            // The old value is read from the same source the new value will go to, so the change
            // check and the event compare like with like in either mode.
            int oldVal = IsTaperSearching ? 
                SelectedDepthOfSearch.SurfaceAlteringIterations :
                _optimize_max_iteration;

            if (oldVal != value)
            {
                // Writes go to the selected preset in taper mode, leaving _optimize_max_iteration
                // as it was for the other modes.
                if (IsTaperSearching) { SelectedDepthOfSearch.SurfaceAlteringIterations = value; }
                else { _optimize_max_iteration = value; }

                RaisePropertyChanged("optimize_max_iteration", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Optimization iteration tolerance
    /// </summary>
    public double optimize_iteration_tol
    {
        get
        {
            return _optimize_iteration_tol;
        }
        set
        {
            double oldVal = _optimize_iteration_tol;
            if (oldVal != value)
            {
                _optimize_iteration_tol = value;
                RaisePropertyChanged("optimize_iteration_tol", value, oldVal);
            }
        }
    }

    /// <summary>
    /// Optimization maximum concave angle
    /// </summary>
    public double optimize_max_concave_angle
    {
        get
        {
            return _optimize_max_concave_angle;
        }
        set
        {
            double oldVal = _optimize_max_concave_angle;
            if (oldVal != value)
            {
                _optimize_max_concave_angle = value;
                RaisePropertyChanged("optimize_max_concave_angle", value, oldVal);
            }
        }
    }

    #endregion
    #region Taper

    /// <summary>
    /// Gets all the depth options. This is a static call (i.e. does not refer to these
    /// values in the objects currently in use).
    /// This method instantiates the taper objects to gain access to its values.
    /// </summary>
    /// <returns>A list of all available depth options</returns>
    public static List<ITaperDepthOfSearch> GetAllDepths()
    {
        // Each call creates new preset objects. Values changed on this instance's presets never
        // appear in the result.
        return new List<ITaperDepthOfSearch> { new CoarseDepthOfSearch(), new MediumDepthOfSearch(), new FineDepthOfSearch(), new UserDefinedDepthOfSearch() };
    }

    /// <summary>
    /// Retrieves all the available depth of search objects
    /// </summary>
    /// <returns>A list of all depth of search objects</returns>
    public List<ITaperDepthOfSearch> GetAllDepthObjects()
    {
        // Returns this instance's own presets in the order coarse, medium, fine, user-defined.
        // fromXML searches this list by file label to restore the selection.
        return new List<ITaperDepthOfSearch> { CoarseDefDepthOfSearch, MediumDefDepthOfSearch, FineDefDepthOfSearch, UserDefDepthOfSearch };
    }

    /// <summary>
    /// Retrieves the class which holds all the user-defined values
    /// </summary>
    public UserDefinedDepthOfSearch UserDefDepthOfSearch
    {
        get
        {
            return _userDefDepthOfSearch;
        }
        set
        {
            // Presets are compared by reference. Assigning a different object with equal values
            // still raises the change event.
            if (!ReferenceEquals(_userDefDepthOfSearch, value))
            {
                _userDefDepthOfSearch = value;
                RaisePropertyChanged(nameof(UserDefDepthOfSearch));
            }
        }
    }

    /// <summary>
    /// Gets the object
    /// </summary>
    public CoarseDepthOfSearch CoarseDefDepthOfSearch
    {
        get
        {
            return _coarseDefDepthOfSearch;
        }
        set
        {
            if (!ReferenceEquals(_coarseDefDepthOfSearch, value))
            {
                _coarseDefDepthOfSearch = value;
                RaisePropertyChanged(nameof(CoarseDefDepthOfSearch));
            }
        }
    }

    /// <summary>
    /// Gets the object
    /// </summary>
    public MediumDepthOfSearch MediumDefDepthOfSearch
    {
        get
        {
            return _mediumDefDepthOfSearch;
        }
        set
        {
            if (!ReferenceEquals(_mediumDefDepthOfSearch, value))
            {
                _mediumDefDepthOfSearch = value;
                RaisePropertyChanged(nameof(MediumDefDepthOfSearch));
            }
        }
    }

    /// <summary>
    /// Gets the class that holds the fine depth of search settings
    /// </summary>
    public FineDepthOfSearch FineDefDepthOfSearch
    {
        get
        {
            return _fineDefDepthOfSearch;
        }
        set
        {
            if (!ReferenceEquals(_fineDefDepthOfSearch, value))
            {
                _fineDefDepthOfSearch = value;
                RaisePropertyChanged(nameof(FineDefDepthOfSearch));
            }
        }
    }

    /// <summary>
    /// Returns the ITaperDepthOfSearch which currently is being displayed
    /// </summary>
    public ITaperDepthOfSearch SelectedDepthOfSearch
    {
        get
        {
            return _selectedDepthOfSearch;
        }
        set
        {
            // Compared by reference, so reselecting the same preset object raises nothing.
            if (!ReferenceEquals(_selectedDepthOfSearch, value))
            {
                _selectedDepthOfSearch = value;
                RaisePropertyChanged(nameof(SelectedDepthOfSearch));
                // Changing the preset changes what optimize_max_iteration returns in taper mode,
                // so its listeners are told as well.
                RaisePropertyChanged("optimize_max_iteration");
            }
        }
    }
    #endregion
    #endregion
    
    #region XML stuff

    /// <summary>
    /// Writes a slide surface options object and persists its values to a file.
    /// </summary>
    /// <param name="xSurfaceOptions"></param>
    /// <param name="xDoc"></param>
    /// <returns></returns>
    public XObjectElement toXML(XObjectElement xSurfaceOptions, XDocumentWithMetadata xDoc)
    {
        // The version written here must match the thresholds fromXML checks (1.001, 1.002). If a
        // new element is added, raise this value and gate the read on it.
        xDoc.addVersionMetadata("SLIDE_SURFACE_OPTION_VERSION", 1.002, "F3");

        // Enums are saved by their file label, not their numeric value. Reordering members is
        // harmless, but changing a file label breaks loading of existing files.
        xSurfaceOptions.Add(new XObjectElement("surfaceType", typeof(int), EnumviewConverter.GetEnumFileLabel(surfaceType)));
        xSurfaceOptions.Add(new XObjectElement("method", typeof(int), EnumviewConverter.GetEnumFileLabel(method)));
        xSurfaceOptions.Add(new XObjectElement("SurfaceGenerationMethod", typeof(int), EnumviewConverter.GetEnumFileLabel(SurfaceGenerationMethod)));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_max_iterations", typeof(int), cuckoo_max_iterations));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_num_nests", typeof(int), cuckoo_num_nests));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_random_seed", typeof(double), cuckoo_random_seed));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_min_reject_ratio", typeof(double), cuckoo_min_reject_ratio));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_max_reject_ratio", typeof(double), cuckoo_max_reject_ratio));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_is_search_region", typeof(bool), cuckoo_is_search_region));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_sr_p1_X", typeof(double), cuckoo_sr_p1.X));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_sr_p1_Y", typeof(double), cuckoo_sr_p1.Y));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_sr_p2_X", typeof(double), cuckoo_sr_p2.X));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_sr_p2_Y", typeof(double), cuckoo_sr_p2.Y));
        xSurfaceOptions.Add(new XObjectElement("cuckoo_num_control_points", typeof(int), cuckoo_num_control_points));
        xSurfaceOptions.Add(new XObjectElement("grid_radius_increment", typeof(int), grid_radius_increment));

        xSurfaceOptions.Add(new XObjectElement("autorefine_max_iterations", typeof(int), autorefine_max_iterations));
        xSurfaceOptions.Add(new XObjectElement("autorefine_nx", typeof(int), autorefine_nx));
        xSurfaceOptions.Add(new XObjectElement("autorefine_ny", typeof(int), autorefine_ny));
        xSurfaceOptions.Add(new XObjectElement("autorefine_num_surf", typeof(int), autorefine_num_surf));

        xSurfaceOptions.Add(new XObjectElement("is_optimized", typeof(bool), is_optimized));
        xSurfaceOptions.Add(new XObjectElement("is_optimized_user_defined", typeof(bool), is_optimized_user_defined));
        xSurfaceOptions.Add(new XObjectElement("is_optimized_taper", typeof(bool), is_optimized_taper));
        // This writes the backing field, not the property. In taper mode the property returns the
        // selected depth preset's iteration count, which is saved separately.
        xSurfaceOptions.Add(new XObjectElement("optimize_max_iteration", typeof(int), _optimize_max_iteration));
        xSurfaceOptions.Add(new XObjectElement("optimize_iteration_tol", typeof(double), optimize_iteration_tol));
        xSurfaceOptions.Add(new XObjectElement("optimize_max_concave_angle", typeof(double), optimize_max_concave_angle));
        
        xSurfaceOptions.Add(new XObjectElement("pswrm_max_iterations", typeof(int), pswrm_max_iterations));
        xSurfaceOptions.Add(new XObjectElement("pswrm_num_particles", typeof(int), pswrm_num_particles));
        xSurfaceOptions.Add(new XObjectElement("pswrm_is_search_region", typeof(bool), pswrm_is_search_region));
        xSurfaceOptions.Add(new XObjectElement("pswrm_sr_p1_X", typeof(double), pswrm_sr_p1.X));
        xSurfaceOptions.Add(new XObjectElement("pswrm_sr_p1_Y", typeof(double), pswrm_sr_p1.Y));
        xSurfaceOptions.Add(new XObjectElement("pswrm_sr_p2_X", typeof(double), pswrm_sr_p2.X));
        xSurfaceOptions.Add(new XObjectElement("pswrm_sr_p2_Y", typeof(double), pswrm_sr_p2.Y));
        xSurfaceOptions.Add(new XObjectElement("pswrm_num_control_points", typeof(int), pswrm_num_control_points));

        xSurfaceOptions.Add(new XObjectElement("pswrm_is_multi_modal", typeof(bool), pswrm_is_multi_modal));
        xSurfaceOptions.Add(new XObjectElement("pswrm_radius_span", typeof(int), pswrm_radius_span));
        xSurfaceOptions.Add(new XObjectElement("pswrm_max_num_mins", typeof(int), pswrm_max_num_mins));
        xSurfaceOptions.Add(new XObjectElement("pswrm_max_fs", typeof(double), pswrm_max_fs));

        // Grid resolutions are saved as their integer value, not as a file label. Reordering or
        // inserting GridResolutionType members changes what saved files mean. With the current
        // order, LOW=0, MEDIUM=1, HIGH=2.
        xSurfaceOptions.Add(new XObjectElement("grid_resolution", typeof(int), (int)grid_resolution));
        xSurfaceOptions.Add(new XObjectElement("conversion_grid_resolution", typeof(int), (int)conversion_grid_resolution));
        xSurfaceOptions.Add(new XObjectElement("composite_surfaces", typeof(bool),  composite_surfaces));
        xSurfaceOptions.Add(new XObjectElement("weak_layers_active", typeof(bool), weak_layers_active));

        xSurfaceOptions.Add(new XObjectElement("is_min_elevation", typeof(bool), is_min_elevation));
        xSurfaceOptions.Add(new XObjectElement("is_min_depth", typeof(bool), is_min_depth));
        xSurfaceOptions.Add(new XObjectElement("is_min_volume", typeof(bool), is_min_volume));
        xSurfaceOptions.Add(new XObjectElement("is_min_weight", typeof(bool), is_min_weight));

        // The minimum filter values are stored under the unprefixed names elevation, depth, volume
        // and weight. fromXML reads the same names, so renaming them breaks loading of existing
        // files.
        xSurfaceOptions.Add(new XObjectElement("elevation", typeof(double), min_elevation));
        xSurfaceOptions.Add(new XObjectElement("depth", typeof(double), min_depth));
        xSurfaceOptions.Add(new XObjectElement("volume", typeof(double), min_volume));
        xSurfaceOptions.Add(new XObjectElement("weight", typeof(double), min_weight));

        xSurfaceOptions.Add(new XObjectElement("is_max_elevation", typeof(bool), is_max_elevation));
        xSurfaceOptions.Add(new XObjectElement("is_max_depth", typeof(bool), is_max_depth));
        xSurfaceOptions.Add(new XObjectElement("is_max_volume", typeof(bool), is_max_volume));
        xSurfaceOptions.Add(new XObjectElement("is_max_weight", typeof(bool), is_max_weight));

        xSurfaceOptions.Add(new XObjectElement("max_elevation", typeof(double), max_elevation));
        xSurfaceOptions.Add(new XObjectElement("max_depth", typeof(double), max_depth));
        xSurfaceOptions.Add(new XObjectElement("max_volume", typeof(double), max_volume));
        xSurfaceOptions.Add(new XObjectElement("max_weight", typeof(double), max_weight));

        xSurfaceOptions.Add(new XObjectElement("weak_layer_handling", typeof(int), EnumviewConverter.GetEnumFileLabel(weak_layer_handling)));
        xSurfaceOptions.Add(new XObjectElement("weak_layer_extrapolate", typeof(bool), weak_layer_extrapolate));

        xSurfaceOptions.Add(new XObjectElement("grid_basal_grid_points", typeof(double), grid_basal_grid_points));

        // Only the selected preset's label is saved, not its object. fromXML maps it back through
        // GetAllDepthObjects, so every preset's FileLabel must be distinct.
        xSurfaceOptions.Add(new XObjectElement("SelectedDepthOfSearch", typeof(string), SelectedDepthOfSearch.FileLabel));
        // All user-defined values are saved, but only the displayed-surface count of the coarse,
        // medium and fine presets. Their other values come from their constructors on load.
        xSurfaceOptions.Add(new XObjectElement("TaperUserDefNumDisplayedSurfaces", typeof(int), UserDefDepthOfSearch.NumDisplayedSurfaces));
        xSurfaceOptions.Add(new XObjectElement("TaperUserDefNumberOfSearchTeams", typeof(int), UserDefDepthOfSearch.NumberOfSearchTeams));
        xSurfaceOptions.Add(new XObjectElement("TaperUserDefNumberOfInitialSurfaces", typeof(int), UserDefDepthOfSearch.NumberOfInitialSurfaces));
        xSurfaceOptions.Add(new XObjectElement("TaperUserDefSAOIterations", typeof(int), UserDefDepthOfSearch.SurfaceAlteringIterations));
        xSurfaceOptions.Add(new XObjectElement("TaperCoarseNumDisplayedSurfaces", typeof(int), CoarseDefDepthOfSearch.NumDisplayedSurfaces));
        xSurfaceOptions.Add(new XObjectElement("TaperMediumNumDisplayedSurfaces", typeof(int), MediumDefDepthOfSearch.NumDisplayedSurfaces));
        xSurfaceOptions.Add(new XObjectElement("TaperFineNumDisplayedSurfaces", typeof(int), FineDefDepthOfSearch.NumDisplayedSurfaces));

        return xSurfaceOptions;
    }

    /// <summary>
    /// Reads a slide surface options object from an xml file and populates its values.
    /// </summary>
    /// <param name="xSurfaceOptions"></param>
    /// <param name="xDoc"></param>
    public void fromXML(XObjectElement xSurfaceOptions, XDocumentWithMetadata xDoc)
    {
        // A null element leaves every current value untouched, so the object keeps whatever it
        // held before, such as the ResetDefaults values.
        if (xSurfaceOptions == null)
        {
            return;
        }

        // The version is read once and compared below. Elements added after the first file version
        // must be read only behind such a check.
        double newVersion = xDoc.getVersionMetadata("SLIDE_SURFACE_OPTION_VERSION");

        // Each Item call falls back to the current value when the element is absent. Loading a
        // partial file therefore keeps the values already on the object.
        string enumFileLabel = xSurfaceOptions.Item("surfaceType", EnumviewConverter.GetEnumFileLabel(surfaceType));
        surfaceType = (SurfaceType)EnumviewConverter.GetEnumValueFromFileLabel(typeof(SurfaceType), enumFileLabel);

        // Older files store only an isAutomaticSearching flag. A missing element counts as true,
        // so a file without it loads as the classic search method.
        bool isAutomaticSearching = true;
        isAutomaticSearching = xSurfaceOptions.Item("isAutomaticSearching", isAutomaticSearching);
        // This is overwritten at 2244 for files at version 1.002 or later. Keep both steps so
        // older and newer files both load.
        SurfaceGenerationMethod = isAutomaticSearching ? eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD : eSurfaceGenerationMethod.SURFACE_GEN_USER_DEFINED;
        
        enumFileLabel = xSurfaceOptions.Item("method", EnumviewConverter.GetEnumFileLabel(method));
        method = (SearchMethod)EnumviewConverter.GetEnumValueFromFileLabel(typeof(SearchMethod), enumFileLabel);

        cuckoo_max_iterations = xSurfaceOptions.Item("cuckoo_max_iterations", cuckoo_max_iterations);
        cuckoo_num_nests = xSurfaceOptions.Item("cuckoo_num_nests", cuckoo_num_nests);
        cuckoo_random_seed = xSurfaceOptions.Item("cuckoo_random_seed", cuckoo_random_seed);
        cuckoo_is_search_region = xSurfaceOptions.Item("cuckoo_is_search_region", cuckoo_is_search_region);
        cuckoo_min_reject_ratio = xSurfaceOptions.Item("cuckoo_min_reject_ratio", cuckoo_min_reject_ratio);
        cuckoo_max_reject_ratio = xSurfaceOptions.Item("cuckoo_max_reject_ratio", cuckoo_max_reject_ratio);
        // These assign into the point objects held by the properties, so no change notification is
        // raised for the search-region corners.
        cuckoo_sr_p1.X = xSurfaceOptions.Item("cuckoo_sr_p1_X", cuckoo_sr_p1.X);
        cuckoo_sr_p1.Y = xSurfaceOptions.Item("cuckoo_sr_p1_Y", cuckoo_sr_p1.Y);
        cuckoo_sr_p2.X = xSurfaceOptions.Item("cuckoo_sr_p2_X", cuckoo_sr_p2.X);
        cuckoo_sr_p2.Y = xSurfaceOptions.Item("cuckoo_sr_p2_Y", cuckoo_sr_p2.Y);
        cuckoo_num_control_points = xSurfaceOptions.Item("cuckoo_num_control_points", cuckoo_num_control_points);
        grid_radius_increment = xSurfaceOptions.Item("grid_radius_increment", grid_radius_increment);

        autorefine_max_iterations = xSurfaceOptions.Item("autorefine_max_iterations", autorefine_max_iterations);
        autorefine_nx = xSurfaceOptions.Item("autorefine_nx", autorefine_nx);
        autorefine_ny = xSurfaceOptions.Item("autorefine_ny", autorefine_ny);
        autorefine_num_surf = xSurfaceOptions.Item("autorefine_num_surf", autorefine_num_surf);

        is_optimized = xSurfaceOptions.Item("is_optimized", is_optimized);
        is_optimized_user_defined = xSurfaceOptions.Item("is_optimized_user_defined", is_optimized_user_defined);
        is_optimized_taper = xSurfaceOptions.Item("is_optimized_taper", is_optimized_taper);
        // This sets the backing field directly, so the value goes to the classic/user-defined
        // count even if the loaded generation method is taper.
        _optimize_max_iteration = xSurfaceOptions.Item("optimize_max_iteration", _optimize_max_iteration);
        optimize_iteration_tol = xSurfaceOptions.Item("optimize_iteration_tol", optimize_iteration_tol);
        optimize_max_concave_angle = xSurfaceOptions.Item("optimize_max_concave_angle", optimize_max_concave_angle);

        pswrm_max_iterations = xSurfaceOptions.Item("pswrm_max_iterations", pswrm_max_iterations);
        pswrm_num_particles = xSurfaceOptions.Item("pswrm_num_particles", pswrm_num_particles);
        pswrm_is_search_region = xSurfaceOptions.Item("pswrm_is_search_region", pswrm_is_search_region);
        pswrm_sr_p1.X = xSurfaceOptions.Item("pswrm_sr_p1_X", pswrm_sr_p1.X);
        pswrm_sr_p1.Y = xSurfaceOptions.Item("pswrm_sr_p1_Y", pswrm_sr_p1.Y);
        pswrm_sr_p2.X = xSurfaceOptions.Item("pswrm_sr_p2_X", pswrm_sr_p2.X);
        pswrm_sr_p2.Y = xSurfaceOptions.Item("pswrm_sr_p2_Y", pswrm_sr_p2.Y);
        pswrm_num_control_points = xSurfaceOptions.Item("pswrm_num_control_points", pswrm_num_control_points);
        pswrm_is_multi_modal = xSurfaceOptions.Item("pswrm_is_multi_modal", pswrm_is_multi_modal);
        pswrm_radius_span = xSurfaceOptions.Item("pswrm_radius_span", pswrm_radius_span);
        pswrm_max_num_mins = xSurfaceOptions.Item("pswrm_max_num_mins", pswrm_max_num_mins);
        pswrm_max_fs = xSurfaceOptions.Item("pswrm_max_fs", pswrm_max_fs);


        // Reads the integer form written by toXML and casts it back. No range check is made, so an
        // out-of-range integer gives an enum value with no named member.
        grid_resolution = (GridResolutionType)xSurfaceOptions.Item("grid_resolution", (int)grid_resolution);
        conversion_grid_resolution = (GridResolutionType)xSurfaceOptions.Item("conversion_grid_resolution", (int)conversion_grid_resolution);
        composite_surfaces = xSurfaceOptions.Item("composite_surfaces", composite_surfaces);
        weak_layers_active = xSurfaceOptions.Item("weak_layers_active", weak_layers_active);

        is_min_elevation = xSurfaceOptions.Item("is_min_elevation", is_min_elevation);
        is_min_depth = xSurfaceOptions.Item("is_min_depth", is_min_depth);
        is_min_volume = xSurfaceOptions.Item("is_min_volume", is_min_volume);
        is_min_weight = xSurfaceOptions.Item("is_min_weight", is_min_weight);

        min_elevation = xSurfaceOptions.Item("elevation", min_elevation);
        min_depth = xSurfaceOptions.Item("depth", min_depth);
        min_volume = xSurfaceOptions.Item("volume", min_volume);
        min_weight = xSurfaceOptions.Item("weight", min_weight);

        is_max_elevation = xSurfaceOptions.Item("is_max_elevation", is_max_elevation);
        is_max_depth = xSurfaceOptions.Item("is_max_depth", is_max_depth);
        is_max_volume = xSurfaceOptions.Item("is_max_volume", is_max_volume);
        is_max_weight = xSurfaceOptions.Item("is_max_weight", is_max_weight);

        max_elevation = xSurfaceOptions.Item("max_elevation", max_elevation);
        max_depth = xSurfaceOptions.Item("max_depth", max_depth);
        max_volume = xSurfaceOptions.Item("max_volume", max_volume);
        max_weight = xSurfaceOptions.Item("max_weight", max_weight);

        // When the element is missing, this falls back to HIGHEST rather than the current value. A
        // file without this setting loads as "snap to highest layer", not as the AUTOMATIC
        // default.
        string enumString = xSurfaceOptions.Item("weak_layer_handling", EnumviewConverter.GetEnumFileLabel(WeakLayerHandling.HIGHEST));
        weak_layer_handling = (WeakLayerHandling)EnumviewConverter.GetEnumValueFromFileLabel(typeof(WeakLayerHandling), enumString);
        weak_layer_extrapolate = xSurfaceOptions.Item("weak_layer_extrapolate", weak_layer_extrapolate);


        // grid_basal_grid_points is read only from files written at version 1.001 or later. Older
        // files keep the value already on the object, which is 5 after ResetDefaults.
        if (newVersion >= 1.001)
        {
            grid_basal_grid_points = xSurfaceOptions.Item("grid_basal_grid_points", grid_basal_grid_points);
        }

        // Files older than 1.002 have no generation-method element. For them the method inferred
        // from isAutomaticSearching at 2162 stands, so those files can only load as search or
        // user-defined, never as taper.
        if (newVersion >= 1.002)
        {
            string temp_surf_gen = xSurfaceOptions.Item("SurfaceGenerationMethod", EnumviewConverter.GetEnumFileLabel(eSurfaceGenerationMethod.SURFACE_GEN_SEARCH_METHOD));
            // A missing element in a 1.002 file falls back to the classic search method.
            SurfaceGenerationMethod = (eSurfaceGenerationMethod)EnumviewConverter.GetEnumValueFromFileLabel(typeof(eSurfaceGenerationMethod), temp_surf_gen);
            
            // The variable is reused here to hold the selected depth label. If the element is
            // missing, the user-defined preset is selected rather than the medium one set by
            // ResetDefaults.
            temp_surf_gen = xSurfaceOptions.Item("SelectedDepthOfSearch", UserDefDepthOfSearch.FileLabel);
            UserDefDepthOfSearch.NumDisplayedSurfaces = xSurfaceOptions.Item("TaperUserDefNumDisplayedSurfaces", UserDefDepthOfSearch.NumDisplayedSurfaces);
            UserDefDepthOfSearch.NumberOfSearchTeams = xSurfaceOptions.Item("TaperUserDefNumberOfSearchTeams", UserDefDepthOfSearch.NumberOfSearchTeams);
            UserDefDepthOfSearch.NumberOfInitialSurfaces = xSurfaceOptions.Item("TaperUserDefNumberOfInitialSurfaces", UserDefDepthOfSearch.NumberOfInitialSurfaces);
            UserDefDepthOfSearch.SurfaceAlteringIterations = xSurfaceOptions.Item("TaperUserDefSAOIterations", UserDefDepthOfSearch.SurfaceAlteringIterations);
            CoarseDefDepthOfSearch.NumDisplayedSurfaces = xSurfaceOptions.Item("TaperCoarseNumDisplayedSurfaces", CoarseDefDepthOfSearch.NumDisplayedSurfaces);
            MediumDefDepthOfSearch.NumDisplayedSurfaces = xSurfaceOptions.Item("TaperMediumNumDisplayedSurfaces", MediumDefDepthOfSearch.NumDisplayedSurfaces);
            // These are set on the presets before the selection, so the selected preset already
            // holds the loaded values.
            FineDefDepthOfSearch.NumDisplayedSurfaces = xSurfaceOptions.Item("TaperFineNumDisplayedSurfaces", FineDefDepthOfSearch.NumDisplayedSurfaces);

            // Picks the preset from this instance's own list, so the selected object is the same
            // instance as the stored preset whose values were just read. First() throws
            // InvalidOperationException if no preset has a matching FileLabel.
            SelectedDepthOfSearch = GetAllDepthObjects().First(d => d.FileLabel == temp_surf_gen);
        }
    }
    #endregion
}
