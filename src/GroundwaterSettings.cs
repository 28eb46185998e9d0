/*
 * Holds a project's groundwater analysis settings: the pore-pressure method, the iteration and
 * time-step controls, the fluid properties and the advanced options for excess pore pressure or
 * rapid drawdown. Values start from constructor defaults and can be reset with restoreDefaults,
 * copied with copyFrom, compared with Equals, converted between unit systems, and saved to or
 * loaded from an XObjectElement. Equals, copyFrom, fromXML and toXML each walk the same fourteen
 * settings, so a new setting has to be added to all four. Some properties raise change
 * notifications for bound views, while the plain auto-properties raise none.
 */
using System;
using RFC;

namespace Slide3 {
	public class GroundwaterSettings : PropertyChangedRaiser, IXMLConvertible, IExcessPorePressure {

		#region Fields

		/// <summary>
		/// Set only by the project constructor; the copy constructor leaves it null because
		/// copyFrom copies settings, not this link.
		/// </summary>
		private IStagedProject _stagedProject;
		/// <summary>
		/// Each value carries a display text and a file label through DescriptionWithFileLabel;
		/// this enum is read and written through the generic Item&lt;GroundwaterMethod&gt; call.
		/// </summary>
		public enum GroundwaterMethod { [DescriptionWithFileLabel("Water Surfaces", "WaterSurfaces")] WATER_SURFACES, [DescriptionWithFileLabel("Ru Coefficient", "RuCoefficient")] RU_COEFFICIENT, [DescriptionWithFileLabel("Water Grids", "Grids")] GRIDS};

		private GroundwaterMethod method_;
		/// <summary>
		/// Compares the same fourteen settings that copyFrom copies, but not the staged project.
		/// The single &amp; evaluates every comparison instead of stopping at the first mismatch.
		/// other must not be null, since its members are read directly.
		/// </summary>
		public bool Equals(GroundwaterSettings other)
		{
			var ans = true;
			ans = ans & this.Method.Equals(other.Method);
			ans = ans & this.PWPMethodByStage.Equals(other.PWPMethodByStage);
			ans = ans & this.Tolerance.Equals(other.Tolerance);
			ans = ans & this.TimeSteps.Equals(other.TimeSteps);
			ans = ans & this.is_auto_time.Equals(other.is_auto_time);
			ans = ans & this.max_num_iterations.Equals(other.max_num_iterations);
			ans = ans & this.fluid_bulk_modulus.Equals(other.fluid_bulk_modulus);
			ans = ans & this.is_add_fluid_body_force.Equals(other.is_add_fluid_body_force);
			ans = ans & this.is_scale_tolerance.Equals(other.is_scale_tolerance);
			ans = ans & this.PoreFluidWeight.Equals(other.PoreFluidWeight);
			ans = ans & this.IsAdvancedGW.Equals(other.IsAdvancedGW);
			ans = ans & this.AdvancedGWMethod.Equals(other.AdvancedGWMethod);
			ans = ans & this.RapidDrawdownMethod.Equals(other.RapidDrawdownMethod);
			ans = ans & this.UndrainedStrengthInterpolationMethod.Equals(other.UndrainedStrengthInterpolationMethod);
			return ans;
		}

