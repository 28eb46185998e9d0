/*
 * Wraps the results of one slip surface as a named, coloured property item so its factor of
 * safety, rotation centre, volume, weight, sliding trend and force and moment components can be
 * shown and searched. Each value property reads straight through to the held SurfaceResults
 * object, so replacing it through SurfaceResult changes every value at once and raises one change
 * notice. buildTree then chooses which of those properties appear, based on the analysis method
 * and on which force and moment vectors are non-zero. SurfaceResultRanges is a separate holder for
 * a selected data type and a contour range per data type.
 */
using static Slide3.Results;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using RFC;
using System.Windows.Media;
using devDept.Geometry;
using GeneralLib;

namespace Slide3
{
    /// <summary>
    /// Holds the analysis data type currently selected, starting at COLUMN_VOLUME, together with a
    /// contour range for each data type.
    /// </summary>
    public class SurfaceResultRanges
    {
        public AnalysisDataType SelectedDataType;      
        private Dictionary<AnalysisDataType, ContourRange> _surfaceResultContourRange;

        public SurfaceResultRanges()
        {
            SelectedDataType = AnalysisDataType.COLUMN_VOLUME;
            _surfaceResultContourRange = new Dictionary<AnalysisDataType, ContourRange>();
        }

        /// <summary>
        /// A read-only view over the private dictionary, which starts empty; callers can look up
        /// ranges through it but cannot add or replace entries.
        /// </summary>
        public IReadOnlyDictionary<AnalysisDataType, ContourRange> SurfaceResultContourRange => _surfaceResultContourRange;
    }


    public class SurfaceResultsData : PropertyData, IRFCProperty
    {
        /// <summary>
        /// Serves as both the property type handed to the base and the value GetName returns, so
        /// every instance gets the same FileLabel.
        /// </summary>
        public const string SLIDE_RESULT_DATA_STRING = "Result";
        /// <summary>
        /// The copy constructor and Clone share this object rather than copying it; every value
        /// property below dereferences it, so it must be non-null before any of them is read.
        /// </summary>
        private SurfaceResults _surface_results;
        /// <summary>
        /// Set only in the constructors; buildTree reads it to decide whether the lambda rows are
        /// shown.
        /// </summary>
        private AnalysisMethod _method;
        /// <summary>
        /// Passes an empty name and opaque black to the base, then overwrites Name with the fixed
        /// result label and starts with a fresh SurfaceResults and BISHOP as the method.
        /// </summary>
        public SurfaceResultsData()
            : base("", System.Windows.Media.Color.FromArgb(255, 0, 0, 0), SurfaceResultsData.SLIDE_RESULT_DATA_STRING, null)
        {
            FileLabel = GetName();
            _surface_results = new SurfaceResults();
            Name = GetName();
            _method = AnalysisMethod.BISHOP;
        }

        /// <summary>
        /// Unlike the default constructor this keeps the given name and stores the caller's results
        /// object as it is, including null.
        /// </summary>
        public SurfaceResultsData(String name, System.Windows.Media.Color color, SurfaceResults surf_results, AnalysisMethod method) :
            base(name, color, SurfaceResultsData.SLIDE_RESULT_DATA_STRING, null)
        {
            FileLabel = GetName();
            _surface_results = surf_results;
            _method = method;
        }

        /// <summary>
        /// The copy keeps name, colour and property type, and shares the surface results and
        /// method of the source.
        /// </summary>
        public SurfaceResultsData(SurfaceResultsData w)
            : base(w.Name, w.Colour, w.PropertyType, null)
        {
            // Name, colour and property type come from the source, but FileLabel is set again to
            // the fixed label rather than read from the source.
            FileLabel = GetName();
            _surface_results = w._surface_results;
            _method = w._method;
        }
        public override string GetContextIndependentIconPath()
        {
            // A fixed icon path, the same for every instance.
            return "/Slide3/Icons/results/results.ico";
        }

