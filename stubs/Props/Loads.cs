// Stand-in for the framework's load model (namespace RFC): applied load conditions and seismic loading.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using devDept.Geometry;
using RFC.StageFactors;

namespace RFC
{
    /// <summary>A load magnitude at a point.</summary>
    public partial class LoadPoint : PropertyChangedRaiser
    {
        public LoadPoint()
        {
        }

        public LoadPoint(Point3D point, double magnitude)
        {
            Point = point;
            Magnitude = magnitude;
        }

        public Point3D Point { get; set; }

        public double Magnitude { get; set; }

        public XObjectElement toXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            xPoint.Item("X", Point == null ? 0.0 : Point.X);
            xPoint.Item("Y", Point == null ? 0.0 : Point.Y);
            xPoint.Item("Z", Point == null ? 0.0 : Point.Z);
            xPoint.Item("Magnitude", Magnitude);
            return xPoint;
        }

        public void fromXML(XObjectElement xPoint, XDocumentWithMetadata xDoc)
        {
            Point = new Point3D(xPoint.Item("X", 0.0), xPoint.Item("Y", 0.0), xPoint.Item("Z", 0.0));
            Magnitude = xPoint.Item("Magnitude", Magnitude);
        }
    }

    /// <summary>A load of one magnitude everywhere.</summary>
    public partial class UniformLoad : PropertyChangedRaiser
    {
        public double Magnitude { get; set; }

        public void copyFrom(UniformLoad other)
        {
            Magnitude = other.Magnitude;
        }

        public XObjectElement toXML(XObjectElement xLoad, XDocumentWithMetadata xDoc)
        {
            xLoad.Item("Magnitude", Magnitude);
            return xLoad;
        }

        public void fromXML(XObjectElement xLoad, XDocumentWithMetadata xDoc)
        {
            if (xLoad == null)
            {
                return;
            }
            Magnitude = xLoad.Item("Magnitude", Magnitude);
        }
    }

    /// <summary>A load given by magnitudes at points and interpolated between them.</summary>
    public partial class NonUniformLoad : PropertyChangedRaiser
    {
        public ObservableCollection<LoadPoint> Points { get; set; } = new ObservableCollection<LoadPoint>();

        /// <summary>Magnitudes interpolated onto mesh vertices, by vertex.</summary>
        public Dictionary<Point3D, double> interpolated { get; set; } = new Dictionary<Point3D, double>();

        public virtual void copyFrom(NonUniformLoad other)
        {
            Points = new ObservableCollection<LoadPoint>(other.Points.Select(p => new LoadPoint(p.Point, p.Magnitude)));
            interpolated = new Dictionary<Point3D, double>(other.interpolated);
        }

        /// <summary>Writes the load points; the interpolated values are derived and not stored.</summary>
        public virtual XObjectElement toXML(XObjectElement xLoad, XDocumentWithMetadata xDoc)
        {
            XObjectElement xPoints = new XObjectElement("Points", typeof(List<LoadPoint>));
            foreach (LoadPoint p in Points)
            {
                xPoints.Add(p.toXML(new XObjectElement("one_point", typeof(LoadPoint)), xDoc));
            }
            xLoad.Add(xPoints);
            return xLoad;
        }

        public virtual void fromXML(XObjectElement xLoad, XDocumentWithMetadata xDoc)
        {
            if (xLoad == null)
            {
                return;
            }
            XObjectElement xPoints = xLoad.ObjectElement("Points");
            if (xPoints != null && !xPoints.Equals(xLoad))
            {
                Points = new ObservableCollection<LoadPoint>();
                foreach (XObjectElement xPoint in xPoints.ObjectElements())
                {
                    LoadPoint p = new LoadPoint();
                    p.fromXML(xPoint, xDoc);
                    Points.Add(p);
                }
            }
        }
    }

    /// <summary>A load whose magnitude grows with depth below a top elevation.</summary>
    public partial class ElevationLoad : NonUniformLoad
    {
        /// <summary>Magnitude at the top elevation.</summary>
        public double TopElevationMagnitude { get; set; }

        /// <summary>Increase of magnitude per unit length of depth.</summary>
        public double DeltaElevationPerUnitLength { get; set; }

        public override void copyFrom(NonUniformLoad other)
        {
            base.copyFrom(other);
            ElevationLoad e = other as ElevationLoad;
            if (e != null)
            {
                TopElevationMagnitude = e.TopElevationMagnitude;
                DeltaElevationPerUnitLength = e.DeltaElevationPerUnitLength;
            }
        }

        public override XObjectElement toXML(XObjectElement xLoad, XDocumentWithMetadata xDoc)
        {
            base.toXML(xLoad, xDoc);
            xLoad.Item("TopElevationMagnitude", TopElevationMagnitude);
            xLoad.Item("DeltaElevationPerUnitLength", DeltaElevationPerUnitLength);
            return xLoad;
        }

        public override void fromXML(XObjectElement xLoad, XDocumentWithMetadata xDoc)
        {
            if (xLoad == null)
            {
                return;
            }
            base.fromXML(xLoad, xDoc);
            TopElevationMagnitude = xLoad.Item("TopElevationMagnitude", TopElevationMagnitude);
            DeltaElevationPerUnitLength = xLoad.Item("DeltaElevationPerUnitLength", DeltaElevationPerUnitLength);
        }
    }

    /// <summary>
    /// A load applied to faces, edges or vertices: its type and magnitude description, its
    /// direction and whether it creates excess pore pressure.
    /// </summary>
    public partial class LoadConditions : PropertyData
    {
        public const string LOAD_CONDITIONS_STRING = "Load Property";

        /// <summary>Load type. uniform/UNIFORM, non_uniform/APPLIED_CURVE and elevation/HYDROSTATIC name the same types.</summary>
        public enum LoadType
        {
            uniform = 0,
            UNIFORM = 0,
            non_uniform = 1,
            APPLIED_CURVE = 1,
            elevation = 2,
            HYDROSTATIC = 2,
            TRUNCATED_APPLIED_CURVE = 3,
            TRUNCATED_HYDROSTATIC = 4,
            SURFACE_TRACTION = 5,
            MESH_SURFACE_DISPLACEMENT = 6,
        }

        /// <summary>The geometry level a load is applied to.</summary>
        public enum LoadAttachmentType
        {
            FACE,
            EDGE,
            VERTEX,
        }

        /// <summary>How the load direction is given.</summary>
        public enum LoadOrientationType
        {
            NORMAL,
            VECTOR,
            TREND_PLUNGE,
        }

        /// <summary>Design action of a load (for partial factors).</summary>
        public enum eLoadAction
        {
            [DescriptionWithFileLabel("Permanent Unfavourable", "PermanentUnfavourable")]
            PERMANENT_UNFAVOURABLE,
            [DescriptionWithFileLabel("Permanent Favourable", "PermanentFavourable")]
            PERMANENT_FAVOURABLE,
            [DescriptionWithFileLabel("Variable Unfavourable", "VariableUnfavourable")]
            VARIABLE_UNFAVOURABLE,
            [DescriptionWithFileLabel("Variable Favourable", "VariableFavourable")]
            VARIABLE_FAVOURABLE,
        }

        protected LoadType _loadTypeIndex;
        protected LoadAttachmentType _loadAttachment;
        protected LoadOrientationType _orientationType;
        protected bool _flipOrientation;
        protected double _vectorX;
        protected double _vectorY;
        protected double _vectorZ = -1;
        protected double _trend;
        protected double _plunge = 90;
        protected bool _isLoadExcessPP;

        public LoadConditions(IStagedProject project, string name, LoadAttachmentType attachment)
            : base(name, Color.FromArgb(255, 255, 0, 0), LOAD_CONDITIONS_STRING, project)
        {
            _loadAttachment = attachment;
            Subscribe();
        }

        public LoadConditions(IStagedProject project)
            : base(LOAD_CONDITIONS_STRING, project)
        {
            Subscribe();
        }

        public LoadConditions(LoadConditions other, IStagedProject project)
            : base(other.Name, other.Colour, other.PropertyType, project)
        {
            copyFrom(other);
            Subscribe();
        }

        private void Subscribe()
        {
            if (StagedProject != null)
            {
                StagedProject.PreviewStageCollectionChange += OnPreviewStagesChange;
            }
        }

        public LoadType LoadTypeIndex
        {
            get { return _loadTypeIndex; }
            set
            {
                if (_loadTypeIndex != value)
                {
                    LoadType old = _loadTypeIndex;
                    _loadTypeIndex = value;
                    RaisePropertyChanged("LoadTypeIndex", old, value);
                }
            }
        }

        public double VectorX
        {
            get { return _vectorX; }
            set
            {
                if (_vectorX != value)
                {
                    double old = _vectorX;
                    _vectorX = value;
                    RaisePropertyChanged("VectorX", old, value);
                }
            }
        }

        public double VectorY
        {
            get { return _vectorY; }
            set
            {
                if (_vectorY != value)
                {
                    double old = _vectorY;
                    _vectorY = value;
                    RaisePropertyChanged("VectorY", old, value);
                }
            }
        }

        public double VectorZ
        {
            get { return _vectorZ; }
            set
            {
                if (_vectorZ != value)
                {
                    double old = _vectorZ;
                    _vectorZ = value;
                    RaisePropertyChanged("VectorZ", old, value);
                }
            }
        }

        public double Trend
        {
            get { return _trend; }
            set
            {
                if (_trend != value)
                {
                    double old = _trend;
                    _trend = value;
                    RaisePropertyChanged("Trend", old, value);
                }
            }
        }

        public double Plunge
        {
            get { return _plunge; }
            set
            {
                if (_plunge != value)
                {
                    double old = _plunge;
                    _plunge = value;
                    RaisePropertyChanged("Plunge", old, value);
                }
            }
        }

        public bool IsLoadExcessPP
        {
            get { return _isLoadExcessPP; }
            set
            {
                if (_isLoadExcessPP != value)
                {
                    bool old = _isLoadExcessPP;
                    _isLoadExcessPP = value;
                    RaisePropertyChanged("IsLoadExcessPP", old, value);
                }
            }
        }

        public UniformLoad UniformLoad { get; private set; } = new UniformLoad();

        public NonUniformLoad NonUniformLoad { get; private set; } = new NonUniformLoad();

        public ElevationLoad ElevationLoad { get; private set; } = new ElevationLoad();

        /// <summary>The load description used by the current load type.</summary>
        public object Load
        {
            get
            {
                switch (_loadTypeIndex)
                {
                    case LoadType.non_uniform:
                    case LoadType.TRUNCATED_APPLIED_CURVE:
                        return NonUniformLoad;
                    case LoadType.elevation:
                    case LoadType.TRUNCATED_HYDROSTATIC:
                        return ElevationLoad;
                    default:
                        return UniformLoad;
                }
            }
        }

        /// <summary>The largest magnitude of the current load (largest absolute value when absolute is true).</summary>
        public double greatestMagnitude(bool absolute)
        {
            IEnumerable<double> magnitudes;
            object load = Load;
            if (load is ElevationLoad e)
            {
                magnitudes = e.Points.Select(p => p.Magnitude).Concat(new[] { e.TopElevationMagnitude });
            }
            else if (load is NonUniformLoad n)
            {
                magnitudes = n.Points.Select(p => p.Magnitude);
            }
            else
            {
                magnitudes = new[] { UniformLoad.Magnitude };
            }
            List<double> values = magnitudes.Select(m => absolute ? Math.Abs(m) : m).ToList();
            return values.Count == 0 ? 0 : values.Max();
        }

        public virtual void restoreDefaults(Units units)
        {
            _loadTypeIndex = LoadType.uniform;
            _orientationType = LoadOrientationType.NORMAL;
            _flipOrientation = false;
            _vectorX = 0;
            _vectorY = 0;
            _vectorZ = -1;
            _trend = 0;
            _plunge = 90;
            _isLoadExcessPP = false;
            UniformLoad = new UniformLoad();
            NonUniformLoad = new NonUniformLoad();
            ElevationLoad = new ElevationLoad();
        }

        public override void copyProperties(PropertyData other)
        {
            LoadConditions o = other as LoadConditions;
            if (o == null)
            {
                return;
            }
            _loadTypeIndex = o._loadTypeIndex;
            _loadAttachment = o._loadAttachment;
            _orientationType = o._orientationType;
            _flipOrientation = o._flipOrientation;
            _vectorX = o._vectorX;
            _vectorY = o._vectorY;
            _vectorZ = o._vectorZ;
            _trend = o._trend;
            _plunge = o._plunge;
            _isLoadExcessPP = o._isLoadExcessPP;
            UniformLoad = new UniformLoad();
            UniformLoad.copyFrom(o.UniformLoad);
            NonUniformLoad = new NonUniformLoad();
            NonUniformLoad.copyFrom(o.NonUniformLoad);
            ElevationLoad = new ElevationLoad();
            ElevationLoad.copyFrom(o.ElevationLoad);
        }

        public override object Clone()
        {
            return new LoadConditions(this, StagedProject);
        }

        /// <summary>Called before the project's stage list changes; loads keep nothing per stage.</summary>
        public virtual void OnPreviewStagesChange(object sender, NotifyCollectionChangedEventArgs args)
        {
        }
    }

    /// <summary>
    /// Seismic coefficient factor for one stage.
    /// </summary>
    public partial class SeismicLoadingStageFactors : StageableValues
    {
        public SeismicLoadingStageFactors()
        {
            _stage = Stage.BEFORE_FIRST;
            SeismicCoefficientFactor = 1.0;
        }

        /// <summary>Multiplier of the seismic coefficient at this stage.</summary>
        public double SeismicCoefficientFactor { get; set; }

        /// <summary>Reads the stage (by UID, resolved through the document's ArbitraryData) and the factor.</summary>
        public override void fromXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            if (xStageFactors == null)
            {
                return;
            }
            string stageUID = xStageFactors.Item("Stage", _stage?.UID ?? string.Empty);
            object stage;
            if (stageUID == Stage.BEFORE_FIRST.UID)
            {
                _stage = Stage.BEFORE_FIRST;
            }
            else if (stageUID == Stage.AFTER_LAST.UID)
            {
                _stage = Stage.AFTER_LAST;
            }
            else if (xDoc != null && xDoc.ArbitraryData.TryGetValue(stageUID, out stage) && stage is Stage)
            {
                _stage = (Stage)stage;
            }
            else
            {
                _stage = null;
            }
            SeismicCoefficientFactor = xStageFactors.Item("SeismicCoefficientFactor", SeismicCoefficientFactor);
        }

        public override XObjectElement toXML(XObjectElement xStageFactors, XDocumentWithMetadata xDoc)
        {
            xStageFactors.Item("Stage", _stage?.UID ?? string.Empty);
            xStageFactors.Item("SeismicCoefficientFactor", SeismicCoefficientFactor);
            return xStageFactors;
        }
    }

    /// <summary>
    /// Project seismic loading: the seismic coefficient, the stage it starts at and per-stage factors.
    /// </summary>
    public partial class SeismicLoading : PropertyChangedRaiser
    {
        protected Stage _startStage;
        protected double _seismicCoefficient;
        protected bool _useStageFactors;

        /// <summary>The project's seismic loading; it follows the project's stage changes.</summary>
        public SeismicLoading(IStagedProject project)
        {
            StagedProject = project;
            _startStage = Stage.BEFORE_FIRST;
            StageFactors = new StageDictionary<SeismicLoadingStageFactors>(project, new SeismicLoadingStageFactors());
            Orientation = new LinearDirection();
            if (project != null)
            {
                project.PreviewStageCollectionChange += OnPreviewStagesChange;
            }
        }

        /// <summary>A dormant copy (for example an undo snapshot): it does not follow stage changes.</summary>
        public SeismicLoading(SeismicLoading other)
        {
            StagedProject = other.StagedProject;
            IsDormant = true;
            StageFactors = new StageDictionary<SeismicLoadingStageFactors>(other.StagedProject, new SeismicLoadingStageFactors());
            Orientation = new LinearDirection();
            copyFrom(other);
        }

        public IStagedProject StagedProject { get; }

        /// <summary>Direction of the seismic force.</summary>
        public LinearDirection Orientation { get; private set; }

        /// <summary>A dormant object ignores stage changes.</summary>
        public bool IsDormant { get; set; }

        public double SeismicCoefficient
        {
            get { return _seismicCoefficient; }
            set
            {
                if (_seismicCoefficient != value)
                {
                    double old = _seismicCoefficient;
                    _seismicCoefficient = value;
                    RaisePropertyChanged("SeismicCoefficient", old, value);
                }
            }
        }

        public StageDictionary<SeismicLoadingStageFactors> StageFactors { get; }

        public virtual void copyFrom(SeismicLoading other)
        {
            if (other == null)
            {
                return;
            }
            _startStage = other._startStage;
            _seismicCoefficient = other._seismicCoefficient;
            _useStageFactors = other._useStageFactors;
            Orientation = new LinearDirection(other.Orientation);
            StageFactors.Clear();
            foreach (KeyValuePair<Stage, SeismicLoadingStageFactors> kv in other.StageFactors.StageValues)
            {
                StageFactors.Add(kv.Key, kv.Value);
            }
        }

        public virtual void restoreDefaults(Units units)
        {
            _startStage = Stage.BEFORE_FIRST;
            _seismicCoefficient = 0;
            _useStageFactors = false;
            Orientation = new LinearDirection();
            StageFactors.Clear();
        }

        /// <summary>Reads the base values (start stage by UID, coefficient, orientation, stage-factor use).</summary>
        public virtual void fromXML(XObjectElement xSeismicLoading, XDocumentWithMetadata xDoc)
        {
            if (xSeismicLoading == null)
            {
                return;
            }
            string stageUID = xSeismicLoading.Item("StartStage", _startStage?.UID ?? string.Empty);
            object stage;
            if (stageUID == Stage.BEFORE_FIRST.UID)
            {
                _startStage = Stage.BEFORE_FIRST;
            }
            else if (stageUID == Stage.AFTER_LAST.UID)
            {
                _startStage = Stage.AFTER_LAST;
            }
            else if (xDoc != null && xDoc.ArbitraryData.TryGetValue(stageUID, out stage) && stage is Stage)
            {
                _startStage = (Stage)stage;
            }
            _seismicCoefficient = xSeismicLoading.Item("SeismicCoefficient", _seismicCoefficient);
            _useStageFactors = xSeismicLoading.Item("UseStageFactors", _useStageFactors);
            Orientation.fromXML(xSeismicLoading.ObjectElement("Orientation"), xDoc);
        }

        public virtual XObjectElement toXML(XObjectElement xSeismicLoading, XDocumentWithMetadata xDoc)
        {
            xSeismicLoading.Item("StartStage", _startStage?.UID ?? string.Empty);
            xSeismicLoading.Item("SeismicCoefficient", _seismicCoefficient);
            xSeismicLoading.Item("UseStageFactors", _useStageFactors);
            xSeismicLoading.Add(Orientation.toXML(new XObjectElement("Orientation", Orientation.GetType()), xDoc));
            return xSeismicLoading;
        }

        /// <summary>Called before the project's stage list changes.</summary>
        public virtual void OnPreviewStagesChange(object sender, NotifyCollectionChangedEventArgs args)
        {
        }
    }
}