		/// <summary>
		/// Only the two unit-dependent settings change: PoreFluidWeight is converted from oldUnit
		/// to newUnit as a unit weight and fluid_bulk_modulus as a pressure, and every other
		/// setting is left as it is.
		/// </summary>
		public void ConvertToUnit(Units oldUnit, Units newUnit) {
			this.PoreFluidWeight = Units.SpecialConversions(this.PoreFluidWeight, oldUnit, newUnit, Unit.UnitType.UNIT_WEIGHT, 3);
			this.fluid_bulk_modulus = Units.SpecialConversions(this.fluid_bulk_modulus, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
		}

		/// <summary>
		/// Copies values but not the staged project link; the Method, IsAdvancedGW and three option
		/// setters may raise change notifications along the way.
		/// </summary>
		public virtual void copyFrom(GroundwaterSettings other) {
			this.Method = other.Method;
			this.PWPMethodByStage = other.PWPMethodByStage;
			this.Tolerance = other.Tolerance;
			this.TimeSteps = other.TimeSteps;
			this.is_auto_time = other.is_auto_time;
			this.max_num_iterations = other.max_num_iterations;
			this.fluid_bulk_modulus = other.fluid_bulk_modulus;
			this.is_add_fluid_body_force = other.is_add_fluid_body_force;
			this.is_scale_tolerance = other.is_scale_tolerance;
			this.PoreFluidWeight = other.PoreFluidWeight;
			this.IsAdvancedGW = other.IsAdvancedGW;
			this.AdvancedGWMethod = other.AdvancedGWMethod;
			this.RapidDrawdownMethod = other.RapidDrawdownMethod;
			this.UndrainedStrengthInterpolationMethod = other.UndrainedStrengthInterpolationMethod;
		}

		/// <summary>
		/// No constructor defaults run here, so the object starts from field defaults and then
		/// takes other's settings; StagedProject stays null.
		/// </summary>
		public GroundwaterSettings(GroundwaterSettings other) {
			this.copyFrom(other);
		}
		/// <summary>
		/// Every read passes the current value as its fallback, so a key missing from the file
		/// keeps what the object already holds; load into an object whose defaults are already set.
		/// </summary>
		public void fromXML(XObjectElement xGWSettings, XDocumentWithMetadata xDoc) {
			this.Method = xGWSettings.Item<GroundwaterMethod>("GroundwaterMethod", this.Method);
			this.PWPMethodByStage = xGWSettings.Item("PWPMethodByStage", this.PWPMethodByStage);
			this.Tolerance = xGWSettings.Item("Tolerance", this.Tolerance);
			this.TimeSteps = xGWSettings.Item("TimeSteps", this.TimeSteps);
			this.is_auto_time = xGWSettings.Item("is_auto_time", this.is_auto_time);
			this.max_num_iterations = xGWSettings.Item("max_num_iterations", this.max_num_iterations);
			this.fluid_bulk_modulus = xGWSettings.Item("fluid_bulk_modulus", this.fluid_bulk_modulus);
			this.is_add_fluid_body_force = xGWSettings.Item("is_add_fluid_body_force", this.is_add_fluid_body_force);
			this.is_scale_tolerance = xGWSettings.Item("is_scale_tolerance", this.is_scale_tolerance);
			this.PoreFluidWeight = xGWSettings.Item("PoreFluidWeight", this.PoreFluidWeight);
			this.IsAdvancedGW = xGWSettings.Item("IsAdvancedGW", this.IsAdvancedGW);
			this.AdvancedGWMethod = xGWSettings.Item<AdvancedGWOption>("AdvancedGWMethod", this.AdvancedGWMethod);
			this.RapidDrawdownMethod = xGWSettings.Item<RapidDrawdownMethodOption>("RapidDrawdownMethod", this.RapidDrawdownMethod);
			this.UndrainedStrengthInterpolationMethod = xGWSettings.Item<UndrainedStrengthInterpolation>("UndrainedStrengthInterpolationMethod", this.UndrainedStrengthInterpolationMethod);
		}

		/// <summary>
		/// Writes the same keys that fromXML reads; GroundwaterMethod goes through the generic Item
		/// call, while the three advanced option enums are written as their file labels from
		/// EnumViewConverter.
		/// </summary>
		public XObjectElement toXML(XObjectElement xGWSettings, XDocumentWithMetadata xDoc) {
			xGWSettings.Item<GroundwaterMethod>("GroundwaterMethod", this.Method);
			xGWSettings.Item("PWPMethodByStage", this.PWPMethodByStage);
			xGWSettings.Item("Tolerance", this.Tolerance);
			xGWSettings.Item("TimeSteps", this.TimeSteps);
			xGWSettings.Item("is_auto_time", this.is_auto_time);
			xGWSettings.Item("max_num_iterations", this.max_num_iterations);
			xGWSettings.Item("fluid_bulk_modulus", this.fluid_bulk_modulus);
			xGWSettings.Item("is_add_fluid_body_force", this.is_add_fluid_body_force);
			xGWSettings.Item("is_scale_tolerance", this.is_scale_tolerance);
			xGWSettings.Item("PoreFluidWeight", this.PoreFluidWeight);
			xGWSettings.Item("IsAdvancedGW", this.IsAdvancedGW);
			xGWSettings.Item("AdvancedGWMethod", EnumViewConverter.GetEnumFileLabel(this.AdvancedGWMethod));
			xGWSettings.Item("RapidDrawdownMethod", EnumViewConverter.GetEnumFileLabel(this.RapidDrawdownMethod));
			xGWSettings.Item("UndrainedStrengthInterpolationMethod", EnumViewConverter.GetEnumFileLabel(this.UndrainedStrengthInterpolationMethod));
			return xGWSettings;
		}

		#endregion

		#region Properties
		public IStagedProject StagedProject { get { return _stagedProject; } }
		/// <summary>
		/// A new value also notifies IsRu and IsWaterSurfaces, which are computed from Method and
		/// have no setters of their own; assigning the current value raises nothing.
		/// </summary>
		public GroundwaterMethod Method
		{
			get
			{
				return this.method_;
			}
			set
			{
				if (value != this.method_)
				{
					this.method_ = value;
					this.RaisePropertyChanged("Method");
					this.RaisePropertyChanged("IsRu");
					this.RaisePropertyChanged("IsWaterSurfaces");
				}
			}
		}

		private bool _isAdvancedGW;
		/// <summary>
		/// Raises IsAdvancedGW on every assignment, even an unchanged one; IsRapidDrawdownOn and
		/// IsExcessPPOn are computed from it and get no notification of their own.
		/// </summary>
		public bool IsAdvancedGW
		{
			get {
				return this._isAdvancedGW;
			}

			set {
				this._isAdvancedGW = value;
				this.RaisePropertyChanged("IsAdvancedGW");
			}
		}

		public bool IsRu {
			get {
				return this.Method == GroundwaterMethod.RU_COEFFICIENT;
			}
		}

		public bool IsWaterSurfaces {
			get {
				return this.Method == GroundwaterMethod.WATER_SURFACES;
			}
		}

		public enum AdvancedGWOption {
			[DescriptionWithFileLabel("Excess Pore Pressure", "ExcessPorePressure")] EXCESS_PORE_PRESSURE,
			[DescriptionWithFileLabel("Rapid Drawdown Method", "RapidDrawdownMethod")] RAPID_DRAWDOWN_METHOD,
		};

		private AdvancedGWOption _advancedGWMethod;
		public AdvancedGWOption AdvancedGWMethod
		{
			get {
				return this._advancedGWMethod;
			}

			set {
				this._advancedGWMethod = value;
				this.RaisePropertyChanged("AdvancedGWMethod");
			}
		}

		/// <summary>
		/// True only when the advanced option is on and set to rapid drawdown; with IsAdvancedGW
		/// false it is false whatever AdvancedGWMethod holds.
		/// </summary>
		public bool IsRapidDrawdownOn {
			get {
				return this.IsAdvancedGW && this.AdvancedGWMethod == AdvancedGWOption.RAPID_DRAWDOWN_METHOD;
			}
		}

		/// <summary>
		/// The counterpart of IsRapidDrawdownOn: at most one of the two is true at a time, and both
		/// are false while IsAdvancedGW is off.
		/// </summary>
		public bool IsExcessPPOn {
			get {
				return this.IsAdvancedGW && this.AdvancedGWMethod == AdvancedGWOption.EXCESS_PORE_PRESSURE;
			}
		}

		public enum RapidDrawdownMethodOption {
			[DescriptionWithFileLabel("Duncan, Wright, Wong 3 Stage (1990)", "DuncanWrightWong3Stage")] DUNCAN_WRIGHT_WONG,
			[DescriptionWithFileLabel("Army Corp. Eng. 2 Stage (1970)", "ArmyCorp2Stage")] ARMY_CORP_ENG,
			[DescriptionWithFileLabel("Lowe and Karafiath (1960)", "LoweKarafiath")] LOWE_KARAFIATH,
			[DescriptionWithFileLabel("Effective Stress using B-Bar", "EffectiveStressUsingBBar")] EFFECTIVE_STRESS,
		};

		private RapidDrawdownMethodOption _rapidDrawdownMethod;
		public RapidDrawdownMethodOption RapidDrawdownMethod
		{
			get {
				return this._rapidDrawdownMethod;
			}

			set {
				this._rapidDrawdownMethod = value;
				this.RaisePropertyChanged("RapidDrawdownMethod");
			}
		}

		public enum UndrainedStrengthInterpolation {
			[DescriptionWithFileLabel("Duncan, Wright, Wong (1990)", "DuncanWrightWong")] DUNCAN_WRIGHT_WONG,
			[DescriptionWithFileLabel("VandenBerge, Wright (2016)", "VandenBergeWright")] VANDENBERGE_WRIGHT,
		};

		private UndrainedStrengthInterpolation _undrainedStrengthInterpolationMethod;
		public UndrainedStrengthInterpolation UndrainedStrengthInterpolationMethod
		{
			get {
				return this._undrainedStrengthInterpolationMethod;
			}

			set {
				this._undrainedStrengthInterpolationMethod = value;
				this.RaisePropertyChanged("UndrainedStrengthInterpolationMethod");
			}
		}


		/// <summary>
		/// These auto-properties raise no change notification when set.
		/// </summary>
		public bool PWPMethodByStage { get; set; }

		public double Tolerance { get; set; }

		public int TimeSteps { get; set; }


		public double PoreFluidWeight { get; set; }

		public bool isTransient() {
			return false;
		}

		private bool is_auto_time_;
		public bool is_auto_time {
			get {
				return this.is_auto_time_;
			}
			set {
				// Raises only on a real change, like Method.
				if (value != this.is_auto_time_) {
					this.is_auto_time_ = value;
					this.RaisePropertyChanged("is_auto_time");
				}
			}
		}

		public int max_num_iterations { get; set; }

		public double fluid_bulk_modulus { get; set; }

		public bool is_add_fluid_body_force { get; set; }

		public bool is_scale_tolerance { get; set; }

		#endregion
		#region Computed Properties
		public bool is_hydraulics_definable {
			get { return true; }
		}
		#endregion
		#region GroundwaterSettings
		/// <summary>
		/// Sets the starting values for a new project. PoreFluidWeight is not set and stays 0, and
		/// fluid_bulk_modulus is stored as a fixed number without conversion to the project units;
		/// restoreDefaults_unitDependentValues gives both of them unit-aware values. _isAdvancedGW
		/// is written to the field directly, so no notification is raised for it.
		/// </summary>
		public GroundwaterSettings(IStagedProject project) {
			this._stagedProject = project;
			this.Method = GroundwaterMethod.WATER_SURFACES;

			this.PWPMethodByStage = false;
			this.Tolerance = 1e-06;
			this.TimeSteps = 1;

			this.is_auto_time = true;
			this.max_num_iterations = 500;
			this.fluid_bulk_modulus = 2.2e6;
			this.is_add_fluid_body_force = true;

			this.is_scale_tolerance = true;

			this._isAdvancedGW = false;
			this.AdvancedGWMethod = AdvancedGWOption.EXCESS_PORE_PRESSURE;
			this.RapidDrawdownMethod = RapidDrawdownMethodOption.DUNCAN_WRIGHT_WONG;
			this.UndrainedStrengthInterpolationMethod = UndrainedStrengthInterpolation.VANDENBERGE_WRIGHT;
		}
		/// <summary>
		/// Resets most settings to the constructor's values, with the unit-dependent ones converted
		/// into units first. Method, PWPMethodByStage and is_scale_tolerance are left as they are.
		/// IsAdvancedGW is set through its property here, so it raises a notification.
		/// </summary>
		public void restoreDefaults(Units units) {
			this.restoreDefaults_unitDependentValues(units);
			this.Tolerance = 1e-06;
			this.TimeSteps = 1;

			this.is_auto_time = true;
			this.max_num_iterations = 500;
			this.is_auto_time = true;
			this.is_add_fluid_body_force = true;

			this.IsAdvancedGW = false;
			this.AdvancedGWMethod = AdvancedGWOption.EXCESS_PORE_PRESSURE;
			this.RapidDrawdownMethod = RapidDrawdownMethodOption.DUNCAN_WRIGHT_WONG;
			this.UndrainedStrengthInterpolationMethod = UndrainedStrengthInterpolation.VANDENBERGE_WRIGHT;
		}
		/// <summary>
		/// Converts fixed pore fluid weight and bulk modulus values through units, so the result
		/// depends on the unit system passed in.
		/// </summary>
		public void restoreDefaults_unitDependentValues(Units units) {
			this.PoreFluidWeight = units.convert_unit_weight(0.00981, 5);
			this.fluid_bulk_modulus = units.convert_pressure(2200.0, 4);
		}

		/// <summary>
		/// False only while rapid drawdown is active; excess pore pressure, or no advanced option
		/// at all, leaves water selectable per material.
		/// </summary>
		public bool IsWaterSelectableForMat {
			get {
				return !this.IsRapidDrawdownOn;
			}
		}
		#endregion
	}
}
