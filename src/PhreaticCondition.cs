/*
 * Describes one water condition that can be assigned to a material: its kind, display name,
 * identifier and colour, plus a parameter type and value for user-defined conditions. It is saved
 * and loaded through the file labels of its enums. Two conditions count as the same whenever their
 * UID strings match, whatever their other fields hold.
 */
using System;
using System.Windows.Media;
using RFC;

namespace Slide3 {

	public class PhreaticCondition : IXMLConvertible {
		#region Constructors
		/// <summary>
		/// The default dry condition; its fixed UID makes every default instance equal to every
		/// other.
		/// </summary>
		public PhreaticCondition() {
			this.Type = WaterType.DRY;
			this.Name = "None";
			this.UID = "<RS-WaterCondition-Dry>";
			this.Colour = Colors.White;
			this.UserDefinedType = ParameterType.NONE;
			this.UserDefinedValue = -1;
		}

		/// <summary>
		/// ptype and value are kept only for USER_DEFINED_VALUE; for example, a WATER_SURFACE
		/// created with RU and 0.5 stores NONE and -1.
		/// </summary>
		public PhreaticCondition(WaterType type, string name, string uid, Color c, ParameterType ptype = ParameterType.NONE, double value = -1) {
			this.Type = type;
			this.Name = name;
			this.UID = uid;
			this.Colour = c;
			this.UserDefinedType = type == WaterType.USER_DEFINED_VALUE ? ptype : ParameterType.NONE;
			this.UserDefinedValue = type == WaterType.USER_DEFINED_VALUE ? value : -1;
		}

		public PhreaticCondition(PhreaticCondition other) {
			this.Type = other.Type;
			this.Name = other.Name;
			this.UID = other.UID;
			this.Colour = other.Colour;
			this.UserDefinedType = other.UserDefinedType;
			this.UserDefinedValue = other.UserDefinedValue;
		}

		#endregion

		#region Enumerations
		
		public enum WaterType { [DescriptionWithFileLabel("None", "None")] DRY, [DescriptionWithFileLabel("Water Table", "WaterTable")] WATER_SURFACE, [DescriptionWithFileLabel("User-Defined Hydraulic Parameter", "UserDefHydraulicParameter")] USER_DEFINED_VALUE, [DescriptionWithFileLabel("PWP Point Set", "PWPPointSet")] PWP_POINT_SET, [DescriptionWithFileLabel("Piezometric Surface", "PiezometricSurface")] PIEZOMETRIC_LINE, [DescriptionWithFileLabel("Drawdown Surface", "DrawdownSurface")] DRAWDOWN_LINE };
		
		public enum ParameterType { [DescriptionWithFileLabel("Pore Water Pressure", "PoreWaterPressure")] PWP, [DescriptionWithFileLabel("Ru", "Ru")] RU, [DescriptionWithFileLabel("Not Applicable", "NotApplicable")] NONE };

		#endregion

		#region Properties
		/// <summary>
		/// Type, UID and Colour can only be set from inside the class or a subclass, as the
		/// constructors and fromXML do.
		/// </summary>
		public WaterType Type { get; protected set; }

		public string Name { get; set; }

		public string UID { get; protected set; }

		public Color Colour { get; protected set; }

		public ParameterType UserDefinedType { get; set; }

		public double UserDefinedValue { get; set; }

		#endregion

		#region I/O: XML

		/// <summary>
		/// A null element leaves the object unchanged. Enums are stored by file label and mapped
		/// back with EnumViewConverter, with the current label as the fallback, so missing keys
		/// keep current values. Unlike the constructor, this does not clear a loaded user type for
		/// other water types.
		/// </summary>
		public void fromXML(XObjectElement xPC, XDocumentWithMetadata xDoc) {
			if (xPC != null) {
				string psn = xPC.Item("PhreaticConditionType", EnumViewConverter.GetEnumFileLabel(this.Type));
				this.Type = (PhreaticCondition.WaterType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(PhreaticCondition.WaterType), psn);
				this.Name = xPC.Item("Name", this.Name);
				this.UID = xPC.Item("UID", this.UID);
				this.Colour = xPC.Item("Color", this.Colour);
				psn = xPC.Item("UserDefinedType", EnumViewConverter.GetEnumFileLabel(this.UserDefinedType));
				this.UserDefinedType = (PhreaticCondition.ParameterType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(PhreaticCondition.ParameterType), psn);
				this.UserDefinedValue = xPC.Item("UserDefinedValue", this.UserDefinedValue);
			}
		}

		public XObjectElement toXML(XObjectElement xPC, XDocumentWithMetadata xDoc) {
			xPC.Item("PhreaticConditionType", EnumViewConverter.GetEnumFileLabel(this.Type));
			xPC.Item("Name", this.Name);
			xPC.Item("UID", this.UID);
			xPC.Item("Color", this.Colour);
			xPC.Item("UserDefinedType", EnumViewConverter.GetEnumFileLabel(this.UserDefinedType));
			xPC.Item("UserDefinedValue", this.UserDefinedValue);
			return xPC;
		}

		#endregion


		#region Equality Operator

		/// <summary>
		/// Equality looks only at UID, so conditions that differ in name, colour or value are still
		/// equal; GetHashCode uses UID to match, as Dictionary and HashSet require.
		/// </summary>
		public override bool Equals(Object a) {
			if ((object)a == null) return false;
			PhreaticCondition b = a as PhreaticCondition;
			if ((object)b == null) return false;
			return (UID == b.UID);
		}

		public override int GetHashCode() {
			return UID.GetHashCode();
		}

		/// <summary>
		/// The casts to object make the null checks use reference comparison instead of calling
		/// this operator again; two nulls are equal, one null is not.
		/// </summary>
		public static bool operator ==(PhreaticCondition a, PhreaticCondition b) {

			if ((object)a == null && (object)b == null)
				return true;

			if ((object)a == null || (object)b == null)
				return false;

			return a.UID == b.UID;
		}

		public static bool operator !=(PhreaticCondition a, PhreaticCondition b) {
			return !(a == b);
		}
		#endregion
	}
}
