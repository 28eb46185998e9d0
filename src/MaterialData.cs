/*
 * Holds one material's definition for a staged project and keeps it in step with property grids
 * and the saved XML. Each instance owns one strength object per registered strength type, built by
 * reflection in init, and exposes the one picked by StrengthType; switching type only changes the
 * index, so the other strength objects keep their values. Setters raise change notifications with
 * old and new values. The build*Tree methods pick which properties a grid shows from the current
 * settings, and toXML and fromXML write and read fields under fixed keys. Most constructors run
 * init, which creates the strength array, hydraulic data and stage factor dictionary that
 * serialization, unit conversion and tree building use.
 */
using RFC;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace Slide3
{
    public class MaterialData : MaterialProperty, IRFCProperty, IRFCStatsProperty, IGroupableProperty, IUnitConvertable
    {
        public const string DERIVED_MATERIAL_NAME = "Derived Material";
        public const string SHEAR_STRENGTH_FACTOR_NAME = "Shear Strength Factor";
        public const string NO_MATERIAL_ID = "ThisIsANoMaterialID";

        /// <summary>
        /// Passed to the base constructor as the property type by every constructor except the copy
        /// constructor, which reuses the other material's PropertyType instead.
        /// </summary>
        public static string PropertyTypeString = "Material";

        /// <summary>
        /// Per-material statistics entries, saved under a "propStatsMap" element with the "matData"
        /// tag and duplicated by copyProperties. toXML adds a "ShearStrengthFactor" entry only
        /// while writing and removes it before returning. fromXML reads such an entry back into the
        /// COV fields through ShearStrengthFactor.
        /// </summary>
        private StatsDictionary propStatsMap = new StatsDictionary();


        private static Color[] _DEFAULT_COLOURS = { Color.FromArgb(255, 167, 147, 195),
                            Color.FromArgb(255, 226, 234, 142),
                            Color.FromArgb(255, 243, 240, 243),
                            Color.FromArgb(255, 225, 145, 201),
                            Color.FromArgb(255, 208, 162, 107),
                        };
        /// <summary>
        /// Gives out the private array typed as IReadOnlyList, so callers get indexed access
        /// without the property offering a way to assign entries.
        /// </summary>
        public static IReadOnlyList<Color> DEFAULT_COLOURS { get { return _DEFAULT_COLOURS; } }

        public static double BLEND_MAX_FACTOR { get { return 0.7; } }
        public static double BLEND_STEP_SIZE { get { return 0.2; } }


        #region strength backing fields

        private MaterialStrengthType _strengthType;
        /// <summary>
        /// init replaces this with one instance per entry of strength.StrengthTypeToType, so the
        /// final length is that map's count, not 16. Strength indexes the array by
        /// (int)StrengthType, so the map's value order must match the enum's integer values for
        /// each slot to hold the matching type.
        /// </summary>
        private strength[] _strengths = new strength[16];

        #endregion

        /// <summary>
        /// Passed as the decimal-place count to every Units conversion made in restoreDefaults and
        /// ConvertToUnit.
        /// </summary>
        public const int NUM_DECIMAL_PLACES_IN_CONVERT = 4;
        /// <summary>
        /// Reports whether the active strength's tensile strength applies. The out value is filled
        /// whenever the active strength is tensile, even for BARTON_BANDIS and HYPERBOLIC, where
        /// the switch then forces the result to false. Callers must test the return value, not the
        /// out value. Example: an active hyperbolic strength that reports isTensile with
        /// TensileStrength 5 returns false but still outputs 5; a non-tensile strength returns
        /// false with 0.
        /// </summary>
        public static bool IsTensileStrengthInUse (MaterialData m, out double tensile_strength)
        {
            bool tensile_strength_in_use = false;

            tensile_strength = 0;
            if (m.Strength.isTensile)
            {
                tensile_strength = m.Strength.TensileStrength;
                tensile_strength_in_use = true;
            }

            switch (m.StrengthType)
            {
                case MaterialStrengthType.BARTON_BANDIS:
                case MaterialStrengthType.HYPERBOLIC:
                    tensile_strength_in_use = false;
                    break;
            }

            return tensile_strength_in_use;
        }

        /// <summary>
        /// Only derived materials get a texture, a pack URI into the application's image resources;
        /// every other material returns null.
        /// </summary>
        public override string getPackURIForTextureImage()
        {
            string uri = null;
            if (isDerivedMaterial)
            {
                uri = "/RFCApplication;component/Images/yellow_black.png";
            }
            return uri;
        }

        /// <summary>
        /// Usual constructor for a material inside a project. init subscribes to the project's
        /// stage events and builds the strength set, hydraulic data and stage factor dictionary.
        /// </summary>
        public MaterialData(RFC.IStagedProject project, string name, Color colour) : base (name, colour, PropertyTypeString, project)
        {
            init();
        }

        /// <summary>
        /// Parameterless form with an empty name, opaque black colour and no project. init
        /// therefore makes no stage-event subscription and leaves StageFactors unassigned.
        /// </summary>
        public MaterialData() : base("", Color.FromArgb(255,0,0,0), PropertyTypeString, null)
        {
            init();
        }

        /// <summary>
        /// Unlike the other constructors this one does not call init. It only sets the name,
        /// colour, project and ID, so the strength objects, hydraulic data, stage factor dictionary
        /// and stage subscriptions are not created here.
        /// </summary>
        public MaterialData(string name, string ID, Color colour, RFC.IStagedProject project) : base(name, colour, PropertyTypeString, project)
        { 
            this.ID = ID;
        }

        /// <summary>
        /// Copies a material into a given project. init subscribes to stage events only when the
        /// source belongs to a different project. Clone passes the same project, so its copy has no
        /// subscriptions of its own. The inherited copyFrom then brings over the source's data.
        /// </summary>
        public MaterialData(MaterialData other, RFC.IStagedProject project) : base (other.Name, other.Colour, other.PropertyType, project)
        {
            init(other.StagedProject != project);
            copyFrom(other);
        }


        /// <summary>
        /// Constructor taking only the project; name and colour come from the matching base
        /// constructor.
        /// </summary>
        public MaterialData(RFC.IStagedProject project) : base(PropertyTypeString, project)
        {
            init();
        }


        /// <summary>
        /// Creates the state the rest of the class relies on, so it has to run before
        /// serialization, copying or tree building. The subscription happens only when subscribe is
        /// true and a project is present.
        /// </summary>
        private void init(bool subscribe=true)
        {
            if (subscribe && StagedProject != null)
            {
                // detect any changes in the stage collection
                StagedProject.PreviewStageCollectionChange += OnPreviewStagesChange;
                StagedProject.Stages.CollectionChanged += OnStagesChanged;
            }
            // Builds one strength per registered type by reflection, passing this material as
            // owner. Each type needs a public constructor taking a single MaterialData:
            // GetConstructor returns null otherwise, and the Invoke call then throws.
            _strengths = strength.StrengthTypeToType.Values.Select(type => type.GetConstructor(new Type[1] { typeof(MaterialData) }).Invoke(new object[] { this }) as strength).ToArray();
            _hydraulic = new HydraulicData(this);


            // Stage factors are keyed to a project's stages, so a project-less material gets no
            // StageFactors dictionary.
            if(StagedProject != null)
                StageFactors = new RFC.StageFactors.StageDictionary<MaterialStageFactors>(StagedProject, new MaterialStageFactors(null));

            // Backing list for AllowedStageFactorEntries, which clears and refills this same
            // instance on every read.
            allowedStageFactorEntries = new List<string>();

            FileLabel = "Material Property";
        }

        /// <summary>
        /// Copies into the same project, so the clone makes no stage-event subscription (see the
        /// copy constructor).
        /// </summary>
        public override object Clone()
        {
            return new MaterialData(this, StagedProject);
        }

        /// <summary>
        /// Copies material-specific state from another material. other must be a MaterialData: the
        /// as-cast yields null for anything else, and the first member access then throws.
        /// StrengthType goes through its setter and raises notifications; the remaining fields are
        /// assigned directly without them.
        /// </summary>
        public override void copyProperties(PropertyData other)
        {
            MaterialData m_other = other as MaterialData;
            StrengthType = m_other.StrengthType;
            // Clones each strength slot by position with this material as the new owner, so both
            // arrays must share length and order, which init gives them.
            for (int i = 0; i < _strengths.Length; i++)
            {
                _strengths[i] = m_other._strengths[i].clone(this);
            }
            _unitWeight = m_other._unitWeight;
            _saturatedWeight = m_other._saturatedWeight;
            // Copies into this object's existing HydraulicData rather than replacing it, so the
            // Hydraulic reference itself stays the same object.
            _hydraulic.copyFrom(m_other._hydraulic);

            // Builds a new dictionary from the source's, so each material holds its own
            // StageFactors dictionary object afterwards; the stats map below is handled the same
            // way.
            StageFactors = new RFC.StageFactors.StageDictionary<MaterialStageFactors>(m_other.StageFactors);

            _applyStageFactors = m_other._applyStageFactors;
            _useGWStageFactors = m_other._useGWStageFactors;

            _defineUnitWeight = m_other._defineUnitWeight;
            _defineSaturatedWeight = m_other._defineSaturatedWeight;
            _isPorosity = m_other._isPorosity;
            _porosity = m_other._porosity;
            _voidRatio = m_other._voidRatio;
            _initialElementLoading = m_other._initialElementLoading;

            material_type = m_other.material_type;

            _unsaturatedShearStrengthAirEntry = m_other._unsaturatedShearStrengthAirEntry;
            _unsaturatedShearStrengthPhiB = m_other._unsaturatedShearStrengthPhiB;

            _groundwaterMethod = m_other._groundwaterMethod;
            _defineNegativePorePressure = m_other._defineNegativePorePressure;
            _useMatWeightExcessPP = m_other._useMatWeightExcessPP;
            _negativePorePressure = m_other._negativePorePressure;
            _bBar = m_other._bBar;
            _waterSurfaceID = m_other._waterSurfaceID;
            _waterGridID = m_other._waterGridID;
            _huType = m_other._huType;
            _huValue = m_other._huValue;
            _ruValue = m_other._ruValue;
            _defineAlternateStrengthType = m_other._defineAlternateStrengthType;
            _alternateMaterialID = m_other._alternateMaterialID;
            _alternateStrengthType = m_other._alternateStrengthType;

            _cov = m_other._cov;
            _define_by_cov = m_other._define_by_cov;
            _cov_min = m_other._cov_min;
            _cov_max = m_other._cov_max;
            _dist_cov = m_other._dist_cov;
            
            _rddEnabled = m_other._rddEnabled;
            _rddEnvelopeType = m_other._rddEnvelopeType;
            _rdd_CR = m_other._rdd_CR;
            _rdd_d = m_other._rdd_d;
            _rdd_PhiR = m_other._rdd_PhiR;
            _rdd_Psi = m_other._rdd_Psi;
            _rdd_ShearNormalFunctionID = m_other._rdd_ShearNormalFunctionID;

            propStatsMap = new StatsDictionary(m_other.propStatsMap);
        }

        /// <summary>
        /// Resets material-specific settings to defaults expressed in the given units. The 0.02
        /// base unit weight is converted with four decimal places before it is stored. Name, colour
        /// and existing StageFactors entries are left unchanged.
        /// </summary>
        public void restoreDefaults (Units units)
        {
            // StrengthType and the two stage-factor flags below go through their setters and raise
            // change notifications; the rest are written to backing fields without notifications.
            StrengthType = MaterialStrengthType.MOHR_COULOMB;
            // Resets every strength slot, not just the active one, so a later change of
            // StrengthType also finds default values.
            foreach(strength s in _strengths)
            {
                s.restoreDefaults(units);
            }
            _unitWeight = units.convert_unit_weight(0.02, NUM_DECIMAL_PLACES_IN_CONVERT);
            _saturatedWeight = units.convert_unit_weight(0.02, NUM_DECIMAL_PLACES_IN_CONVERT);

            ApplyStageFactors = false;
            UseGWStageFactors = false;
            _hydraulic.restoreDefaults(units);

            _isPorosity = UnitWeightPorosity.POROSITY;
            _porosity = 0;
            _voidRatio = 0;
            _defineUnitWeight = false;
            _defineSaturatedWeight = false;

            // CAD materials keep their type; any other material becomes SOIL.
            if(material_type!=MaterialType.CAD3D && material_type != MaterialType.CAD2D)
                material_type = MaterialType.SOIL;

            _unsaturatedShearStrengthAirEntry = 0;
            _unsaturatedShearStrengthPhiB = 0;

            _groundwaterMethod = GroundwaterSettings.GroundwaterMethod.WATER_SURFACES;
            _defineNegativePorePressure = true;
            _useMatWeightExcessPP = false;
            _negativePorePressure = 0;
            _bBar = 0;
            // This is the dry water condition ID; buildWaterTree and buildTree compare against
            // this same value to hide surface and grid details.
            _waterSurfaceID = "<RS-WaterCondition-Dry>";
            _waterGridID = "<RS-WaterCondition-Dry>";
            _huType = HuType.CUSTOM;
            _huValue = 1;
            _ruValue = 0;
            _defineAlternateStrengthType = false;
            _alternateMaterialID = string.Empty;
            _alternateStrengthType = MaterialStrengthType.MOHR_COULOMB;

            // COV defaults: coefficient 0.2, range 0 to 2, normal distribution. With DefineByCOV
            // false, the ShearStrengthFactor built from these is marked not in use.
            _cov = 0.2; _cov_max = 2; _cov_min = 0; _define_by_cov = false; ;
            _dist_cov = StatsDistribution.StatsDistributionType.NORMAL;
            _initialElementLoading = InitialElementLoading.FIELD_STRESS_ONLY;


            _rddEnabled = false; _rddEnvelopeType = RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_LINEAR;
            _rdd_CR = 0;_rdd_d = 0;_rdd_PhiR = 0; _rdd_Psi = 0; _rdd_ShearNormalFunctionID = string.Empty;
        }



        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Handler for the project's PreviewStageCollectionChange event, attached in init; it
        /// passes the event arguments on to both factor updates.
        /// </summary>
        public virtual void OnPreviewStagesChange(object sender, NotifyCollectionChangedEventArgs args)
        {
            updateStiffnessFactorsAfterStagesChanged(args);
            updateStrengthFactorsAfterStagesChanged(args);
        }

        public virtual void OnStagesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {

        }

        /// <summary>
        /// Drops stage factors that belong to stages leaving the collection. Move is ignored
        /// because the set of stages stays the same. For Reset, neither list is filled, so nothing
        /// is removed. Example: removing stage 3 gives OldItems = [stage 3], and its factor entry
        /// is removed when ProjectContainsStage(stage 3) is true.
        /// </summary>
        private void updateStiffnessFactorsAfterStagesChanged(NotifyCollectionChangedEventArgs args)
        {
            if (args.Action != NotifyCollectionChangedAction.Move)
            {
                List<Stage> newStages = null;
                List<Stage> oldStages = null;

                if (args.Action != NotifyCollectionChangedAction.Reset)
                {
                    // get the new and old stages that were changed
                    if (args.NewItems != null)
                        newStages = args.NewItems.Cast<Stage>().ToList();
                    if (args.OldItems != null)
                        oldStages = args.OldItems.Cast<Stage>().ToList();
                }

                if (newStages != null)
                {
                    foreach (Stage stage in newStages)
                    {
                    }
                }
                if (oldStages != null)
                {
                    foreach (Stage stage in oldStages)
                    {
                        if (StageFactors.ProjectContainsStage(stage))
                            StageFactors.Remove(stage);
                    }
                }
            }
        }

        private void updateStrengthFactorsAfterStagesChanged(NotifyCollectionChangedEventArgs args)
        {

            if (args.Action != NotifyCollectionChangedAction.Move)
            {
                List<Stage> newStages = null;
                List<Stage> oldStages = null;

                if (args.Action != NotifyCollectionChangedAction.Reset)
                {
                    // get the new and old stages that were changed
                    if (args.NewItems != null)
                        newStages = args.NewItems.Cast<Stage>().ToList();
                    if (args.OldItems != null)
                        oldStages = args.OldItems.Cast<Stage>().ToList();
                }

                if (newStages != null)
                {
                    foreach (Stage stage in newStages)
                    {
                    }
                }
                if (oldStages != null)
                {
                    foreach (Stage stage in oldStages)
                    {
                    }
                }
            }
        }

        #endregion

        #region ISerializable implementation
        /// <summary>
        /// Reads what toXML writes. Most items pass the current field value as their default, so a
        /// key missing from an older file keeps whatever init, restoreDefaults or an earlier
        /// assignment set; MaterialType and StrengthType instead default to SOIL and MOHR_COULOMB.
        /// It needs _strengths, _hydraulic and StageFactors to exist already.
        /// </summary>
        public override void fromXML(XObjectElement xMaterialData, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xMaterialData, xDoc);

            material_type = (MaterialType)xMaterialData.Item("MaterialType", (int)MaterialType.SOIL);

            _strengthType = (MaterialStrengthType)xMaterialData.Item("StrengthType", (int)MaterialStrengthType.MOHR_COULOMB);
            // The integer alone decides only when it is not MOHR_COULOMB. That value, which a
            // missing key also yields, is checked against the StrengthTypeString label, and the
            // label decides the final type. A file lacking both keys falls back to MOHR_COULOMB's
            // own label and stays MOHR_COULOMB.
            if(_strengthType == MaterialStrengthType.MOHR_COULOMB)
            {
                string strengthTypeFileLabel = xMaterialData.Item("StrengthTypeString", EnumViewConverter.GetEnumFileLabel(_strengthType));
                _strengthType = (MaterialStrengthType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(MaterialStrengthType), strengthTypeFileLabel);
            }

            // A StrengthCount of 10 marks the older layout; a missing count defaults to 16 and is
            // read as the current layout.
            bool old_file = xMaterialData.Item("StrengthCount", 16)==10;
            int i = 0;
            {
                XObjectElement xStrengths = xMaterialData.ObjectElement("Strengths");
                if (xStrengths != null)
                {
                    foreach (var xStrength in xStrengths.ObjectElements())
                    {
                        // Saved strengths beyond the array length are ignored; if there are fewer,
                        // the remaining slots keep their current objects and values.
                        if (i >= Strengths.Count())
                            break;
                        _strengths[i].fromXML(xStrength, xDoc);
                        i++;
                        // With the old layout the loop stops after two strengths: once slots 0 and
                        // 1 are read, i is 2 and the check breaks.
                        if (old_file && i > 1)
                        {
                            //in old files, unitweight was in strength. So we'll skip the next strength, and read in unitweight later.
                            break;
                        }
                    }
                }
            }
            // Enum fields are stored as file labels rather than integers and converted back
            // through EnumViewConverter; tempIEL is reused for each such field below.
            string tempIEL = xMaterialData.Item("InitialElementLoading", EnumViewConverter.GetEnumFileLabel(_initialElementLoading));
            _initialElementLoading = (InitialElementLoading)EnumViewConverter.GetEnumValueFromFileLabel(typeof(InitialElementLoading), tempIEL);
            _unitWeight = xMaterialData.Item("UnitWeight", _unitWeight);
            _saturatedWeight = xMaterialData.Item("SaturatedWeight", _saturatedWeight);
            _applyStageFactors = xMaterialData.Item("ApplyStageFactors", _applyStageFactors);
            _useGWStageFactors = xMaterialData.Item("UseGWStageFactors", _useGWStageFactors);
            // Existing factors are cleared first, so loading replaces rather than merges. The
            // saved count is read and discarded; the child elements decide how many factors load,
            // each keyed by the stage its own XML names.
            StageFactors.Clear();
            _ = xMaterialData.Item("MaterialStageFactorsCount", 0);
            {
                XObjectElement xMaterialStageFactors = xMaterialData.ObjectElement("MaterialStageFactors");
                if (xMaterialStageFactors != null)
                {
                    foreach (var xFactor in xMaterialStageFactors.ObjectElements())
                    {
                        MaterialStageFactors factor = new MaterialStageFactors(null);
                        factor.fromXML(xFactor.ObjectElement("Factor"), xDoc);
                        StageFactors.Add(factor.Stage, factor);
                    }
                }
            }
            // Hydraulic data is read into the existing object only when its element exists;
            // otherwise it keeps its current values.
            XObjectElement xHyd = xMaterialData.ObjectElement("Hydraulic");
            if (xHyd != null)
            {
                _hydraulic.fromXML(xHyd, xDoc);
            }


            _defineUnitWeight = xMaterialData.Item("DefineUnitWeight", _defineUnitWeight);
            _defineSaturatedWeight = xMaterialData.Item("DefineSaturatedWeight", _defineSaturatedWeight);

            _unsaturatedShearStrengthAirEntry = xMaterialData.Item("UnsaturatedShearStrengthAirEntry", _unsaturatedShearStrengthAirEntry);
            _unsaturatedShearStrengthPhiB = xMaterialData.Item("UnsaturatedShearStrengthPhiB", _unsaturatedShearStrengthPhiB);

            tempIEL = xMaterialData.Item("groundwaterMethod", EnumViewConverter.GetEnumFileLabel(_groundwaterMethod));
            _groundwaterMethod = (GroundwaterSettings.GroundwaterMethod)EnumViewConverter.GetEnumValueFromFileLabel(typeof(GroundwaterSettings.GroundwaterMethod), tempIEL);
            _defineNegativePorePressure = xMaterialData.Item("DefineNegativePorePressure", _defineNegativePorePressure);
            _useMatWeightExcessPP = xMaterialData.Item("UseMatWeightExcessPP", _useMatWeightExcessPP);
            _negativePorePressure = xMaterialData.Item("NegativePorePressure", _negativePorePressure);
            _bBar = xMaterialData.Item("BBar", _bBar);
            _waterSurfaceID = xMaterialData.Item("WaterSurfaceID", _waterSurfaceID);
            _waterGridID = xMaterialData.Item("WaterGridID", _waterGridID);
            tempIEL = xMaterialData.Item("HuType", EnumViewConverter.GetEnumFileLabel(_huType));
            _huType = (HuType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(HuType), tempIEL);
            _huValue = xMaterialData.Item("HuValue", _huValue);
            _ruValue = xMaterialData.Item("RuValue", _ruValue);
            _defineAlternateStrengthType = xMaterialData.Item("DefineAlternateStrengthType", _defineAlternateStrengthType);
            _alternateMaterialID = xMaterialData.Item("AlternateMaterialID", _alternateMaterialID);
            tempIEL = xMaterialData.Item("AlternateStrengthType", EnumViewConverter.GetEnumFileLabel(_alternateStrengthType));
            _alternateStrengthType = (MaterialStrengthType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(MaterialStrengthType), tempIEL);

            _rddEnabled = xMaterialData.Item("rddEnabled", _rddEnabled);
            tempIEL = xMaterialData.Item("rddEnvelopeType", EnumViewConverter.GetEnumFileLabel(_rddEnvelopeType));
            _rddEnvelopeType = (RapidDrawdownShearStrengthEnvelopeType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(RapidDrawdownShearStrengthEnvelopeType), tempIEL);
            _rdd_CR = xMaterialData.Item("rdd_CR", _rdd_CR);
            _rdd_d = xMaterialData.Item("rdd_d", _rdd_d);
            _rdd_PhiR = xMaterialData.Item("rdd_PhiR", _rdd_PhiR);
            _rdd_Psi = xMaterialData.Item("rdd_Psi", _rdd_Psi);
            _rdd_ShearNormalFunctionID = xMaterialData.Item("rdd_ShearNormalFunctionID", _rdd_ShearNormalFunctionID);
            // Stats are read only when the element is present. A ShearStrengthFactor entry is then
            // unpacked into DefineByCOV, COVDistribution, MinCOV, MaxCOV and COV through the
            // property setter, and the entry stays in the map.
            XObjectElement statMaps = xMaterialData.ObjectElement("propStatsMap");
            if(statMaps != null)
                propStatsMap.fromXML(statMaps, xDoc, "matData");

            StatsDistribution shearStrBarton;
            if(propStatsMap.TryGetValue("ShearStrengthFactor", out shearStrBarton))
                ShearStrengthFactor = shearStrBarton;
        }

        /// <summary>
        /// Writes fields under fixed keys that fromXML reads back, so these keys and the enum file
        /// labels make up the saved format. StrengthType is written both as an integer and as a
        /// label, and StrengthCount records the array length that fromXML uses to tell the layouts
        /// apart.
        /// </summary>
        public override XObjectElement toXML(XObjectElement xMaterialData, XDocumentWithMetadata xDoc)
        {
            base.toXML(xMaterialData, xDoc);
            xMaterialData.Item("MaterialType", (int)material_type);
            
            xMaterialData.Item("StrengthType", (int)StrengthType);
            xMaterialData.Item("StrengthTypeString", EnumViewConverter.GetEnumFileLabel(StrengthType));
            xMaterialData.Item("StrengthCount", _strengths.Length);
            {
                XObjectElement xStrengths = new XObjectElement("Strengths", typeof(strength[]));
                // Saves all strength slots, active or not, in array order; fromXML reads them back
                // by position.
                foreach (var strength in _strengths)
                {
                    xStrengths.Add(strength.toXML(new XObjectElement("Strength", strength.GetType()), xDoc));
                }
                xMaterialData.Add(xStrengths);
            }
            xMaterialData.Item("InitialElementLoading", EnumViewConverter.GetEnumFileLabel(InitialElementLoading));
            xMaterialData.Item("UnitWeight", _unitWeight);
            xMaterialData.Item("SaturatedWeight", _saturatedWeight);
            xMaterialData.Item("ApplyStageFactors", _applyStageFactors);
            xMaterialData.Item("UseGWStageFactors", _useGWStageFactors);
            // Factors are written in OrderedStageValues order, each wrapped in a StageFactor
            // element holding a Factor child, the shape fromXML walks.
            xMaterialData.Item("MaterialStageFactorsCount", StageFactors.Count);
            {
                XObjectElement xMaterialStageFactors = new XObjectElement("MaterialStageFactors", typeof(Dictionary<Stage, MaterialStageFactors>));
                foreach (var item in StageFactors.OrderedStageValues())
                {
                    XObjectElement xItem = new XObjectElement("StageFactor", item.GetType());
                    xItem.Add(item.Value.toXML(new XObjectElement("Factor", typeof(MaterialStageFactors)), xDoc));
                    xMaterialStageFactors.Add(xItem);
                }
                xMaterialData.Add(xMaterialStageFactors);
            }
            xMaterialData.Add(_hydraulic.toXML(new XObjectElement("Hydraulic", typeof(HydraulicData)), xDoc));
	    	xMaterialData.Item("DefineUnitWeight", _defineUnitWeight);
            xMaterialData.Item("DefineSaturatedWeight", _defineSaturatedWeight);
            xMaterialData.Item("UnsaturatedShearStrengthAirEntry", _unsaturatedShearStrengthAirEntry);
            xMaterialData.Item("UnsaturatedShearStrengthPhiB", _unsaturatedShearStrengthPhiB);
            xMaterialData.Item("groundwaterMethod", EnumViewConverter.GetEnumFileLabel(_groundwaterMethod));
            xMaterialData.Item("DefineNegativePorePressure", _defineNegativePorePressure);
            xMaterialData.Item("UseMatWeightExcessPP", _useMatWeightExcessPP);
            xMaterialData.Item("NegativePorePressure", _negativePorePressure);
            xMaterialData.Item("BBar", _bBar);
            xMaterialData.Item("WaterSurfaceID", _waterSurfaceID);
            xMaterialData.Item("WaterGridID", _waterGridID);
            xMaterialData.Item("HuType", EnumViewConverter.GetEnumFileLabel(_huType));
            xMaterialData.Item("HuValue", _huValue);
            xMaterialData.Item("RuValue", _ruValue);
            xMaterialData.Item("DefineAlternateStrengthType", _defineAlternateStrengthType);
            xMaterialData.Item("AlternateMaterialID", _alternateMaterialID);
            xMaterialData.Item("AlternateStrengthType", EnumViewConverter.GetEnumFileLabel(_alternateStrengthType));

            // The shear strength factor lives in the stats map only while writing. It is built
            // from the COV fields here, serialized with the map below, and removed afterwards.
            propStatsMap["ShearStrengthFactor"] = ShearStrengthFactor;

            xMaterialData.Item("rddEnabled", _rddEnabled);
            xMaterialData.Item("rddEnvelopeType", EnumViewConverter.GetEnumFileLabel(_rddEnvelopeType));
            xMaterialData.Item("rdd_CR", _rdd_CR);
            xMaterialData.Item("rdd_d", _rdd_d);
            xMaterialData.Item("rdd_PhiR", _rdd_PhiR);
            xMaterialData.Item("rdd_Psi", _rdd_Psi);
            xMaterialData.Item("rdd_ShearNormalFunctionID", _rdd_ShearNormalFunctionID);
            xMaterialData.Add(propStatsMap.toXML(new XObjectElement("propStatsMap", propStatsMap.GetType()),xDoc, "matData")) ;

            propStatsMap.Remove("ShearStrengthFactor");

            return xMaterialData;
        }

        /// <summary>
        /// Converts stored quantities between unit systems. Each strength converts itself, unit
        /// weights and pressure-valued fields go through Units.SpecialConversions with four decimal
        /// places, and the hydraulic data converts itself. The pressure fields are assigned through
        /// their setters and raise notifications, while the unit weights are written directly.
        /// PhiB, rdd_PhiR, rdd_Psi, Hu, Ru and the COV fields are not converted here.
        /// </summary>
        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            foreach (var strength in _strengths)
            {
                strength.ConvertToUnit (oldUnit, newUnit);
            }


            _unitWeight = Units.SpecialConversions(_unitWeight, oldUnit, newUnit, Unit.UnitType.UNIT_WEIGHT, NUM_DECIMAL_PLACES_IN_CONVERT);
            _saturatedWeight = Units.SpecialConversions(_saturatedWeight, oldUnit, newUnit, Unit.UnitType.UNIT_WEIGHT, NUM_DECIMAL_PLACES_IN_CONVERT);
            UnsaturatedShearStrengthAirEntry = Units.SpecialConversions(_unsaturatedShearStrengthAirEntry, oldUnit, newUnit, Unit.UnitType.PRESSURE, NUM_DECIMAL_PLACES_IN_CONVERT);
            NegativePorePressure = Units.SpecialConversions(_negativePorePressure, oldUnit, newUnit, Unit.UnitType.PRESSURE, NUM_DECIMAL_PLACES_IN_CONVERT);
            rdd_CR = Units.SpecialConversions(_rdd_CR, oldUnit, newUnit, Unit.UnitType.PRESSURE, NUM_DECIMAL_PLACES_IN_CONVERT);
            rdd_d = Units.SpecialConversions(_rdd_d, oldUnit, newUnit, Unit.UnitType.PRESSURE, NUM_DECIMAL_PLACES_IN_CONVERT);
            Hydraulic.ConvertToUnit(oldUnit, newUnit);
        }


        #endregion

        #region IGroupableProperty
        public string GroupName { get { return "Materials"; } }
        #endregion


        #region Definition
        /// <summary>
        /// The selector attribute names GetStrengthIfMatchingStrengthType and
        /// GetTypeFromStrengthType as strings, so the compiler will not catch a rename of those
        /// methods.
        /// </summary>
        [ComboProperty(typeof(MaterialStrengthType))]
        [DisplayProperty("Failure Criterion", "StrengthType")]
        [DisplayName("Strength")]           
        [SearchableSelectorProperty("GetStrengthIfMatchingStrengthType", "GetTypeFromStrengthType", SearchableSelectorLocation.ONLY_ROOT_SELECTOR_TOP_NODE, SearchableSelectorLocation.ONLY_ROOT_SELECTOR_TOP_NODE, true, true, true)]
        public MaterialStrengthType StrengthType
        {
            get { return _strengthType; }
            set
            {
                // Changing the type only moves the index into _strengths, and the other strength
                // objects keep their values. The extra notifications cover properties whose
                // getters read StrengthType, such as Strength, is_unitweight_applicable and
                // is_waterparameters_enabled.
                if (value != _strengthType)
                {
                    MaterialStrengthType temp = _strengthType;
                    _strengthType = value;
                    RaisePropertyChanged("StrengthType", temp, value);
                    RaisePropertyChanged("Strength");
                    RaisePropertyChanged("JointsCount");
                    RaisePropertyChanged("CanBeJointed");

                    RaisePropertyChanged("is_unitweight_applicable");
                    RaisePropertyChanged("is_waterparameters_enabled");
                }
            }
        }

        [DisplayProperty("Strength", "Strength")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.ExpandableObject]
        public strength Strength { get { return _strengths[(int)StrengthType]; } }

        /// <summary>
        /// Returns the array itself, not a copy, so writing into it replaces this material's
        /// strength objects.
        /// </summary>
        public strength[] Strengths { get { return _strengths; } }

        /// <summary>
        /// Direct positional access; key is checked only by the array's own bounds.
        /// </summary>
        public strength importAccessorStrength(int key)
        {
            return _strengths[key];
        }

        /// <summary>
        /// Returns the active strength only when asked for the active type; any other type, and
        /// NUM_STRENGTH_TYPES, gives null.
        /// </summary>
        public strength GetStrengthIfMatchingStrengthType(MaterialStrengthType strengthType)
        {
            if (strengthType == MaterialStrengthType.NUM_STRENGTH_TYPES)
                return null;

            if (strengthType == StrengthType)
                return Strength;

            return null;
        }

        /// <summary>
        /// Maps a strength type to the class that init instantiates for it; NUM_STRENGTH_TYPES maps
        /// to null.
        /// </summary>
        public static Type GetTypeFromStrengthType(MaterialStrengthType strengthType)
        {
            if (strengthType == MaterialStrengthType.NUM_STRENGTH_TYPES)
                return null;
            return strength.StrengthTypeToType[strengthType];
        }


        #endregion
        
        #region Shear Strength for Unsaturated

        private double _unsaturatedShearStrengthPhiB;
        private double _unsaturatedShearStrengthAirEntry;

        [DisplayProperty("Phi b (°)", "UnsaturatedShearStrengthPhiB")]
        [SearchableProperty(true, true)]
        [DisplayName("Phi B")]
        public double UnsaturatedShearStrengthPhiB
        {
            get
            {
                return _unsaturatedShearStrengthPhiB;
            }
            set
            {
                if (_unsaturatedShearStrengthPhiB != value)
                {
                    double temp = _unsaturatedShearStrengthPhiB;
                    _unsaturatedShearStrengthPhiB = value;
                    RaisePropertyChanged("UnsaturatedShearStrengthPhiB", temp, value);
                }
            }
        }
        [DisplayProperty("Air Entry Value", "[0,inf)", Unit.UnitType.PRESSURE, "UnsaturatedShearStrengthAirEntry")]
        [SearchableProperty(true, true)]
        [DisplayName("Air Entry")]
        public double UnsaturatedShearStrengthAirEntry
        {
            get
            {
                return _unsaturatedShearStrengthAirEntry;
            }
            set
            {
                if (_unsaturatedShearStrengthAirEntry != value)
                {
                    double temp = _unsaturatedShearStrengthAirEntry;
                    _unsaturatedShearStrengthAirEntry = value;
                    RaisePropertyChanged("UnsaturatedShearStrengthAirEntry", temp, value);
                }
            }
        }

        /// <summary>
        /// Each string is the name of a property of this class, so renaming either property means
        /// updating it here as well.
        /// </summary>
        public RFC.RFCPropertyTree buildUnsaturatedShearStrengthTree()
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            tree.AddNodeToRoot("UnsaturatedShearStrengthPhiB", RFC.eRFCPropertyTreeFilters.NONE);
            tree.AddNodeToRoot("UnsaturatedShearStrengthAirEntry", RFC.eRFCPropertyTreeFilters.NONE);
            return tree;
        }


        #endregion

        #region Stage Factors
        private bool _applyStageFactors;

        /// <summary>
        /// When false, AllowedStageFactorEntries offers only the stage entry, whatever the strength
        /// type.
        /// </summary>
        public bool ApplyStageFactors
        {
            get { return _applyStageFactors; }

            set
            {
                if (_applyStageFactors != value)
                {
                    bool temp = _applyStageFactors;
                    _applyStageFactors = value;
                    RaisePropertyChanged("ApplyStageFactors", temp, value);
                }

            }
        }
        
        private bool _useGWStageFactors;
        public bool UseGWStageFactors
        {
            get { return _useGWStageFactors; }

            set
            {
                if (_useGWStageFactors != value)
                {
                    bool temp = _useGWStageFactors;
                    _useGWStageFactors = value;
                    RaisePropertyChanged("UseGWStageFactors", temp, value);
                }
            }
        }
        
        /// <summary>
        /// Assigned by init when a project exists and replaced by copyProperties. Entries for
        /// stages leaving the project are removed by updateStiffnessFactorsAfterStagesChanged.
        /// </summary>
        public RFC.StageFactors.StageDictionary<MaterialStageFactors> StageFactors { get; set; }
        
        private List<string> allowedStageFactorEntries;
        public List<string> AllowedStageFactorEntries
        {
            // Rebuilt on every read into the same backing list, so a list obtained earlier changes
            // on the next read. Example: with ApplyStageFactors on and GENERALIZED_HOEK_BROWN
            // active, the result is the stage entry plus four Hoek-Brown entries. Any type other
            // than MOHR_COULOMB and GENERALIZED_HOEK_BROWN gets only the stage entry.
            get
            {
                allowedStageFactorEntries.Clear();

                allowedStageFactorEntries.Add("Other : Stage");
                if (!ApplyStageFactors)
                    return allowedStageFactorEntries; //no probabilistic properties
                if (StrengthType.Equals(MaterialStrengthType.MOHR_COULOMB))
                {
                    allowedStageFactorEntries.Add("MohrCoulomb : Tensile Strength [peak](%u) : %pressure");
                    allowedStageFactorEntries.Add("MohrCoulomb : Friction Angle [peak](°)");
                    allowedStageFactorEntries.Add("MohrCoulomb : Cohesion [peak](%u) : %pressure");
                    allowedStageFactorEntries.Add("MohrCoulomb : Phi B");
                    allowedStageFactorEntries.Add("MohrCoulomb : Air Entry (%u) : %pressure");
                    allowedStageFactorEntries.Add("MohrCoulomb : Reset Yield");
                }
                else if (StrengthType.Equals(MaterialStrengthType.GENERALIZED_HOEK_BROWN))
                {
                    allowedStageFactorEntries.Add("GenHoekBrown : Intact Comp. Strength (%u) : %pressure");
                    allowedStageFactorEntries.Add("GenHoekBrown : mb Parameter [peak]");
                    allowedStageFactorEntries.Add("GenHoekBrown : a Parameter [peak]");
                    allowedStageFactorEntries.Add("GenHoekBrown : s Parameter [peak]");
                }
                return allowedStageFactorEntries;
            }
            // Replaces the backing list, but the next read clears and refills it, so assigned
            // contents do not survive a get.
            set
            {
                allowedStageFactorEntries = value;
            }
        }

        #endregion

        #region Groundwater
        /// <summary>
        /// Chooses which water inputs apply; buildWaterTree and buildTree both branch on it.
        /// </summary>
        private GroundwaterSettings.GroundwaterMethod _groundwaterMethod;

        [DisplayProperty("Groundwater Method", "groundwaterMethod")]
        [ComboProperty(typeof(GroundwaterSettings.GroundwaterMethod))]
        [ResettingProperty]
        public GroundwaterSettings.GroundwaterMethod groundwaterMethod
        {
            get
            {
                return _groundwaterMethod;
            }
            set
            {
                if (_groundwaterMethod != value)
                {
                    GroundwaterSettings.GroundwaterMethod temp = _groundwaterMethod;
                    _groundwaterMethod = value;
                    RaisePropertyChanged("groundwaterMethod", temp, value);
                }
            }
        }

        private bool _defineNegativePorePressure;
        [DisplayProperty("Define Negative Pore Pressure","DefineNegativePorePressure")]
        [ResettingProperty]
        public bool DefineNegativePorePressure
        {
            get
            {
                return _defineNegativePorePressure;
            }
            set
            {
                if (_defineNegativePorePressure != value)
                {
                    bool temp = _defineNegativePorePressure;
                    _defineNegativePorePressure = value;
                    RaisePropertyChanged("DefineNegativePorePressure", temp, value);
                }
            }
        }
        private double _negativePorePressure;
        [DisplayProperty("Maximum Negative Pore Pressure", "(-inf,inf)", Unit.UnitType.PRESSURE,"NegativePorePressure")]
        public double NegativePorePressure
        {
            get
            {
                return _negativePorePressure;
            }
            set
            {
                if (_negativePorePressure != value)
                {
                    double temp = _negativePorePressure;
                    _negativePorePressure = value;
                    RaisePropertyChanged("NegativePorePressure", temp, value);
                }
            }
        }


        private double _bBar;
        [DisplayProperty("B-bar","BBar")]
        public double BBar
        {
            get
            {
                return _bBar;
            }
            set
            {
                if (_bBar != value)
                {
                    double temp = _bBar;
                    _bBar = value;
                    RaisePropertyChanged("BBar", temp, value);
                }
            }
        }

        private bool _useMatWeightExcessPP;
        [DisplayProperty("Material weight creates excess pore pressure", "UseMatWeightExcessPP")]
        public bool UseMatWeightExcessPP
        {
            get
            {
                return _useMatWeightExcessPP;
            }
            set
            {
                if (_useMatWeightExcessPP != value)
                {
                    bool temp = _useMatWeightExcessPP;
                    _useMatWeightExcessPP = value;
                    RaisePropertyChanged("UseMatWeightExcessPP", temp, value);
                }
            }
        }

        /// <summary>
        /// Choice list for WaterSurfaceID, built fresh on each read: a default PhreaticCondition
        /// first, then the model's phreatic surfaces. The attribute shows Name and stores the
        /// chosen UID in WaterSurfaceID. StagedProject must be a SlideProject, since the as-cast
        /// gives null otherwise and the call throws. The setter discards its value.
        /// </summary>
        [DisplayProperty("Water Surface","WaterSurfs")]
        [ListComboPropertyDataProperty(typeof(PhreaticCondition),"Name","WaterSurfaceID","UID")]
        public List<PhreaticCondition> WaterSurfs
        {
            get
            {
                List<PhreaticCondition> phreatics = new List<PhreaticCondition>() { new PhreaticCondition() };
                phreatics.AddRange(((StagedProject as SlideProject).SlideModelGraph.getPhreaticWaterSurfaceProperties()));
                return phreatics;
            }
            set
            {
            }
        }

        private string _waterSurfaceID;
        [DisplayProperty("Water Surface","WaterSurfaceID")]
        [ResettingProperty]
        public string WaterSurfaceID
        {
            get
            {
                return _waterSurfaceID;
            }
            set
            {
                if (_waterSurfaceID != value)
                {
                    string temp = _waterSurfaceID;
                    _waterSurfaceID = value;
                    RaisePropertyChanged("WaterSurfaceID", temp, value);
                }
            }
        }
        /// <summary>
        /// Same pattern as WaterSurfs for water grids; the chosen UID is stored in WaterGridID.
        /// </summary>
        [DisplayProperty("Grid","WaterGrids")]
        [ListComboPropertyDataProperty(typeof(PhreaticCondition), "Name", "WaterGridID","UID")]
        public List<PhreaticCondition> WaterGrids
        {
            get
            {
                List<PhreaticCondition> phreatics = new List<PhreaticCondition>() { new PhreaticCondition() };
                phreatics.AddRange(((StagedProject as SlideProject).SlideModelGraph.getWaterGridsProperties()));
                return phreatics;
            }
            set
            {
            }
        }


        private string _waterGridID;
        [DisplayProperty("Grid (Total Head)","WaterGridID")]
        public string WaterGridID
        {
            get
            {
                return _waterGridID;
            }
            set
            {
                if (_waterGridID != value)
                {
                    string temp = _waterGridID;
                    _waterGridID = value;
                    RaisePropertyChanged("WaterGridID", temp, value);
                }
            }
        }


        /// <summary>
        /// Lists the two excess pore pressure inputs in a fixed order, independent of any other
        /// setting.
        /// </summary>
        public RFC.RFCPropertyTree buildExcessPorePressureTree()
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            tree.AddNodeToRoot("BBar", RFC.eRFCPropertyTreeFilters.NONE);
            tree.AddNodeToRoot("UseMatWeightExcessPP", RFC.eRFCPropertyTreeFilters.NONE);
            return tree;
        }

        private HuType _huType;
        [DisplayName("Hu Type")]
        [DisplayProperty("Hu Type","huType")]
        [ComboProperty(typeof(HuType))]
        [ResettingProperty]
        public HuType huType
        {
            get
            {
                return _huType;
            }
            set
            {
                if (_huType != value)
                {
                    HuType temp = _huType;
                    _huType = value;
                    RaisePropertyChanged("huType", temp, value);
                }
            }
        }


        private double _huValue;
        [DisplayProperty("Hu","HuValue")]
        public double HuValue
        {
            get
            {
                return _huValue;
            }
            set
            {
                if (_huValue != value)
                {
                    double temp = _huValue;
                    _huValue = value;
                    RaisePropertyChanged("HuValue", temp, value);
                }
            }
        }

        private double _ruValue;
        [DisplayProperty("Ru Value","RuValue")]
        public double RuValue
        {
            get
            {
                return _ruValue;
            }
            set
            {
                if (_ruValue != value)
                {
                    double temp = _ruValue;
                    _ruValue = value;
                    RaisePropertyChanged("RuValue", temp, value);
                }
            }
        }

        private bool _defineAlternateStrengthType;
        [DisplayProperty("Specify alternate strength type above water surface","DefineAlternateStrengthType")]
        [ResettingProperty]
        public bool DefineAlternateStrengthType
        {
            get
            {
                return _defineAlternateStrengthType;
            }
            set
            {
                if (_defineAlternateStrengthType != value)
                {
                    bool temp = _defineAlternateStrengthType;
                    _defineAlternateStrengthType = value;
                    RaisePropertyChanged("DefineAlternateStrengthType", temp, value);
                }
            }
        }

        /// <summary>
        /// Every MaterialData in the project library except this one, matched by ID, so a material
        /// cannot pick itself. The combo stores the chosen material's ID in AlternateMaterialID.
        /// Cast throws if the library holds any other type.
        /// </summary>
        [DisplayProperty("Use strength type from","AlternateMaterials")]
        [ListComboPropertyDataProperty(typeof(MaterialData),"Name","AlternateMaterialID","ID")]
        public List<MaterialData> AlternateMaterials
        {
            get { return ((StagedProject as SlideProject).MaterialsLibrary).Cast<MaterialData>().Where(m => m.ID != ID).ToList(); }
            set
            {

            }
        }

        private string _alternateMaterialID;
        public string AlternateMaterialID
        {
            get
            {
                return _alternateMaterialID;
            }
            set
            {
                if (_alternateMaterialID != value)
                {
                    string temp = _alternateMaterialID;
                    _alternateMaterialID = value;
                    RaisePropertyChanged("AlternateMaterialID", temp, value);
                }
            }
        }

        private MaterialStrengthType _alternateStrengthType;
        [DisplayProperty("Material Strength Type", "AlternateStrengthType")]
        public MaterialStrengthType AlternateStrengthType
        {
            get
            {
                return _alternateStrengthType;
            }
            set
            {
                if (_alternateStrengthType != value)
                {
                    MaterialStrengthType temp = _alternateStrengthType;
                    _alternateStrengthType = value;
                    RaisePropertyChanged("AlternateStrengthType", temp, value);
                }
            }
        }

        /// <summary>
        /// The nodes shown depend on groundwaterMethod and the choices made under it. Example:
        /// WATER_SURFACES with a surface chosen, huType CUSTOM and DefineAlternateStrengthType on
        /// gives groundwaterMethod, WaterSurfs, huType, HuValue, DefineAlternateStrengthType and
        /// AlternateMaterials, then the cutoff group.
        /// </summary>
        public RFC.RFCPropertyTree buildWaterTree()
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            tree.AddNodeToRoot("groundwaterMethod", RFC.eRFCPropertyTreeFilters.NONE);
            

            switch (groundwaterMethod)
            {
                case GroundwaterSettings.GroundwaterMethod.WATER_SURFACES:
                    tree.AddNodeToRoot("WaterSurfs", RFC.eRFCPropertyTreeFilters.NONE);

                    // An empty ID and the dry ID both count as no surface, so the Hu and alternate
                    // strength inputs stay hidden for both.
                    if (WaterSurfaceID != string.Empty && WaterSurfaceID != "<RS-WaterCondition-Dry>")
                    {
                        tree.AddNodeToRoot("huType", RFC.eRFCPropertyTreeFilters.NONE);
                        if (huType == HuType.CUSTOM)
                            tree.AddNodeToRoot("HuValue", RFC.eRFCPropertyTreeFilters.NONE);
                        tree.AddNodeToRoot("DefineAlternateStrengthType", RFC.eRFCPropertyTreeFilters.NONE);
                        if (DefineAlternateStrengthType)
                        {
                            tree.AddNodeToRoot("AlternateMaterials", RFC.eRFCPropertyTreeFilters.NONE);
                        }
                    }
                    break;
                case GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT:
                    tree.AddNodeToRoot("RuValue", RFC.eRFCPropertyTreeFilters.NONE);
                    break;
                case GroundwaterSettings.GroundwaterMethod.GRIDS:
                    tree.AddNodeToRoot("WaterGrids", RFC.eRFCPropertyTreeFilters.NONE);
                    break;
            }
            // The cutoff group is a labelled parent node. Its children are the flag and, when the
            // flag is set, the limit value. RU_COEFFICIENT omits the whole group.
            if (groundwaterMethod != GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT)
            {
                int point = tree.AddNodeToRoot("Negative Pore Pressure Cutoff",
                                               RFC.eRFCPropertyTreeFilters.NONE);
                tree.AddNodeAsChild(point, "DefineNegativePorePressure",
                                    RFC.eRFCPropertyTreeFilters.NONE);
                if (DefineNegativePorePressure)
                {
                    tree.AddNodeAsChild(point, "NegativePorePressure",
                                        RFC.eRFCPropertyTreeFilters.NONE);
                }
            }
            return tree;
        }
        #endregion

        #region Rapid Drawdown
        private bool _rddEnabled;
        [DisplayProperty("Undrained Behaviour","rddEnabled")]
        [ResettingProperty]
        public bool rddEnabled
        {
            get
            {
                return _rddEnabled;
            }
            set
            {
                if (_rddEnabled != value)
                {
                    bool temp = _rddEnabled;
                    _rddEnabled = value;
                    RaisePropertyChanged("rddEnabled", temp, value);
                }
            }
        }

        private double _rdd_CR;
        [DisplayProperty("CR", "(-inf,inf)", Unit.UnitType.PRESSURE, "rdd_CR")]
        public double rdd_CR
        {
            get
            {
                return _rdd_CR;
            }
            set
            {
                if (_rdd_CR != value)
                {
                    double temp = _rdd_CR;
                    _rdd_CR = value;
                    RaisePropertyChanged("rdd_CR", temp, value);
                }
            }
        }

        private double _rdd_PhiR;
        [DisplayProperty("PhiR (°)", "[0, 90)", Unit.UnitType.ANGLE,"rdd_PhiR")]
        public double rdd_PhiR
        {
            get
            {
                return _rdd_PhiR;
            }
            set
            {
                if (_rdd_PhiR != value)
                {
                    double temp = _rdd_PhiR;
                    _rdd_PhiR = value;
                    RaisePropertyChanged("rdd_PhiR", temp, value);
                }
            }
        }

        private double _rdd_d;
        [DisplayProperty("d", "(-inf, inf)", Unit.UnitType.PRESSURE, "rdd_d")]
        public double rdd_d
        {
            get
            {
                return _rdd_d;
            }
            set
            {
                if (_rdd_d != value)
                {
                    double temp = _rdd_d;
                    _rdd_d = value;
                    RaisePropertyChanged("rdd_d", temp, value);
                }
            }
        }

        private double _rdd_Psi;
        [DisplayProperty("Psi (°)", "[0, 90)", Unit.UnitType.ANGLE ,"rdd_Psi")]
        public double rdd_Psi
        {
            get
            {
                return _rdd_Psi;
            }
            set
            {
                if (_rdd_Psi != value)
                {
                    double temp = _rdd_Psi;
                    _rdd_Psi = value;
                    RaisePropertyChanged("rdd_Psi", temp, value);
                }
            }
        }

        private RapidDrawdownShearStrengthEnvelopeType _rddEnvelopeType;
        [DisplayProperty("Shear Strength Envelope Type", "rddEnvelopeType")]
        [ComboProperty(typeof(RapidDrawdownShearStrengthEnvelopeType))]
        [ResettingProperty]
        public RapidDrawdownShearStrengthEnvelopeType rddEnvelopeType
        {
            get
            {
                return _rddEnvelopeType;
            }
            set
            {
                if (_rddEnvelopeType != value)
                {
                    RapidDrawdownShearStrengthEnvelopeType temp = _rddEnvelopeType;
                    _rddEnvelopeType = value;
                    RaisePropertyChanged("rddEnvelopeType", temp, value);
                }
            }
        }

        /// <summary>
        /// Choice list from the project's function library; the chosen function's UUID is stored in
        /// rdd_ShearNormalFunctionID. StagedProject must be a SlideProject, and the setter discards
        /// its value.
        /// </summary>
        [DisplayProperty("Shear/Normal Function", "ProjRDDShearFunctions")]
        [ListComboProperty(typeof(ShearNormalStrengthFunction), "Name", "rdd_ShearNormalFunctionID","UUID")]
        [SubDialogProperty]
        public List<ShearNormalStrengthFunction> ProjRDDShearFunctions
        {
            get
            {
                return (StagedProject as SlideProject).functionLibrary.ShearNormalFunctions.ToList();
            }
            set
            {
            }
        }

        private string _rdd_ShearNormalFunctionID;
        [ResettingProperty]
        public string rdd_ShearNormalFunctionID
        {
            get
            {
                return _rdd_ShearNormalFunctionID;
            }
            set
            {
                // Raises the change without old and new values, unlike most setters in this class.
                if (_rdd_ShearNormalFunctionID != value)
                {
                    _rdd_ShearNormalFunctionID = value;
                    RaisePropertyChanged("rdd_ShearNormalFunctionID");
                }
            }
        }

        /// <summary>
        /// Shows only the inputs for the chosen envelope: linear envelopes take a constant pair, CR
        /// and PhiR or d and Psi, and non-linear ones take a function. Example: enabled with
        /// KC_LINEAR gives rddEnabled, rddEnvelopeType, rdd_d and rdd_Psi.
        /// </summary>
        public RFC.RFCPropertyTree buildRapidDrawdownTree()
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);
            tree.AddNodeToRoot("rddEnabled", RFC.eRFCPropertyTreeFilters.NONE);

            if (rddEnabled)
            {
                tree.AddNodeToRoot("rddEnvelopeType", RFC.eRFCPropertyTreeFilters.NONE);
                switch (rddEnvelopeType)
                {
                    case RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_LINEAR:
                        tree.AddNodeToRoot("rdd_CR", RFC.eRFCPropertyTreeFilters.NONE);
                        tree.AddNodeToRoot("rdd_PhiR", RFC.eRFCPropertyTreeFilters.NONE);
                        break;
                    case RapidDrawdownShearStrengthEnvelopeType.KC_LINEAR:
                        tree.AddNodeToRoot("rdd_d", RFC.eRFCPropertyTreeFilters.NONE);
                        tree.AddNodeToRoot("rdd_Psi", RFC.eRFCPropertyTreeFilters.NONE);
                        break;
                    case RapidDrawdownShearStrengthEnvelopeType.TOTAL_STRESS_NONLINEAR:
                        tree.AddNodeToRoot("ProjRDDShearFunctions", RFC.eRFCPropertyTreeFilters.NONE);
                        break;
                    case RapidDrawdownShearStrengthEnvelopeType.KC_NONLINEAR:
                        tree.AddNodeToRoot("ProjRDDShearFunctions", RFC.eRFCPropertyTreeFilters.NONE);
                        break;
                    default:
                        break;
                }
            }
            return tree;
        }

        #endregion

        private HydraulicData _hydraulic;
        [DisplayProperty("Hydraulic Data", "Hydraulic")]
        public HydraulicData Hydraulic
        {
            get { return _hydraulic; }
        }

        /// <summary>
        /// Summary tree: Name and Colour read-only, the weights, a groundwater summary chosen by
        /// groundwaterMethod, then StrengthType and the active strength's own subtree. proj is cast
        /// straight to SlideProject inside the GRIDS case, so another project type throws
        /// InvalidCastException there.
        /// </summary>
        public RFCPropertyTree buildTree(RFC.IStagedProject proj)
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);

            tree.AddNodeToRoot("Name", new RFCPropertyFilter(RFC.eRFCPropertyTreeFilters.READ_ONLY, RFC.eRFCPropertyTreeFilters.REQUIRED));
            tree.AddNodeToRoot("Colour", RFC.eRFCPropertyTreeFilters.READ_ONLY);
            tree.AddNodeToRoot("UnitWeight", RFC.eRFCPropertyTreeFilters.NONE);
            if (DefineSaturatedWeight)
            {
                tree.AddNodeToRoot("SaturatedWeight", RFC.eRFCPropertyTreeFilters.NONE);
            }
            switch (groundwaterMethod)
            {
                case GroundwaterSettings.GroundwaterMethod.GRIDS:
                    {
                        if (WaterGridID != "<RS-WaterCondition-Dry>")
                        {
                            // Looks for the grid among point-set nodes without children whose UID
                            // equals WaterGridID, and caches its name for GroundwaterGridName.
                            // When nothing matches, no node is added and the cached name keeps its
                            // earlier value.
                            RFC.GeometryNode g = ((SlideProject)proj).SlideModelGraph.GeometryNodeEnumerator.Where(node => node is PWPPointSetNode && !((PWPPointSetNode)node).Children.Any()).ToList().Find(delegate (RFC.GeometryNode candidate) { return candidate.UID == WaterGridID; });
                            if (g != null)
                            {
                                _groundwaterGridName = g.Name;
                                tree.AddNodeToRoot("GroundwaterGridName", RFC.eRFCPropertyTreeFilters.NONE);
                            }
                        }
                        break;
                    }
                case GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT:
                    tree.AddNodeToRoot("RuValue", RFC.eRFCPropertyTreeFilters.NONE);
                    break;
                case GroundwaterSettings.GroundwaterMethod.WATER_SURFACES:
                    // The surface name shown comes from Hydraulic.Phreatic, not from
                    // WaterSurfaceID.
                    if (WaterSurfaceID != "<RS-WaterCondition-Dry>")
                    {
                        tree.AddNodeToRoot("GroundwaterSurfaceName", RFC.eRFCPropertyTreeFilters.NONE);
                    }
                    break;
            }
            tree.AddNodeToRoot("StrengthType", RFC.eRFCPropertyTreeFilters.NONE);
            tree.AddSubTreeToRoot(Strength.buildTree(proj));
            return tree;
        }

        /// <summary>
        /// Set only by buildTree, so GroundwaterGridName reflects the most recent tree build and
        /// reads "None" before any grid has been found.
        /// </summary>
        private string _groundwaterGridName = "None";
        [DisplayProperty("Grid", "GroundwaterGridName")]
        public string GroundwaterGridName { get { return _groundwaterGridName; } }
        [DisplayProperty("Water Surface", "GroundwaterSurfaceName")]
        public string GroundwaterSurfaceName { get { return Hydraulic.Phreatic.Name; } }

        private InitialElementLoading _initialElementLoading;
        public InitialElementLoading InitialElementLoading
        {
            get
            {
                return _initialElementLoading;
            }
            set
            {
                // Raises the two unit weight properties together with its own change, so bound
                // views read them again.
                if (_initialElementLoading != value)
                {
                    InitialElementLoading temp = _initialElementLoading;
                    _initialElementLoading = value;
                    RaisePropertyChanged("InitialElementLoading", temp, value);
                    RaisePropertyChanged("UnitWeight");//in case it's %stress
                    RaisePropertyChanged("is_unitweight_applicable");
                }
            }
        }


        public enum CohesionType
        {
            [DescriptionWithFileLabel("Constant", "Constant")]
            CONSTANT,
            [DescriptionWithFileLabel("F(Depth)", "FDepth")]
            DEPTH,
            [DescriptionWithFileLabel("F(Datum)", "FDatum")]
            DATUM,
            [DescriptionWithFileLabel("F(undrained Cu)", "FundrainedCu")]
            UNDRAINED,
        }

        public enum CohesionTypeLimited
        {
            [DescriptionWithFileLabel("Constant", "Constant")]
            CONSTANT,
            [DescriptionWithFileLabel("F(Depth)", "FDepth")]
            DEPTH,
            [DescriptionWithFileLabel("F(Datum)", "FDatum")]
            DATUM,
        }

        public enum GridAvailability
        {
            [DescriptionWithFileLabel("On", "On")]
            ON,
            [DescriptionWithFileLabel("Off", "Off")]
            OFF,
        }

        /// <summary>
        /// Written and read by file label in toXML and fromXML. CUSTOM is the default and the only
        /// value for which buildWaterTree shows HuValue.
        /// </summary>
        public enum HuType
        {
            [DescriptionWithFileLabel("Custom", "Custom")]
            CUSTOM,
            [DescriptionWithFileLabel("Auto", "Auto")]
            AUTO,
        }

        public enum UnloadingStiffnessType
        {
            [DescriptionWithFileLabel("Mean Stress", "MeanStress")]
            LU_p,
            [DescriptionWithFileLabel("Deviatoric Stress", "DeviatoricStress")]
            LU_q,
            [DescriptionWithFileLabel("Volumetric Strain", "VolumetricStrain")]
            LU_EpsV,
            [DescriptionWithFileLabel("Deviatoric Strain", "DeviatoricStrain")]
            LU_Epqscan,
        }

        /// <summary>
        /// False only for the BLOCK_MODEL strength type; StrengthType and InitialElementLoading
        /// changes both raise it.
        /// </summary>
        public bool is_unitweight_applicable
        {

            get
            {
                if (StrengthType == MaterialStrengthType.BLOCK_MODEL)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True for any non-block-model type; for BLOCK_MODEL it follows the strength's
        /// override_water_parameters flag, which needs that slot to hold a BlockModelStrength. The
        /// setter ignores its value and only raises the change, so bindings read the getter again.
        /// </summary>
        [DisplayProperty("Override water parameters of referenced materials", "is_waterparameters_enabled")]
        public bool is_waterparameters_enabled
        {
            set { RaisePropertyChanged("is_waterparameters_enabled"); }
            get
            {
                return StrengthType != MaterialStrengthType.BLOCK_MODEL || (StrengthType == MaterialStrengthType.BLOCK_MODEL && (Strength as BlockModelStrength).override_water_parameters);
            }
        }

        #region Unit Weight

        /// <summary>
        /// Held in the project's current units; restoreDefaults and ConvertToUnit are where it is
        /// rescaled.
        /// </summary>
        private double _unitWeight;

        [DisplayName("Unit Weight")]
        [DisplayProperty("Unit Weight", "(0,inf)", Unit.UnitType.UNIT_WEIGHT, "UnitWeight")]
        [SearchableProperty(true, true)]
        [StatisticalProperty]

        public double UnitWeight
        {
            get { return _unitWeight; }
            set
            {
                if (_unitWeight != value)
                {
                    double temp = _unitWeight;
                    _unitWeight = value;
                    RaisePropertyChanged("UnitWeight", temp, value);
                }
            }
        }

        private double _saturatedWeight;
        /// <summary>
        /// Shown in buildTree only when DefineSaturatedWeight is set.
        /// </summary>
        [DisplayProperty("Saturated Unit Weight", "(0,inf)", Unit.UnitType.UNIT_WEIGHT, "SaturatedWeight")]
        public double SaturatedWeight
        {
            get
            {
                return _saturatedWeight;
            }
            set
            {
                if (_saturatedWeight != value)
                {
                    double temp = _saturatedWeight;
                    _saturatedWeight = value;
                    RaisePropertyChanged("SaturatedWeight", temp, value);
                }
            }
        }

        private double _porosity;
        [SearchableProperty(true, true)]
        public double Porosity
        {
            get
            {
                return _porosity;
            }
            set
            {
                if (_porosity != value)
                {
                    double temp = _porosity;
                    _porosity = value;
                    RaisePropertyChanged("Porosity", temp, value);
                }
            }
        }

        private double _voidRatio;
        [DisplayName("Void Ratio")]
        [SearchableProperty(true, true)]
        public double VoidRatio
        {
            get
            {
                return _voidRatio;
            }
            set
            {
                if (_voidRatio != value)
                {
                    double temp = _voidRatio;
                    _voidRatio = value;
                    RaisePropertyChanged("VoidRatio", temp, value);
                }
            }
        }
        private bool _defineUnitWeight;
        public bool DefineUnitWeight
        {
            get
            {
                return _defineUnitWeight;
            }
            set
            {
                if (_defineUnitWeight != value)
                {
                    bool temp = _defineUnitWeight;
                    _defineUnitWeight = value;
                    RaisePropertyChanged("DefineUnitWeight", temp, value);
                }
            }
        }


        private bool _defineSaturatedWeight;
        public bool DefineSaturatedWeight
        {
            get
            {
                return _defineSaturatedWeight;
            }
            set
            {
                if (_defineSaturatedWeight != value)
                {
                    bool temp = _defineSaturatedWeight;
                    _defineSaturatedWeight = value;
                    RaisePropertyChanged("DefineSaturatedWeight", temp, value);
                }
            }
        }
        private UnitWeightPorosity _isPorosity;

        /// <summary>
        /// Determines whether the user enters porosity or void ratio. Default is porosity.
        /// </summary>
        public UnitWeightPorosity IsPorosity
        {
            get
            {
                return _isPorosity;
            }
            set
            {
                if (_isPorosity != value)
                {
                    UnitWeightPorosity temp = _isPorosity;
                    _isPorosity = value;
                    RaisePropertyChanged("IsPorosity", temp, value);
                }
            }
        }
        public enum UnitWeightPorosity
        {
            [DescriptionWithFileLabel("Porosity", "Porosity")]
            POROSITY,
            [DescriptionWithFileLabel("Void Ratio", "VoidRatio")]
            VOID_RATIO,
        }
        #endregion

        #region Stats

        private bool _define_by_cov;
        /// <summary>
        /// Becomes the isInUse flag of the distribution that ShearStrengthFactor builds.
        /// </summary>
        public bool DefineByCOV
        {
            get { return _define_by_cov; }
            set
            {
                if (_define_by_cov != value)
                {
                    bool temp = _define_by_cov;
                    _define_by_cov = value;
                    RaisePropertyChanged("DefineByCOV");
                }
            }
        }
        private StatsDistribution.StatsDistributionType _dist_cov;
        public StatsDistribution.StatsDistributionType COVDistribution
        {
            get { return _dist_cov; }
            set
            {
                // NONE is never stored; it becomes ALT_UNIFORM. The inequality test uses the
                // requested value, so setting NONE while ALT_UNIFORM is stored still writes and
                // raises a change.
                if (_dist_cov != value)
                {
                    StatsDistribution.StatsDistributionType temp = _dist_cov;
                    _dist_cov = value == StatsDistribution.StatsDistributionType.NONE ? StatsDistribution.StatsDistributionType.ALT_UNIFORM : value;
                    RaisePropertyChanged("COVDistribution");
                }
            }
        }

        private double _cov;
        public double COV
        {
            get { return _cov; }
            set
            {
                if (_cov != value)
                {
                    double temp = _cov;
                    _cov = value;
                    RaisePropertyChanged("COV");
                }
            }
        }

        private double _cov_min;
        public double MinCOV
        {
            get { return _cov_min; }
            set
            {
                if (_cov_min != value)
                {
                    double temp = _cov_min;
                    _cov_min = value;
                    RaisePropertyChanged("MinCOV");
                }
            }
        }

        private double _cov_max;
        public double MaxCOV
        {
            get { return _cov_max; }
            set
            {
                if (_cov_max != value)
                {
                    double temp = _cov_max;
                    _cov_max = value;
                    RaisePropertyChanged("MaxCOV");
                }
            }
        }


        /// <summary>
        /// Builds a new distribution around mean 1.0 from the COV fields on each read, so edits to
        /// the returned object reach this material only if it is assigned back. UNIFORM,
        /// ALT_UNIFORM and TRIANGLE use MinCOV and MaxCOV as distances from the mean; other types
        /// use COV as the standard deviation.
        /// </summary>
        public StatsDistribution ShearStrengthFactor
        {

            get
            {
                StatsDistribution dist = new StatsDistribution();
                dist.prop_name = "ShearStrengthFactor";
                dist.isInUse = DefineByCOV;
                //Randomly distribute scaling factor around 1
                dist.mean = 1.0;
                dist.dist = COVDistribution;
                dist.unitType = Unit.UnitType.ANGLE;
                //Distribution is controlled by types. For these types it doesn't focus on the stdv, rather
                //allows you to change the min and max of the distributions
                if (COVDistribution.Equals(StatsDistribution.StatsDistributionType.UNIFORM)
                    || COVDistribution.Equals(StatsDistribution.StatsDistributionType.ALT_UNIFORM)
                    || COVDistribution.Equals(StatsDistribution.StatsDistributionType.TRIANGLE))
                {
                    // Example: MinCOV 0 and MaxCOV 2 give relative_min 1 and relative_max 1, which
                    // spans 0 to 2 around the mean of 1.
                    dist.stdv = 0.0;
                    dist.relative_min = dist.mean - MinCOV;
                    dist.relative_max = MaxCOV - dist.mean;
                }
                else
                {
                    // Example: COV 0.2 gives stdv 0.2, relative_min 1.0 and relative_max 100 × 0.2
                    // − 1 = 19.
                    dist.stdv = COV;
                    dist.relative_min = dist.mean;
                    dist.relative_max = 100.0 * dist.stdv - dist.mean;
                }
                return dist;
            }
            // Unpacks a distribution into the COV fields through their setters, so NONE becomes
            // ALT_UNIFORM and each change is raised. It reads min and max rather than the relative
            // values the getter fills, and it also sets mean to 1.0 on the object passed in.
            set
            {
                DefineByCOV = value.isInUse;
                COVDistribution = value.dist;
                value.mean = 1.0; //set this for all other distributions
                MinCOV = value.min;
                MaxCOV = value.max;
                COV = value.stdv; 
            }

        }

        #endregion

        /// <summary>
        /// Clears references to a water surface or grid being removed. A matching phreatic
        /// condition is replaced by a default one, and matching IDs become an empty string, which
        /// buildWaterTree treats like the dry condition. The IDs are written directly, so no change
        /// notifications are raised.
        /// </summary>
        public void remove_reference_to_water(string id_to_kill)
        {
            if (Hydraulic.Phreatic.UID == id_to_kill)
            {
                Hydraulic.Phreatic = new PhreaticCondition();
            }
            if (_waterSurfaceID == id_to_kill) { _waterSurfaceID = ""; }
            if (_waterGridID == id_to_kill) { _waterGridID = ""; }
        }
        /// <summary>
        /// Returns the map itself, not a copy, so changes made by callers affect what toXML writes.
        /// </summary>
        public RFC.StatsDictionary GetStatsMap()
        {
            return propStatsMap;
        }

        /// <summary>
        /// Stored by file label under "rddEnvelopeType". buildRapidDrawdownTree shows CR and PhiR
        /// for TOTAL_STRESS_LINEAR, d and Psi for KC_LINEAR, and the function list for both
        /// non-linear types.
        /// </summary>
        public enum RapidDrawdownShearStrengthEnvelopeType
        {
            [DescriptionWithFileLabel("Total Stress R Envelope - Linear", "TotalStressREnvelopeLinear")]
            TOTAL_STRESS_LINEAR,
            [DescriptionWithFileLabel("Kc = 1 Envelope - Linear", "KC1EnvelopeLinear")]
            KC_LINEAR,
            [DescriptionWithFileLabel("Total Stress R Envelope - Non-Linear", "TotalStressREnvelopeNonLinear")]
            TOTAL_STRESS_NONLINEAR,
            [DescriptionWithFileLabel("Kc = 1 Envelope - Non-Linear", "KC1EnvelopeNonLinear")]
            KC_NONLINEAR
        }
    }
}
