using System;

namespace ObroVik.AddIns.Common{
    [System.Runtime.InteropServices.ComVisible(false)]
	public static class StrUtils{

		/// <summary>
		/// Compares two strings, treating null and empty strings as equal.
		/// </summary>
		public static bool Equals(string a, string b){
			return string.Equals(a, b) || (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b));
		}

		/// <summary>
		/// Same as Equals(a, b), with null and empty counted as equal under any comparisonType.
		/// </summary>
		public static bool Equals(string a, string b, StringComparison comparisonType){
			return string.Equals(a, b, comparisonType) || (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b));
		}
	}
}
