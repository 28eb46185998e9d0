/*
 * Stores the option set for a slope stability run: solver tolerance and limits, constraint flags
 * paired with their limit values, the analysis methods to run, a symmetry line, discretizer and
 * search choices, and two DataOutputSettings blocks that filter which slip surfaces are output.
 * Each backed property stores a new value and raises a change notification only when it differs
 * from the old one. An instance is built either with defaults by the Units constructor or from
 * another instance through copyFrom. fromXML and toXML read and write the same element names, and
 * reading falls back to the current value, or to a fixed value for a few options, when an element
 * is absent. GetInUseAnalysisTypes turns the method flags into a list of selected analysis types.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RFC;

namespace Slide3
{
    /// <summary>
    /// Units and GravityDirection have protected setters, so only this class or a subclass can
    /// replace those objects. Here that happens in the constructors, copyFrom and fromXML. Every
    /// other setting can be set from outside through its public property.
    /// </summary>
    public class AnalysisSettings : PropertyChangedRaiser, IXMLConvertible, IGravityDirection, ISymmetrySettings
    {

        /// <summary>
        /// Each member carries a DescriptionWithFileLabel pair. VERSION_ONE pairs with "No" and
        /// VERSION_TWO with "Yes", which matches is_enhanced_discretizer_algorithm being true only
        /// for VERSION_TWO. The enum is saved through the discretizer_algorithm element.
        /// </summary>
        public enum eDiscretizerAlgorithmOption
        {
            [DescriptionWithFileLabel("No", "Version1")] VERSION_ONE,
            [DescriptionWithFileLabel("Yes", "Version2")] VERSION_TWO
        }
        #region Constructor
        /// <summary>
        /// Initialize the analysis settings as a copy of another AnalysisSettings object
        /// </summary>
        /// <param name="other">The other AnalysisSettings object from which the new one is initialized by copy</param>
        public AnalysisSettings(AnalysisSettings other, Units units)
        {
            // The passed units object becomes this instance's Units and is then overwritten in
            // place by copyFrom with the source's units, so the caller's object changes too. It
            // must be non-null whenever other.Units is non-null, because copyFrom calls copyFrom
            // on it.
            Units = units;
            // This value never survives: copyFrom below replaces it with a fresh copy of other's
            // gravity direction.
            GravityDirection = new Vector3D(0, 0, -1);
            copyFrom(other);
        }

        /// <summary>
        /// Copies every setting from other through the public setters, so each value that differs
        /// from this instance's current one raises its own notification. other, its
        /// GravityDirection and both symmetry points must be non-null, because their X, Y and Z are
        /// read. The gravity vector and the symmetry points are rebuilt as new objects, so this
        /// instance does not hold other's vector or point instances.
        /// </summary>
        public virtual void copyFrom(AnalysisSettings other)
        {
            // When other has no Units, this instance keeps its current units unchanged. Otherwise
            // the values are copied into the existing Units object rather than replacing it.
            if (other.Units != null)
                this.Units.copyFrom(other.Units);
            this.GravityDirection = new Vector3D(other.GravityDirection.X, other.GravityDirection.Y, other.GravityDirection.Z);
            this.Tolerance = other.Tolerance;
            this.NumColumns = other.NumColumns;
            this.MaxIterations = other.MaxIterations;
            this.is_max_columns_with_base_tension = other.is_max_columns_with_base_tension;
            this.max_columns_with_base_tension_percent = other.max_columns_with_base_tension_percent;
            this.is_zero_shear_when_base_tension = other.is_zero_shear_when_base_tension;
            this.is_max_base_angle = other.is_max_base_angle;
            this.max_base_angle = other.max_base_angle;
            this.is_min_lambda = other.is_min_lambda;
            this.min_lambda = other.min_lambda;
            this.is_max_lambda = other.is_max_lambda;
            this.max_lambda = other.max_lambda;
            this.is_min_iteration_FS = other.is_min_iteration_FS;
            this.min_iteration_FS = other.min_iteration_FS;
            this.is_max_iteration_FS = other.is_max_iteration_FS;
            this.max_iteration_FS = other.max_iteration_FS;
            this.init_trial_FS = other.init_trial_FS;
            this.is_symmetric_model = other.is_symmetric_model;
            this.symmetry_point1 = new Point3D(other.symmetry_point1.X, other.symmetry_point1.Y, other.symmetry_point1.Z);
            this.symmetry_point2 = new Point3D(other.symmetry_point2.X, other.symmetry_point2.Y, other.symmetry_point2.Z);
            this.discretizer_algorithm = other.discretizer_algorithm;
            this.is_enhanced_search_formulation = other.is_enhanced_search_formulation;
            this.is_strict_slip_surface_filtering = other.is_strict_slip_surface_filtering;
            this.is_improved_weak_layer_handling = other.is_improved_weak_layer_handling;
            this.is_failure_direction_trend = other.is_failure_direction_trend;
            this.failure_direction_trend = other.failure_direction_trend;
            this.is_force_failure_direction_trend = other.is_force_failure_direction_trend;
            this.force_failure_direction_trend = other.force_failure_direction_trend;
            this.is_translate_to_origin_precision = other.is_translate_to_origin_precision;
            this.ignore_slip_surface_disc_errors = other.ignore_slip_surface_disc_errors;
            this.is_bishop = other.is_bishop;
            this.is_corpeng1 = other.is_corpeng1;
            this.is_corpeng2 = other.is_corpeng2;
            this.is_gle = other.is_gle;
            this.is_janbu = other.is_janbu;
            this.is_lowe = other.is_lowe;
            this.is_ordinary = other.is_ordinary;
            this.is_spencer = other.is_spencer;
            this.intersliceFunctionType = other.intersliceFunctionType;
            // Assigned by reference: after the copy, both instances hold the same
            // IntersliceForceFunction object.
            this.intersliceFunction = other.intersliceFunction;
            // Both output blocks are assigned by reference, so the two instances share the same
            // DataOutputSettings objects. Changing min_data_output.FS_below through either
            // instance is then seen by the other.
            this.min_data_output = other.min_data_output;
            this.max_data_output = other.max_data_output;
        }

        /// <summary>
        /// Initialize analysis settings from a file
        /// </summary>
        /// <param name="xAnalysisSettings">The node within the document for the AnalysisSettings</param>
        public void fromXML(XObjectElement xAnalysisSettings, XDocumentWithMetadata xDoc)
        {
            // Units is read first and in place, into the existing Units object, rather than by
            // creating a new one.
            Units.fromXML(xAnalysisSettings.ObjectElement("Units"), xDoc);
            // Each Item call passes the current value as the fallback. A file lacking an element
            // therefore leaves that setting as it was, for example at its constructor default.
            GravityDirection = xAnalysisSettings.Item("GravityDirection", GravityDirection);
            Tolerance = xAnalysisSettings.Item("Tolerance", Tolerance);
            NumColumns = xAnalysisSettings.Item("NumColumns", NumColumns);
            MaxIterations = xAnalysisSettings.Item("MaxIterations", MaxIterations);
            // The interslice function type is saved as its enum file label, not its numeric value.
            // The current label is the fallback, and the string read back is mapped to the enum by
            // the same converter that wrote it.
            string xml_intersliceFunctionType = xAnalysisSettings.Item("intersliceFunctionType", EnumViewConverter.GetEnumFileLabel(intersliceFunctionType));
            intersliceFunctionType = (IntersliceFunctionNames)EnumViewConverter.GetEnumValueFromFileLabel(typeof(IntersliceFunctionNames), xml_intersliceFunctionType);
            is_max_columns_with_base_tension = xAnalysisSettings.Item("is_max_columns_with_base_tension", is_max_columns_with_base_tension);
            max_columns_with_base_tension_percent = xAnalysisSettings.Item("max_columns_with_base_tension_percent", max_columns_with_base_tension_percent);
            is_zero_shear_when_base_tension = xAnalysisSettings.Item("is_zero_shear_when_base_tension", is_zero_shear_when_base_tension);
            is_max_base_angle = xAnalysisSettings.Item("is_max_base_angle", is_max_base_angle);
            max_base_angle = xAnalysisSettings.Item("max_base_angle", max_base_angle);
            is_min_lambda = xAnalysisSettings.Item("is_min_lambda", is_min_lambda);
            min_lambda = xAnalysisSettings.Item("min_lambda", min_lambda);
            is_max_lambda = xAnalysisSettings.Item("is_max_lambda", is_max_lambda);
            max_lambda = xAnalysisSettings.Item("max_lambda", max_lambda);
            is_min_iteration_FS = xAnalysisSettings.Item("is_min_iteration_FS", is_min_iteration_FS);
            min_iteration_FS = xAnalysisSettings.Item("min_iteration_FS", min_iteration_FS);
            is_max_iteration_FS = xAnalysisSettings.Item("is_max_iteration_FS", is_max_iteration_FS);
            max_iteration_FS = xAnalysisSettings.Item("max_iteration_FS", max_iteration_FS);
            init_trial_FS = xAnalysisSettings.Item("init_trial_FS", init_trial_FS);
            is_symmetric_model = xAnalysisSettings.Item("is_symmetric_model", is_symmetric_model);
            symmetry_point1 = xAnalysisSettings.Item("symmetry_point1", symmetry_point1);
            symmetry_point2 = xAnalysisSettings.Item("symmetry_point2", symmetry_point2);
            // Unlike the settings above, this option falls back to a fixed value instead of the
            // current one. A file without discretizer_algorithm loads VERSION_ONE, even though a
            // new object starts with VERSION_TWO.
            var default_discretizer = eDiscretizerAlgorithmOption.VERSION_ONE;
            discretizer_algorithm = xAnalysisSettings.Item("discretizer_algorithm", default_discretizer);
            // The same false fallback serves three options. A file lacking them turns enhanced
            // search, strict slip surface filtering and improved weak layer handling off, though
            // all three start true in a new object.
            var default_search_formulation = false;
            is_enhanced_search_formulation = xAnalysisSettings.Item("is_enhanced_search_formulation", default_search_formulation);
            is_strict_slip_surface_filtering = xAnalysisSettings.Item("is_strict_slip_surface_filtering", default_search_formulation);
            is_improved_weak_layer_handling = xAnalysisSettings.Item("is_improved_weak_layer_handling", default_search_formulation);
            is_failure_direction_trend = xAnalysisSettings.Item("is_failure_direction_trend", is_failure_direction_trend);
            failure_direction_trend = xAnalysisSettings.Item("failure_direction_trend", failure_direction_trend);
            is_force_failure_direction_trend = xAnalysisSettings.Item("is_force_failure_direction_trend", is_force_failure_direction_trend);
            force_failure_direction_trend = xAnalysisSettings.Item("force_failure_direction_trend", force_failure_direction_trend);
            // Both fall back to false rather than the current value.
            // is_translate_to_origin_precision starts true in a new object, so a file without it
            // loads it switched off.
            is_translate_to_origin_precision = xAnalysisSettings.Item("is_translate_to_origin_precision", false);
            ignore_slip_surface_disc_errors = xAnalysisSettings.Item("ignore_slip_surface_disc_errors", false);
            is_bishop = xAnalysisSettings.Item("is_bishop", is_bishop);
            is_corpeng1 = xAnalysisSettings.Item("is_corpeng1", is_corpeng1);
            is_corpeng2 = xAnalysisSettings.Item("is_corpeng2", is_corpeng2);
            is_gle = xAnalysisSettings.Item("is_gle", is_gle);
            is_janbu = xAnalysisSettings.Item("is_janbu", is_janbu);
            is_lowe = xAnalysisSettings.Item("is_lowe", is_lowe);
            is_ordinary = xAnalysisSettings.Item("is_ordinary", is_ordinary);
            is_spencer = xAnalysisSettings.Item("is_spencer", is_spencer);
            // Each output block is read only when its element exists; otherwise the block keeps
            // its current values. The DataOutputSettings loader writes its fields directly, so
            // loading raises no notifications from those blocks.
            var xInput = xAnalysisSettings.ObjectElement("min_data_output");
            if (xInput != null)
                min_data_output.fromXML(xInput, xDoc);
            xInput = xAnalysisSettings.ObjectElement("max_data_output");
            if (xInput != null)
                max_data_output.fromXML(xInput, xDoc);
        }

        /// <summary>
        /// Writes this AnalysisSettings object to a Xml document into the node xAnalysisSettings.
        /// </summary>
        /// <param name="xAnalysisSettings">The node to which the AnalysisSettings data is written</param>
        /// <param name="xDoc">The document to which to write this AnalysisSettings object</param>
        public XObjectElement toXML(XObjectElement xAnalysisSettings, XDocumentWithMetadata xDoc)
        {
            // Units is written as a nested element tagged with its type, under the name "Units"
            // that fromXML looks up with ObjectElement.
            xAnalysisSettings.Add(Units.toXML(new XObjectElement("Units", typeof(Units)), xDoc));
            // Every key here must match the key fromXML reads. A key changed on only one side
            // makes loading fall back to the current or fixed default instead of restoring the
            // saved value. The writing order differs from the reading order.
            xAnalysisSettings.Item("GravityDirection", GravityDirection);
            // Saved as the enum's file label, which fromXML maps back with
            // GetEnumValueFromFileLabel.
            string xml_intersliceFunctionType = EnumViewConverter.GetEnumFileLabel(intersliceFunctionType);
            xAnalysisSettings.Item("intersliceFunctionType", xml_intersliceFunctionType);

            xAnalysisSettings.Item("Tolerance", Tolerance);
            xAnalysisSettings.Item("NumColumns", NumColumns);
            xAnalysisSettings.Item("MaxIterations", MaxIterations);
            xAnalysisSettings.Item("is_max_columns_with_base_tension", is_max_columns_with_base_tension);
            xAnalysisSettings.Item("max_columns_with_base_tension_percent", max_columns_with_base_tension_percent);
            xAnalysisSettings.Item("is_zero_shear_when_base_tension", is_zero_shear_when_base_tension);
            xAnalysisSettings.Item("is_max_base_angle", is_max_base_angle);
            xAnalysisSettings.Item("max_base_angle", max_base_angle);
            xAnalysisSettings.Item("is_min_lambda", is_min_lambda);
            xAnalysisSettings.Item("min_lambda", min_lambda);
            xAnalysisSettings.Item("is_max_lambda", is_max_lambda);
            xAnalysisSettings.Item("max_lambda", max_lambda);
            xAnalysisSettings.Item("is_min_iteration_FS", is_min_iteration_FS);
            xAnalysisSettings.Item("min_iteration_FS", min_iteration_FS);
            xAnalysisSettings.Item("is_max_iteration_FS", is_max_iteration_FS);
            xAnalysisSettings.Item("max_iteration_FS", max_iteration_FS);
            xAnalysisSettings.Item("init_trial_FS", init_trial_FS);
            xAnalysisSettings.Item("is_symmetric_model", is_symmetric_model);
            xAnalysisSettings.Item("symmetry_point1", symmetry_point1);
            xAnalysisSettings.Item("symmetry_point2", symmetry_point2);
            // The enum value is passed as is here, unlike intersliceFunctionType, which is
            // converted to its file label first.
            xAnalysisSettings.Item("discretizer_algorithm", discretizer_algorithm);
            xAnalysisSettings.Item("is_enhanced_search_formulation", is_enhanced_search_formulation);
            xAnalysisSettings.Item("is_strict_slip_surface_filtering",is_strict_slip_surface_filtering);
            xAnalysisSettings.Item("is_improved_weak_layer_handling",is_improved_weak_layer_handling);
            xAnalysisSettings.Item("is_failure_direction_trend", is_failure_direction_trend);
            xAnalysisSettings.Item("failure_direction_trend", failure_direction_trend);
            xAnalysisSettings.Item("is_force_failure_direction_trend", is_force_failure_direction_trend);
            xAnalysisSettings.Item("force_failure_direction_trend", force_failure_direction_trend);
            xAnalysisSettings.Item("is_translate_to_origin_precision", is_translate_to_origin_precision);
            xAnalysisSettings.Item("ignore_slip_surface_disc_errors", ignore_slip_surface_disc_errors);
            xAnalysisSettings.Item("is_bishop", is_bishop);
            xAnalysisSettings.Item("is_corpeng1", is_corpeng1);
            xAnalysisSettings.Item("is_corpeng2", is_corpeng2);
            xAnalysisSettings.Item("is_gle", is_gle);
            xAnalysisSettings.Item("is_janbu", is_janbu);
            xAnalysisSettings.Item("is_lowe", is_lowe);
            xAnalysisSettings.Item("is_ordinary", is_ordinary);
            xAnalysisSettings.Item("is_spencer", is_spencer);
            // The output blocks become nested elements named min_data_output and max_data_output,
            // the names fromXML checks for before loading each block.
            xAnalysisSettings.Add(min_data_output.toXML(new XObjectElement("min_data_output", typeof(DataOutputSettings)), xDoc));
            xAnalysisSettings.Add(max_data_output.toXML(new XObjectElement("max_data_output", typeof(DataOutputSettings)), xDoc));
            // Returns the same element it was given, now filled, so a caller can add it straight
            // to a parent node.
            return xAnalysisSettings;
        }
        #endregion

        #region Properties

        public Units Units { get; protected set; }
        /// <summary>
        /// Defaults to (0, 0, -1), pointing down the z axis. Only the direction is stored; the
        /// magnitude comes from GravityMagnitude.
        /// </summary>
        public Vector3D GravityDirection { get; protected set; }

        /// <summary>
        /// Picks standard gravity by unit system: 9.80665 when Units.IsMetric is true, otherwise
        /// 32.174. Units must be non-null when this is called.
        /// </summary>
        public double GravityMagnitude()
        {
            if (!Units.IsMetric)
                return 32.174;            //converted to ft/s2 from a gravitational acceleration of 9.80665 m/s2
            else
                return 9.80665;
        }

        /// <summary>
        /// Default 0.005, set by the Units constructor.
        /// </summary>
        private double _tolerance;
        /// <summary>
        /// Stores the value and notifies only on an actual change, the pattern most properties
        /// below share, so assigning the current value is silent. With doubles, assigning NaN
        /// always counts as a change, because NaN never equals itself.
        /// </summary>
        public double Tolerance
        {
            get
            {
                return _tolerance;
            }
            set
            {
                if (value != _tolerance)
                {
                    _tolerance = value;
                    this.RaisePropertyChanged("Tolerance");
                }
            }
        }


        /// <summary>
        /// Defaults to HALF_SINE. It round-trips through files by its file label.
        /// </summary>
        private IntersliceFunctionNames _intersliceFunctionType;
        public IntersliceFunctionNames intersliceFunctionType
        {
            get
            {
                return _intersliceFunctionType;
            }
            set
            {
                if (value != _intersliceFunctionType)
                {
                    _intersliceFunctionType = value;
                    this.RaisePropertyChanged("intersliceFunctionType");
                }
            }
        }

        private IntersliceForceFunction _intersliceFunction;
        public IntersliceForceFunction intersliceFunction
        {
            get
            {
                return _intersliceFunction;
            }
            set
            {
                // Casting both sides to object forces a reference comparison. Only a different
                // instance counts as a change, so editing the current instance in place raises
                // nothing here.
                if ((object)value != (object)_intersliceFunction)
                {
                    _intersliceFunction = value;
                    this.RaisePropertyChanged("intersliceFunction");
                }
            }
        }

        /// <summary>
        /// Default 50, set by the Units constructor through the property.
        /// </summary>
        private int _NumColumns;
        /// <summary>
        /// Number of columns
        /// </summary>
        public int NumColumns
        {
            get
            {
                return _NumColumns;
            }
            set
            {
                if (value != _NumColumns)
                {
                    _NumColumns = value;
                    this.RaisePropertyChanged("NumColumns");
                }
            }
        }

        /// <summary>
        /// Default 75, set by the Units constructor through the property.
        /// </summary>
        private int _MaxIterations;
        /// <summary>
        /// Maximum number of iterations for FS accuracy
        /// </summary>
        public int MaxIterations
        {
            get
            {
                return _MaxIterations;
            }
            set
            {
                if (value != _MaxIterations)
                {
                    _MaxIterations = value;
                    this.RaisePropertyChanged("MaxIterations");
                }
            }
        }
        #region Analysis methods choose

        /// <summary>
        /// All eight method flags follow the change-only pattern, and GetInUseAnalysisTypes reads
        /// them to build its list. In a new object Bishop and Janbu start true and the others
        /// false.
        /// </summary>
        private bool _is_spencer;
        /// <summary>
        /// Analysis method, Spencer, TRUE or FALSE
        /// </summary>
        public bool is_spencer
        {
            get { return _is_spencer; }
            set { if (value != _is_spencer)
                {
                    _is_spencer = value;
                    this.RaisePropertyChanged("is_spencer");
                } }
        }
        private bool _is_bishop;
        /// <summary>
        /// Analysis method, Bishop Simplified, TRUE or FALSE
        /// </summary>
        public bool is_bishop
        {
            get { return _is_bishop; }
            set { if (value != _is_bishop)
                {
                    _is_bishop = value;
                    this.RaisePropertyChanged("is_bishop");
                } }
        }
        private bool _is_corpeng1;
        /// <summary>
        /// Analysis method, Corp of Eng No 1, TRUE or FALSE
        /// </summary>
        public bool is_corpeng1
        {
            get { return _is_corpeng1; }
            set { if (value != _is_corpeng1)
                {
                    _is_corpeng1 = value;
                    this.RaisePropertyChanged("is_corpeng1");
                } }
        }
        private bool _is_corpeng2;
        /// <summary>
        /// Analysis method, Corp of Eng No 2, TRUE or FALSE
        /// </summary>
        public bool is_corpeng2
        {
            get { return _is_corpeng2; }
            set { if (value != _is_corpeng2)
                {
                    _is_corpeng2 = value;
                    this.RaisePropertyChanged("is_corpeng2");
                } }
        }
        private bool _is_gle;
        /// <summary>
        /// Analysis method, GLE/Morgenstern-Price, TRUE or FALSE
        /// </summary>
        public bool is_gle
        {
            get { return _is_gle; }
            set { if (value != _is_gle)
                {
                    _is_gle = value;
                    this.RaisePropertyChanged("is_gle");
                } }
        }
        private bool _is_janbu;
        /// <summary>
        /// Analysis method, Janbu Simplified, TRUE or FALSE
        /// </summary>
        public bool is_janbu
        {
            get { return _is_janbu; }
            set { if (value != _is_janbu)
                {
                    _is_janbu = value;
                    this.RaisePropertyChanged("is_janbu");
                } }
        }
        private bool _is_lowe;
        /// <summary>
        /// Analysis method, Lowe-Karafiath, TRUE or FALSE
        /// </summary>
        public bool is_lowe
        {
            get { return _is_lowe; }
            set { if (value != _is_lowe)
                {
                    _is_lowe = value;
                    this.RaisePropertyChanged("is_lowe");
                } }
        }
        private bool _is_ordinary;
        /// <summary>
        /// Analysis method, Ordinary/Fellenius, TRUE or FALSE
        /// </summary>
        public bool is_ordinary
        {
            get { return _is_ordinary; }
            set { if (value != _is_ordinary)
                {
                    _is_ordinary = value;
                    this.RaisePropertyChanged("is_ordinary");
                } }
        }

        /// <summary>
        /// The analysis type list for selecting the right analysis type to use
        /// this setting uses the default minimum output settings, the max output settings aren't used at all
        /// </summary>
        /// <returns></returns>
        public List<SlideAnalysisTypes> GetInUseAnalysisTypes()
        { 
            // The list order is fixed by the checks below (Bishop, GLE, Janbu, Spencer, the two
            // Corp of Eng methods, Ordinary, Lowe), not by the order the properties are declared.
            // With the constructor defaults the result is [Bishop_Simplified, Janbu_Simplified];
            // with every flag off it is an empty list, not null. A new list is built on each call,
            // so a caller may change it freely.
            List<SlideAnalysisTypes> type_list = new List<SlideAnalysisTypes>();

            if (is_bishop)
                type_list.Add(SlideAnalysisTypes.Bishop_Simplified);
            if (is_gle)
                type_list.Add(SlideAnalysisTypes.Gle_Morgenstern_Price);
            if (is_janbu)
                type_list.Add(SlideAnalysisTypes.Janbu_Simplified);
            if (is_spencer)
                type_list.Add(SlideAnalysisTypes.Spencer);
            if (is_corpeng1)
                type_list.Add(SlideAnalysisTypes.Corp_of_Eng1);
            if (is_corpeng2)
                type_list.Add(SlideAnalysisTypes.Corp_of_Eng2);
            if (is_ordinary)
                type_list.Add(SlideAnalysisTypes.Ordinary_Fellenius);
            if (is_lowe)
                type_list.Add(SlideAnalysisTypes.Lowe_Karafiath);
            return type_list;
        }
        #endregion
        #region Flag and Value settings
        /// <summary>
        /// Flag and value pairs follow: the is_ flag switches a constraint on and the paired value
        /// holds its limit. Both are saved separately, so a limit keeps its value while its flag is
        /// off. This flag starts true.
        /// </summary>
        private bool _is_max_columns_with_base_tension;
        /// <summary>
        /// simple solution constraint that no more than this number of columns have tension at the base, TRUE or FALSE
        /// </summary>
        public bool is_max_columns_with_base_tension
        {
            get { return _is_max_columns_with_base_tension; }
            set { if (value != _is_max_columns_with_base_tension)
                {
                    _is_max_columns_with_base_tension = value;
                    this.RaisePropertyChanged("is_max_columns_with_base_tension");
                } }
        }
        /// <summary>
        /// Stored as a percent, default 25.
        /// </summary>
        private double _max_columns_with_base_tension_percent;
        /// <summary>
        /// maximum percent of columns with tension at the base allowed before the analysis of that slip surface is cut short
        /// </summary>
        public double max_columns_with_base_tension_percent
        {
            get { return _max_columns_with_base_tension_percent; }
            set { if (value != _max_columns_with_base_tension_percent)
                {
                    _max_columns_with_base_tension_percent = value;
                    this.RaisePropertyChanged("max_columns_with_base_tension_percent");
                } }
        }
        /// <summary>
        /// Starts false in a new object.
        /// </summary>
        private bool _is_zero_shear_when_base_tension;
        /// <summary>
        /// constraint for when base tension occurs as a result of the analysis, such that the inter-slice shear is zero, TRUE or FALSE
        /// </summary>
        public bool is_zero_shear_when_base_tension
        {
            get { return _is_zero_shear_when_base_tension; }
            set { if(value != _is_zero_shear_when_base_tension)
                {
                    _is_zero_shear_when_base_tension = value;
                    this.RaisePropertyChanged("is_zero_shear_when_base_tension");
                } }
        }
        /// <summary>
        /// Starts true, with max_base_angle 80.
        /// </summary>
        private bool _is_max_base_angle;
        /// <summary>
        /// an optional simple constraint that no base of a column can have an angle greater than this maximum, TRUE or FALSE
        /// </summary>
        public bool is_max_base_angle
        {
            get { return _is_max_base_angle; }
            set { if (value != _is_max_base_angle)
                {
                    _is_max_base_angle = value;
                    this.RaisePropertyChanged("is_max_base_angle");
                } }
        }
        /// <summary>
        /// Default 80, written straight to the field by the Units constructor.
        /// </summary>
        private double _max_base_angle;
        /// <summary>
        /// The maximum base angle allowed
        /// </summary>
        public double max_base_angle
        {
            get { return _max_base_angle; }
            set { if (value != _max_base_angle)
                {
                    _max_base_angle = value;
                    this.RaisePropertyChanged("max_base_angle");
                } }
        }
        /// <summary>
        /// Starts true, with min_lambda -0.1.
        /// </summary>
        private bool _is_min_lambda;
        /// <summary>
        /// The setting that constraints the solution such that lambda will not be below the minimum specified
        /// </summary>
        public bool is_min_lambda
        {
            get { return _is_min_lambda; }
            set { if (value != _is_min_lambda)
                {
                    _is_min_lambda = value;
                    this.RaisePropertyChanged("is_min_lambda");
                } }
        }
        /// <summary>
        /// Default -0.1, so a new object bounds lambda to the range -0.1 to 6 with both flags on.
        /// </summary>
        private double _min_lambda;
        /// <summary>
        /// The minimum lambda to optimize FS to.
        /// </summary>
        public double min_lambda
        {
            get { return _min_lambda; }
            set { if (value != _min_lambda)
                {
                    _min_lambda = value;
                    this.RaisePropertyChanged("min_lambda");
                } }
        }
        /// <summary>
        /// Starts true, with max_lambda 6.
        /// </summary>
        private bool _is_max_lambda;
        /// <summary>
        /// The setting that constraints the solution such that the lambda will not exceed the maximum lambda specified
        /// </summary>
        public bool is_max_lambda
        {
            get { return _is_max_lambda; }
            set { if (value != _is_max_lambda)
                {
                    _is_max_lambda = value;
                    this.RaisePropertyChanged("is_max_lambda");
                } }
        }
        /// <summary>
        /// Default 6.
        /// </summary>
        private double _max_lambda;
        /// <summary>
        /// The maximum lambda the FS can be optimized with
        /// </summary>
        public double max_lambda
        {
            get { return _max_lambda; }
            set { if (value != _max_lambda)
                {
                    _max_lambda = value;
                    this.RaisePropertyChanged("max_lambda");
                } }
        }
        /// <summary>
        /// Starts false, so the minimum FS bound is stored but off by default.
        /// </summary>
        private bool _is_min_iteration_FS;
        /// <summary>
        /// The constraint that limits the FS from ever going below this specified minimum.
        /// </summary>
        public bool is_min_iteration_FS
        {
            get { return _is_min_iteration_FS; }
            set { if (value != _is_min_iteration_FS)
                {
                    _is_min_iteration_FS = value;
                    this.RaisePropertyChanged("is_min_iteration_FS");
                } }
        }
        /// <summary>
        /// Default 0.1.
        /// </summary>
        private double _min_iteration_FS;
        /// <summary>
        /// The minimum FS, see is_min_iteration_FS
        /// </summary>
        public double min_iteration_FS
        {
            get { return _min_iteration_FS; }
            set { if (value != _min_iteration_FS)
                {
                    _min_iteration_FS = value;
                    this.RaisePropertyChanged("min_iteration_FS");
                } }
        }
        /// <summary>
        /// Starts false, so the maximum FS bound is stored but off by default.
        /// </summary>
        private bool _is_max_iteration_FS;
        /// <summary>
        /// The constraint that limits the FS from ever exceeding this maximum.  Used a lot to minimize computations for slip surfaces that are guaranteed to always exceed a certain value.
        /// </summary>
        public bool is_max_iteration_FS
        {
            get { return _is_max_iteration_FS; }
            set { if (value != _is_max_iteration_FS)
                {
                    _is_max_iteration_FS = value;
                    this.RaisePropertyChanged("is_max_iteration_FS");
                } }
        }
        /// <summary>
        /// Default 0.5, which is below the default init_trial_FS of 3.
        /// </summary>
        private double _max_iteration_FS;
        /// <summary>
        /// The maximum FS constraint, see is_max_iteration_FS
        /// </summary>
        public double max_iteration_FS
        {
            get { return _max_iteration_FS; }
            set { if (value != _max_iteration_FS)
                {
                    _max_iteration_FS = value;
                    this.RaisePropertyChanged("max_iteration_FS");
                } }
        }
        /// <summary>
        /// Default 3.
        /// </summary>
        private double _init_trial_FS;
        /// <summary>
        /// the initial FS estimate used for testing convergence, also used to complete the analysis by providing an increment for the next trial FS.
        /// </summary>
        public double init_trial_FS
        {
            get { return _init_trial_FS; }
            set { if (value != _init_trial_FS)
                {
                    _init_trial_FS = value;
                    this.RaisePropertyChanged("init_trial_FS");
                } }
        }
        /// <summary>
        /// Starts false; the two points below define the symmetry line.
        /// </summary>
        private bool _is_symmetric_model;
        /// <summary>
        /// TRUE if the model has symmetry about the 2 points specified below, this cuts the number of analyses in half for this slip surface
        /// </summary>
        public bool is_symmetric_model
        {
            get { return _is_symmetric_model; }
            set { if (value != _is_symmetric_model)
                {
                    _is_symmetric_model = value;
                    this.RaisePropertyChanged("is_symmetric_model");
                } }
        }
        /// <summary>
        /// Both points start at the origin, and two equal points give no line until at least one is
        /// moved. copyFrom rebuilds them as new objects, while fromXML reads them through Item with
        /// the current points as fallback.
        /// </summary>
        private Point3D _symmetry_point1;
        /// <summary>
        /// The first point in the symmetry_line
        /// </summary>
        public Point3D symmetry_point1
        {
            get { return _symmetry_point1; }
            set { if (value != _symmetry_point1)
                {
                    _symmetry_point1 = value;
                    this.RaisePropertyChanged("symmetry_point1");
                } }
        }
        private Point3D _symmetry_point2;
        /// <summary>
        /// The second point in the symmetry line
        /// </summary>
        public Point3D symmetry_point2
        {
            get { return _symmetry_point2; }
            set { if (value != _symmetry_point2)
                {
                    _symmetry_point2 = value;
                    this.RaisePropertyChanged("symmetry_point2");
                } }
        }

        /// <summary>
        /// Boolean view of discretizer_algorithm with no field of its own: true means VERSION_TWO
        /// and false means VERSION_ONE. It is not saved itself; only the enum is written to files.
        /// </summary>
        public bool is_enhanced_discretizer_algorithm
        {
            get { return (discretizer_algorithm == eDiscretizerAlgorithmOption.VERSION_TWO); }
            set { discretizer_algorithm = (value) ? eDiscretizerAlgorithmOption.VERSION_TWO : eDiscretizerAlgorithmOption.VERSION_ONE; }
        }

        private eDiscretizerAlgorithmOption _discretizer_algorithm;
        public eDiscretizerAlgorithmOption discretizer_algorithm
        {
            get { return _discretizer_algorithm; }
            set {
                if(_discretizer_algorithm != value)
                {
                    _discretizer_algorithm = value;
                    RaisePropertyChanged("discretizer_algorithm");
                    // The second notification keeps anything bound to
                    // is_enhanced_discretizer_algorithm in step. That property only forwards to
                    // this setter and raises nothing of its own.
                    RaisePropertyChanged("is_enhanced_discretizer_algorithm");
                }
            }
        }

        /// <summary>
        /// Set true by the Units constructor; fromXML falls back to false when the element is
        /// missing.
        /// </summary>
        private bool _is_enhanced_search_formulation;
        public bool is_enhanced_search_formulation
        {
            get { return _is_enhanced_search_formulation; }
            set
            { 
                if(_is_enhanced_search_formulation != value)
                {
                    _is_enhanced_search_formulation = value;
                    RaisePropertyChanged("is_enhanced_search_formulation");
                }
            }
        }

        /// <summary>
        /// Starts true through its initializer, which the Units constructor leaves as is; fromXML
        /// falls back to false.
        /// </summary>
        private bool _is_strict_slip_surface_filtering = true;
        public bool is_strict_slip_surface_filtering
        {
            get { return _is_strict_slip_surface_filtering; }
            set
            {
                if (_is_strict_slip_surface_filtering != value)
                {
                    _is_strict_slip_surface_filtering = value;
                    RaisePropertyChanged("is_strict_slip_surface_filtering");
                }
            }
        }

        /// <summary>
        /// Starts true through its initializer, like strict filtering; fromXML also falls back to
        /// false for it.
        /// </summary>
        private bool _is_improved_weak_layer_handling = true;
        public bool is_improved_weak_layer_handling
        {
            get { return _is_improved_weak_layer_handling; }
            set
            {
                if (_is_improved_weak_layer_handling != value)
                {
                    _is_improved_weak_layer_handling = value;
                    RaisePropertyChanged("is_improved_weak_layer_handling"); 
                }
            }
        }

        /// <summary>
        /// Default 270, with is_failure_direction_trend off.
        /// </summary>
        private double _failure_direction_trend;
        public double failure_direction_trend
        {
            get { return _failure_direction_trend; }
            set { if (value != _failure_direction_trend)
                {
                    _failure_direction_trend = value;
                    RaisePropertyChanged("failure_direction_trend");
                } }
        }

        /// <summary>
        /// Starts false in a new object.
        /// </summary>
        private bool _is_failure_direction_trend;
        public bool is_failure_direction_trend
        {
            get { return _is_failure_direction_trend; }
            set { if (value != _is_failure_direction_trend)
                {
                    _is_failure_direction_trend = value;
                    RaisePropertyChanged("is_failure_direction_trend");
                } }
        }
        /// <summary>
        /// Default 270, with is_force_failure_direction_trend off. This is a separate pair from
        /// failure_direction_trend, each with its own flag and file element.
        /// </summary>
        private double _force_failure_direction_trend;
        public double force_failure_direction_trend
        {
            get { return _force_failure_direction_trend; }
            set
            {
                if (value != _force_failure_direction_trend)
                {
                    _force_failure_direction_trend = value;
                    RaisePropertyChanged("force_failure_direction_trend");
                }
            }
        }

        /// <summary>
        /// Starts false in a new object.
        /// </summary>
        private bool _is_force_failure_direction_trend;
        public bool is_force_failure_direction_trend
        {
            get { return _is_force_failure_direction_trend; }
            set
            {
                if (value != _is_force_failure_direction_trend)
                {
                    _is_force_failure_direction_trend = value;
                    RaisePropertyChanged("is_force_failure_direction_trend");
                }
            }
        }

        /// <summary>
        /// Starts true in a new object but falls back to false when absent from a file.
        /// </summary>
        private bool _is_translate_to_origin_precision;
        public bool is_translate_to_origin_precision
        {
            get { return _is_translate_to_origin_precision; }
            set
            {
                if (value != _is_translate_to_origin_precision)
                {
                    _is_translate_to_origin_precision = value;
                    RaisePropertyChanged("is_translate_to_origin_precision");
                }
            }
        }

        /// <summary>
        /// Starts false, and fromXML also falls back to false.
        /// </summary>
        private bool _ignore_slip_surface_disc_errors = false;
        public bool ignore_slip_surface_disc_errors
        {
            get { return _ignore_slip_surface_disc_errors; }
            set
            {
                if (value != _ignore_slip_surface_disc_errors)
                {
                    _ignore_slip_surface_disc_errors = value;
                    RaisePropertyChanged("ignore_slip_surface_disc_errors");
                }
            }
        }
        #endregion
        /// <summary>
        /// output setting for saving slip surfaces with FS below the given value
        /// </summary>
        public DataOutputSettings min_data_output { get; protected set; }
        /// <summary>
        /// In Slide2 none of this is used, but at one time you could have min and max settings for output data
        /// </summary>
        public DataOutputSettings max_data_output { get; protected set; }

        #endregion
        /// <summary>
        /// Builds the default settings. Many values are written straight to backing fields, so they
        /// raise no notifications. Others go through setters, which notify only where the default
        /// differs from the field's initial value: is_bishop = true notifies, but is_corpeng1 =
        /// false does not.
        /// </summary>
        public AnalysisSettings(Units units)
        {
            // The given Units object is kept, not copied, so changes made to it elsewhere show
            // through here.
            Units = units;
            GravityDirection = new Vector3D(0, 0, -1);
            // Defaults
            intersliceFunctionType = IntersliceFunctionNames.HALF_SINE;
            // A new IntersliceForceFunction is created for this instance; objects built from it
            // through copyFrom share this same instance.
            intersliceFunction = new IntersliceForceFunction();
            MaxIterations = 75;
            NumColumns = 50;
            Tolerance = .005;
            _is_max_columns_with_base_tension = true;
            _max_columns_with_base_tension_percent = 25;
            _is_zero_shear_when_base_tension = false;
            _is_max_base_angle = true;
            _max_base_angle = 80;
            _is_min_lambda = true;
            _min_lambda = -.1;
            _is_max_lambda = true;
            _max_lambda = 6;
            _is_min_iteration_FS = false;
            _min_iteration_FS = .1;
            _is_max_iteration_FS = false;
            _max_iteration_FS = .5;
            _init_trial_FS = 3;
            _is_symmetric_model = false;
            _symmetry_point1 = new Point3D(0, 0, 0);
            _symmetry_point2 = new Point3D(0, 0, 0);
            _discretizer_algorithm = eDiscretizerAlgorithmOption.VERSION_TWO;
            _is_enhanced_search_formulation = true;
            _is_failure_direction_trend = false;
            _failure_direction_trend = 270;
            _is_force_failure_direction_trend = false;
            _force_failure_direction_trend = 270;
            _is_translate_to_origin_precision = true;
            _ignore_slip_surface_disc_errors = false;
            is_bishop = true;
            is_corpeng1 = false;
            is_corpeng2 = false;
            is_gle = false;
            is_janbu = true;
            is_lowe = false;
            is_ordinary = false;
            is_spencer = false;
            // This is the block in use. It turns output on with no FS cutoff and no lowest-count
            // limit, and keeps converged surfaces only.
            min_data_output = new DataOutputSettings();
            min_data_output.output_data = true;
            min_data_output.only_FS_below = false;
            min_data_output.FS_below = 5;
            min_data_output.only_lowest = false;
            min_data_output.num_lowest = 200;
            min_data_output.converged_only = true;
            // unused
            max_data_output = new DataOutputSettings();
            // Output is off here, though only_FS_below is on with FS_below 5, the opposite of the
            // min block's FS filter setting.
            max_data_output.output_data = false;
            max_data_output.only_FS_below = true;
            max_data_output.FS_below = 5;
            max_data_output.only_lowest = false;
            max_data_output.num_lowest = 200;
            max_data_output.converged_only = true;
        }
    }

    /// <summary>
    /// Object which describes the type of data output during analysis
    /// </summary>
    public class DataOutputSettings : PropertyChangedRaiser, IXMLConvertible
    {
        /// <summary>
        /// Same defaults as min_data_output in AnalysisSettings, except output_data, which starts
        /// false here.
        /// </summary>
        public DataOutputSettings()
        {
            _output_data = false;
            _only_FS_below = false;
            _FS_below = 5;
            _only_lowest = false;
            _num_lowest = 200;
            _converged_only = true;
        }
        /// <summary>
        /// Loads into the backing fields directly, so no change notifications fire. Each missing
        /// element keeps its current value. output_data is read from the key "output", not its
        /// property name.
        /// </summary>
        public void fromXML(XObjectElement xAnalysisSettings, XDocumentWithMetadata xDoc)
        {
            _output_data = xAnalysisSettings.Item("output", _output_data);
            _only_FS_below = xAnalysisSettings.Item("only_FS_below", _only_FS_below);
            _FS_below = xAnalysisSettings.Item("FS_below", _FS_below);
            _only_lowest = xAnalysisSettings.Item("only_lowest", _only_lowest);
            _num_lowest = xAnalysisSettings.Item("num_lowest", _num_lowest);
            _converged_only = xAnalysisSettings.Item("converged_only", _converged_only);
        }
        /// <summary>
        /// Writes the same six keys fromXML reads, including "output" for output_data, and returns
        /// the element it was given.
        /// </summary>
        public XObjectElement toXML(XObjectElement xAnalysisSettings, XDocumentWithMetadata xDoc)
        {
            xAnalysisSettings.Item("output", _output_data);
            xAnalysisSettings.Item("only_FS_below", _only_FS_below);
            xAnalysisSettings.Item("FS_below", _FS_below);
            xAnalysisSettings.Item("only_lowest", _only_lowest);
            xAnalysisSettings.Item("num_lowest", _num_lowest);
            xAnalysisSettings.Item("converged_only", _converged_only);
            return xAnalysisSettings;
        }


        /// <summary>
        /// Saved under the file key "output". It defaults to false, but AnalysisSettings turns it
        /// on for min_data_output.
        /// </summary>
        private bool _output_data;
        /// <summary>
        /// flag to indicate whether or not to output data at all
        /// </summary>
        public bool output_data
        {
            get
            {
                return _output_data;
            }
            set
            {
                if (value != _output_data)
                {
                    _output_data = value;
                    this.RaisePropertyChanged("output_data");
                }
            }
        }

        /// <summary>
        /// Defaults to true in both blocks that AnalysisSettings creates.
        /// </summary>
        private bool _converged_only;
        /// <summary>
        /// flag to output only converged FS slip surfaces
        /// </summary>
        public bool converged_only
        {
            get
            {
                return _converged_only;
            }
            set
            {
                if (value != _converged_only)
                {
                    _converged_only = value;
                    this.RaisePropertyChanged("converged_only");
                }
            }
        }

        /// <summary>
        /// Switches FS_below on as a cutoff. FS_below keeps its value while this flag is off, since
        /// both are saved separately.
        /// </summary>
        private bool _only_FS_below;
        /// <summary>
        /// flag to output only FS values below the given value.
        /// </summary>
        public bool only_FS_below
        {
            get
            {
                return _only_FS_below;
            }
            set
            {
                if (value != _only_FS_below)
                {
                    _only_FS_below = value;
                    this.RaisePropertyChanged("only_FS_below");
                }
            }
        }
        /// <summary>
        /// Default 5.
        /// </summary>
        private double _FS_below;
        /// <summary>
        /// The value below which slip surface data will be output at all.  This is a lot like the 'tolerance' setting
        /// </summary>
        public double FS_below
        {
            get
            {
                return _FS_below;
            }
            set
            {
                if (value != _FS_below)
                {
                    _FS_below = value;
                    this.RaisePropertyChanged("FS_below");
                }
            }
        }

        /// <summary>
        /// Pairs with num_lowest, which keeps its value while this flag is off.
        /// </summary>
        private bool _only_lowest;
        /// <summary>
        /// flag to output only the lowest number, linked with num_lowest
        /// </summary>
        public bool only_lowest
        {
            get
            {
                return _only_lowest;
            }
            set
            {
                if (value != _only_lowest)
                {
                    _only_lowest = value;
                    this.RaisePropertyChanged("only_lowest");
                }
            }
        }
        /// <summary>
        /// Default 200. It is saved as an integer under the key "num_lowest".
        /// </summary>
        private int _num_lowest;
        /// <summary>
        /// A number to specify the number of lowest FS slip surface data to store in a list for later output
        /// </summary>
        public int num_lowest
        {
            get
            {
                return _num_lowest;
            }
            set
            {
                if (value != _num_lowest)
                {
                    _num_lowest = value;
                    this.RaisePropertyChanged("num_lowest");
                }
            }
        }
    }

}
