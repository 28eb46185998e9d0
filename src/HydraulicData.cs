/*
 * Holds a material's water assignment: one phreatic condition plus a list of user-defined
 * pore-pressure conditions, and writes them to and reads them from XML. copyFrom shares the other
 * object's condition and list instead of duplicating them, so later edits made through either
 * object show up in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RFC;

namespace Slide3 {
	public class HydraulicData : PropertyChangedRaiser, IXMLConvertible{

		private MaterialData _material;

		private PhreaticCondition _phreatic;

		private List<PhreaticCondition> _userDefinedPWP = new List<PhreaticCondition>();

		/// <summary>
		/// initialize does nothing, so construction only stores the material and starts from a dry
		/// default condition.
		/// </summary>
		public HydraulicData(MaterialData m) {
			this.initialize();
			this._material = m;
			this._phreatic = new PhreaticCondition();
		}

		public void copyFrom(HydraulicData other) {
			this._material = other._material;
			this._phreatic = other.Phreatic; // Copies the reference
			this._userDefinedPWP = other.UserDefinedPWP; // Copies the reference
		}

		private void initialize() {
		}

		/// <summary>
		/// Replaces the condition and list with fresh objects instead of clearing them, so an
		/// object that shared them through copyFrom keeps its old data; units is not used.
		/// </summary>
		public void restoreDefaults(Units units) {
			this._phreatic = new PhreaticCondition();
			this._userDefinedPWP = new List<PhreaticCondition>();
		}

		#region Geo File I/O
		/// <summary>
		/// The count is written before the list so that fromXML can size the list before reading
		/// each UDPWP element in order.
		/// </summary>
		public XObjectElement toXML(XObjectElement xGWData, XDocumentWithMetadata xDoc) {
			xGWData.Add(this._phreatic.toXML(new XObjectElement("PhreaticCondition", this._phreatic.GetType()), xDoc));
			xGWData.Item("UserDefinedPWPCount", this.UserDefinedPWP.Count());
			XObjectElement xUDPWP = new XObjectElement("UserDefinedPWP", typeof(List<PhreaticCondition>));
			foreach (PhreaticCondition pc in this._userDefinedPWP) {
				xUDPWP.Add(pc.toXML(new XObjectElement("UDPWP", pc.GetType()), xDoc));
			}
			xGWData.Add(xUDPWP);
			return xGWData;
		}

		/// <summary>
		/// The phreatic condition is read into the existing object rather than replaced. The list
		/// is rebuilt only if a UserDefinedPWP element exists: it is first filled with count dry
		/// conditions, then child elements overwrite them by position, so with a count of 3 and two
		/// children the third entry stays dry.
		/// </summary>
		public void fromXML(XObjectElement xGWData, XDocumentWithMetadata xDoc) {
			
			this._phreatic.fromXML(xGWData.ObjectElement("PhreaticCondition"), xDoc);
			int UserDefinedPWPCount = xGWData.Item("UserDefinedPWPCount", this.UserDefinedPWP != null ? this.UserDefinedPWP.Count() : 0);
			int index = 0;
			XObjectElement xUDPWP = xGWData.ObjectElement("UserDefinedPWP");
			if (xUDPWP != null) {
				if (this._userDefinedPWP == null) {
					this._userDefinedPWP = new List<PhreaticCondition>();
				} else {
					this._userDefinedPWP.Clear();
				}
				for (int i = 0; i < UserDefinedPWPCount; i++) {
					this._userDefinedPWP.Add(new PhreaticCondition());
				}
				foreach (XObjectElement xPC in xUDPWP.ObjectElements()) {
					this._userDefinedPWP[index].fromXML(xPC, xDoc);
					index++;
				}
			}
		}
		#endregion


		public void ConvertToUnit(Units oldUnit, Units newUnit) {
		}

		#region Properties
		public PhreaticCondition Phreatic { 
			get {
				return this._phreatic;
			}

			set {
				PhreaticCondition old = this._phreatic;
				// Uses PhreaticCondition's != operator, which looks only at UID, so assigning a
				// different object with the same UID is ignored and raises nothing.
				if (this._phreatic != value) {
					this._phreatic = value;
					this.RaisePropertyChanged("Phreatic", old, value);
				}
			}
		}

		public List<PhreaticCondition> UserDefinedPWP {
			get {
				return this._userDefinedPWP;
			}
			set {
				this._userDefinedPWP = value;
			}
		}

		#endregion
	}
}
