/*
 * Abstract base for material hydraulic models: it stores a name and an optional air entry
 * pressure, saves and loads them as XML, and converts the pressure between units. Subclasses
 * supply clone and restoreDefaults and can extend the virtual XML, copy and conversion methods.
 */
using RFC;
using System.Runtime.CompilerServices;

namespace Slide3 {
	public abstract class HydraulicModel : PropertyChangedRaiser, IXMLConvertible{
		#region Fields
		protected MaterialData material;
		private string _name;
		private bool _useAirEntryPressure;
		private double _airEntryPressure;
		public abstract HydraulicModel clone();
		public abstract void restoreDefaults(Units units);
		#endregion

		#region public methods
		public HydraulicModel(string name, MaterialData m) {
			this._name = name;
			this.material = m;
		}

		/// <summary>
		/// Copies nothing at this level, so the name and air entry values are not carried over by
		/// this method.
		/// </summary>
		public virtual void copyFrom(HydraulicModel temp) {
		}

		public virtual XObjectElement toXML(XObjectElement xGWModel, XDocumentWithMetadata xDoc) {
			xGWModel.Item("HydraulicModelName", this._name);
			xGWModel.Item("UseAirEntryPressure", this._useAirEntryPressure);
			xGWModel.Item("AirEntryPressure", this._airEntryPressure);
			return xGWModel;
		}

		/// <summary>
		/// Each read falls back to the current value, so missing keys leave the fields unchanged;
		/// the fields are assigned directly, so no notifications are raised.
		/// </summary>
		public virtual void fromXML(XObjectElement xGWModel, XDocumentWithMetadata xDoc) {
			this._name = xGWModel.Item("HydraulicModelName", this._name);
			this._useAirEntryPressure = xGWModel.Item("UseAirEntryPressure", this._useAirEntryPressure);
			this._airEntryPressure = xGWModel.Item("AirEntryPressure", this._airEntryPressure);
		}
		
		/// <summary>
		/// Goes through the AirEntryPressure setter, so a changed value raises a notification
		/// carrying the old and new values.
		/// </summary>
		public virtual void ConvertToUnit(Units oldUnit, Units newUnit) {
			this.AirEntryPressure = Units.SpecialConversions(this._airEntryPressure, oldUnit, newUnit, Unit.UnitType.PRESSURE, 3);
		}
		#endregion
		#region Properties

		/// <summary>
		/// Unlike the two air entry properties, setting Name raises no notification.
		/// </summary>
		public virtual string Name {
			get {
				return this._name;
			}
			set {
				this._name = value;
			}
		}

		public virtual bool UseAirEntryPressure {
			get {
				return this._useAirEntryPressure;
			}

			set {
				if (this._useAirEntryPressure != value) {
                    bool old = this._useAirEntryPressure;
					this._useAirEntryPressure = value;
					this.RaisePropertyChanged("UseAirEntryPressure", old, value);
				}
			}
		}

		public virtual double AirEntryPressure {
			get {
				return this._airEntryPressure;
			}

			set {
				if (this._airEntryPressure != value) {
                    double old = this._airEntryPressure;
					this._airEntryPressure = value;
					this.RaisePropertyChanged("AirEntryPressure",old,value);
				}
			}
		}
		#endregion
	}
}