        public override void copyProperties(PropertyData other)
        {
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone shares the surface results and method.
        /// </summary>
        public override object Clone()
        {
            return new SurfaceResultsData(this);
        }

        public static string GetName()
        {
            return SLIDE_RESULT_DATA_STRING;
        }

        /// <summary>
        /// Setting replaces the whole results object and raises a change notice named
        /// SurfaceResult; the value properties raise none of their own, since they read through to
        /// this object.
        /// </summary>
        public SurfaceResults SurfaceResult
        {
            set
            {
                _surface_results = value;
                RaisePropertyChanged("SurfaceResult");
            }
            get
            {
                return _surface_results;
            }
        }

        /// <summary>
        /// Read-only, so the method of an existing instance cannot change; only a constructor sets
        /// it.
        /// </summary>
        public AnalysisMethod Method
        {
            get => _method;
        }

        /// <summary>
        /// Each value property carries SearchableProperty and DisplayProperty, and the last
        /// DisplayProperty argument repeats the property name, which is the same text buildTree
        /// uses as the node name.
        /// </summary>
        [SearchableProperty(true, true), DisplayProperty("Factor of Safety", "fos")]
        public double fos
        {
            get { return _surface_results.fos; }
        }

        [SearchableProperty(true, true), DisplayProperty("Center of Rotation", "RotationCenter")]
        public Point3D RotationCenter
        {
            get { return _surface_results.RotationCenter; }
        }

        /// <summary>
        /// Volume and weight are declared with the range [0,inf) and a unit type, whereas the force
        /// and moment components below use (-inf,inf).
        /// </summary>
        [SearchableProperty(true, true), DisplayProperty("Total Volume", "[0,inf)", RFC.Unit.UnitType.VOLUME, "TotalVolume")]
        public double TotalVolume
        {
            get { return _surface_results.surf_metrics.total_volume; }
        }

        [SearchableProperty(true, true), DisplayProperty("Total Weight", "[0,inf)", RFC.Unit.UnitType.WEIGHT, "TotalWeight")]
        public double TotalWeight
        {
            get { return _surface_results.surf_metrics.total_weight; }
        }

        /// <summary>
        /// The getter works for any method, but buildTree adds lambdax and lambday only for GLE and
        /// SPENCER.
        /// </summary>
        [SearchableProperty(true, true), DisplayProperty("LambdaX", "lambdax")]
        public double lambdax
        {
            get { return _surface_results.lambdax; }
        }

        [SearchableProperty(true, true), DisplayProperty("LambdaY", "lambday")]
        public double lambday
        {
            get { return _surface_results.lambday; }
        }

        /// <summary>
        /// Returned as text rather than a number, so it is searched and shown as a formatted
        /// string.
        /// </summary>
        [SearchableProperty(true, true), DisplayProperty("Sliding Direction Trend (deg)", "trend")]
        public string trend
        {
            get {
                // aprime is treated as radians, turned into degrees and shifted by 180, so despite
                // its name angle_rad holds degrees; for example aprime = π/2 gives 90 + 180 = 270.
                double angle_rad = _surface_results.aprime * 180 / Math.PI + 180; //The center of coordinate is at (0,0). +180 makes it a upper-left shift.
                // Only one 360 is taken off and exactly 360 is kept; for aprime in (-π, π] the
                // angle already lies in (0, 360] and this step changes nothing.
                angle_rad = angle_rad > 360 ? (angle_rad - 360) : angle_rad; //if greater than 360, make it within the range of 0 to 360
                // Continuing the example, 90 - 270 = -180.
                double trend_val = 90 - angle_rad; //Convert it to trend values in geology
                // A negative trend gets one 360 added, so -180 becomes 180; with aprime = π the
                // angle is 360, 90 - 360 = -270, then 90. For aprime in (-π, π] the result lies in
                // [0, 360).
                if (trend_val < 0)
                {
                    trend_val += 360;
                }
                // Without a format provider String.Format uses the current culture, so the decimal
                // separator follows the machine's settings, for example "180.0" or "180,0".
                return String.Format("{0:F1}", trend_val); //1-decimal place
            }
        }

        /// <summary>
        /// Each force and moment pair below reads one component of a 2D vector from the results;
        /// buildTree shows a pair only when its vector is non-zero.
        /// </summary>
        [SearchableProperty(true, true), DisplayProperty("Total Resisting Force in X", "(-inf,inf)", RFC.Unit.UnitType.FORCE, "TotalResistForceX")]
        public double TotalResistForceX
        {
            get { return _surface_results.total_resist_force.X; }
        }

        [SearchableProperty(true, true), DisplayProperty("Total Resisting Force in Y", "(-inf,inf)", RFC.Unit.UnitType.FORCE, "TotalResistForceY")]
        public double TotalResistForceY
        {
            get { return _surface_results.total_resist_force.Y; }
        }

        [SearchableProperty(true, true), DisplayProperty("Total Resisting Moment About X Axis", "(-inf,inf)", RFC.Unit.UnitType.MOMENT, "TotalResistMomentX")]
        public double TotalResistMomentX
        {
            get { return _surface_results.total_resist_moment.X; }
        }

        [SearchableProperty(true, true), DisplayProperty("Total Resisting Moment About Y Axis", "(-inf,inf)", RFC.Unit.UnitType.MOMENT, "TotalResistMomentY")]
        public double TotalResistMomentY
        {
            get { return _surface_results.total_resist_moment.Y; }
        }

        [SearchableProperty(true, true), DisplayProperty("Total Driving Force in X", "(-inf,inf)", RFC.Unit.UnitType.FORCE, "TotalDrivingForceX")]
        public double TotalDrivingForceX
        {
            get { return _surface_results.total_driving_force.X; }
        }

        [SearchableProperty(true, true), DisplayProperty("Total Driving Force in Y", "(-inf,inf)", RFC.Unit.UnitType.FORCE, "TotalDrivingForceY")]
        public double TotalDrivingForceY
        {
            get { return _surface_results.total_driving_force.Y; }
        }

        [SearchableProperty(true, true), DisplayProperty("Total Driving Moment About X Axis", "(-inf,inf)", RFC.Unit.UnitType.MOMENT, "TotalDrivingMomentX")]
        public double TotalDrivingMomentX
        {
            get { return _surface_results.total_driving_moment.X; }
        }

        [SearchableProperty(true, true), DisplayProperty("Total Driving Moment About Y Axis", "(-inf,inf)", RFC.Unit.UnitType.MOMENT, "TotalDrivingMomentY")]
        public double TotalDrivingMomentY
        {
            get { return _surface_results.total_driving_moment.Y; }
        }

        [SearchableProperty(true, true), DisplayProperty("Active Support Force in X", "(-inf,inf)", RFC.Unit.UnitType.FORCE, "ActiveSupportForceX")]
        public double ActiveSupportForceX
        {
            get { return _surface_results.active_support_force.X; }
        }

        [SearchableProperty(true, true), DisplayProperty("Active Support Force in Y", "(-inf,inf)", RFC.Unit.UnitType.FORCE, "ActiveSupportForceY")]
        public double ActiveSupportForceY
        {
            get { return _surface_results.active_support_force.Y; }
        }

        [SearchableProperty(true, true), DisplayProperty("Active Support Moment About X Axis", "(-inf,inf)", RFC.Unit.UnitType.MOMENT, "ActiveSupportMomentX")]
        public double ActiveSupportMomentX
        {
            get { return _surface_results.active_support_moment.X; }
        }

        [SearchableProperty(true, true), DisplayProperty("Active Support Moment About Y Axis", "(-inf,inf)", RFC.Unit.UnitType.MOMENT, "ActiveSupportMomentY")]
        public double ActiveSupportMomentY
        {
            get { return _surface_results.active_support_moment.Y; }
        }



        /// <summary>
        /// The passive support components follow the same pattern as the active ones above.
        /// </summary>
        [SearchableProperty(true, true), DisplayProperty("Passive Support Force in X", "(-inf,inf)", RFC.Unit.UnitType.FORCE, "PassiveSupportForceX")]
        public double PassiveSupportForceX
        {
            get { return _surface_results.passive_support_force.X; }
        }

        [SearchableProperty(true, true), DisplayProperty("Passive Support Force in Y", "(-inf,inf)", RFC.Unit.UnitType.FORCE, "PassiveSupportForceY")]
        public double PassiveSupportForceY
        {
            get { return _surface_results.passive_support_force.Y; }
        }

        [SearchableProperty(true, true), DisplayProperty("Passive Support Moment About X Axis", "(-inf,inf)", RFC.Unit.UnitType.MOMENT, "PassiveSupportMomentX")]
        public double PassiveSupportMomentX
        {
            get { return _surface_results.passive_support_moment.X; }
        }

        [SearchableProperty(true, true), DisplayProperty("Passive Support Moment About Y Axis", "(-inf,inf)", RFC.Unit.UnitType.MOMENT, "PassiveSupportMomentY")]
        public double PassiveSupportMomentY
        {
            get { return _surface_results.passive_support_moment.Y; }
        }
               
        /// <summary>
        /// Name is added as both read-only and searchable, Colour as read-only only, and the next
        /// five rows are added for every result whatever its method or values.
        /// </summary>
        public RFCPropertyTree buildTree(IStagedProject proj)
        {
            RFCPropertyTree tree = new RFCPropertyTree(this);

            //Other basic properties
             tree.AddNodeToRoot("Name", new RFCPropertyFilter(
                 eRFCPropertyTreeFilters.READ_ONLY,
                 eRFCPropertyTreeFilters.SEARCHABLE
             ));

            tree.AddNodeToRoot("Colour", eRFCPropertyTreeFilters.READ_ONLY);
            tree.AddNodeToRoot("fos", eRFCPropertyTreeFilters.SEARCHABLE);
            tree.AddNodeToRoot("RotationCenter", eRFCPropertyTreeFilters.SEARCHABLE);
            tree.AddNodeToRoot("TotalVolume", eRFCPropertyTreeFilters.SEARCHABLE);
            tree.AddNodeToRoot("TotalWeight", eRFCPropertyTreeFilters.SEARCHABLE);
            tree.AddNodeToRoot("trend", eRFCPropertyTreeFilters.SEARCHABLE);
            

            // Lambda rows appear only for GLE or SPENCER; for BISHOP, which the default
            // constructor sets, they are left out.
            if (Method == AnalysisMethod.GLE || Method == AnalysisMethod.SPENCER)
            {
                tree.AddNodeToRoot("lambdax", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("lambday", eRFCPropertyTreeFilters.SEARCHABLE);
            }

            // A pair is added together whenever its vector differs from Point2D.Origin: a force of
            // (0, 5) adds both rows, the X row showing 0, while exactly (0, 0) adds neither.
            if (_surface_results.total_resist_force != Point2D.Origin)
            {
                tree.AddNodeToRoot("TotalResistForceX", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("TotalResistForceY", eRFCPropertyTreeFilters.SEARCHABLE);
            }

            if (_surface_results.total_resist_moment != Point2D.Origin)
            {
                tree.AddNodeToRoot("TotalResistMomentX", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("TotalResistMomentY", eRFCPropertyTreeFilters.SEARCHABLE);
            }

            if (_surface_results.total_driving_force != Point2D.Origin)
            {
                tree.AddNodeToRoot("TotalDrivingForceX", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("TotalDrivingForceY", eRFCPropertyTreeFilters.SEARCHABLE);
            }

            if (_surface_results.total_driving_moment != Point2D.Origin)
            {
                tree.AddNodeToRoot("TotalDrivingMomentX", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("TotalDrivingMomentY", eRFCPropertyTreeFilters.SEARCHABLE);
            }

            // Active and passive support pairs use the same rule of a vector that is exactly zero
            // in both components being left out.
            if (_surface_results.active_support_force != Point2D.Origin)
            {
                tree.AddNodeToRoot("ActiveSupportForceX", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("ActiveSupportForceY", eRFCPropertyTreeFilters.SEARCHABLE);
            }

            if (_surface_results.active_support_moment != Point2D.Origin)
            {
                tree.AddNodeToRoot("ActiveSupportMomentX", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("ActiveSupportMomentY", eRFCPropertyTreeFilters.SEARCHABLE);
            }
            if (_surface_results.passive_support_force != Point2D.Origin)
            {
                tree.AddNodeToRoot("PassiveSupportForceX", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("PassiveSupportForceY", eRFCPropertyTreeFilters.SEARCHABLE);
            }
            if (_surface_results.passive_support_moment != Point2D.Origin)
            {
                tree.AddNodeToRoot("PassiveSupportMomentX", eRFCPropertyTreeFilters.SEARCHABLE);
                tree.AddNodeToRoot("PassiveSupportMomentY", eRFCPropertyTreeFilters.SEARCHABLE);
            }
            return tree;
        }
    }
}
