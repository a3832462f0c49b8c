using System;
using System.Reflection;

namespace ObroVik.AddIns.Common{
	/// <summary>
	/// This class helps handling enum with string values.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class StringEnum {

		/// <summary>
		/// Returns a custom defined string value of the enum.
		/// </summary>
		/// <param name="value">enum value</param>
		/// <returns></returns>
		public static string GetStringValue(System.Enum value){
			// Returns null when the field has no StringValue attribute. Only the first attribute
			// is used.
			string output = null;
			Type type = value.GetType();
			FieldInfo fi = type.GetField(value.ToString());
			StringValue[] attrs = (fi.GetCustomAttributes(typeof(StringValue), false) as StringValue[]);
			if (attrs.Length > 0){
				output = attrs[0].Value;
			}
			return output;
		}

	}
	/// <summary>
	/// The string value of an enum field, read by StringEnum.GetStringValue.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	[AttributeUsage(AttributeTargets.Field)]
	public class StringValue : Attribute {
		/// <summary>
		/// Applied to enum fields; GetStringValue returns the value given here.
		/// </summary>
		public StringValue(string value){
			Value = value;
		}

		public string Value { get; private set; }
	}
}
