/*
 * Reads and writes values under HKEY_CURRENT_USER, creating the key when writing if it is missing
 * and closing it afterwards. Errors are swallowed: a failed write does nothing and a failed read
 * returns the caller's default. Dates round-trip through the string form of DateTime.ToBinary.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ObroVik.AddIns.Common
{
	[ComVisible(false)]
	public static class RegistryHelper
	{
		public static void SetRegistryValue(string regPath,  string keyName, object val)
		{
			if (String.IsNullOrEmpty(regPath))
				return;

			RegistryKey regKey = null;
			try
			{
				regKey = Registry.CurrentUser.OpenSubKey(regPath, true);
				if (regKey == null)
					regKey = Registry.CurrentUser.CreateSubKey(regPath);
				// Booleans are stored as DWORD 0 or 1. Values of other types, and null, are not
				// written, though the key may already have been created.
				if (val is Int32)
					regKey.SetValue(keyName, val, Microsoft.Win32.RegistryValueKind.DWord);
				else if (val is Boolean)
					regKey.SetValue(keyName, Convert.ToInt16(val), Microsoft.Win32.RegistryValueKind.DWord);
				else if (val is String)
					regKey.SetValue(keyName, val, Microsoft.Win32.RegistryValueKind.String);
                else if (val is String[])
                    regKey.SetValue(keyName, val, Microsoft.Win32.RegistryValueKind.MultiString);
			}
			catch(Exception)
			{}
			finally
			{
				if (regKey != null)
					regKey.Close();
				regKey = null;
			}
			return;
		}

		public static object GetRegistryValue(string regPath, string keyName, object defaultVal)
		{
			if (String.IsNullOrEmpty(regPath))
				return defaultVal;

			RegistryKey regKey = null;
			try
			{
				regKey = Registry.CurrentUser.OpenSubKey(regPath);
				if (regKey == null)
					return defaultVal;

				// A missing value, or a null result, gives defaultVal.
				object val = regKey.GetValue(keyName, defaultVal);
				if (val == null)
					return defaultVal;

				return val;
			}
			catch(Exception)
			{}
			finally
			{
				if (regKey != null)
					regKey.Close();
				regKey = null;
			}
			return defaultVal;
		}

        /// <summary>
        /// Expects text from DateToString; text that is not a number makes Convert.ToInt64 throw.
        /// </summary>
        public static DateTime StringToDate(string str)
        {
            return DateTime.FromBinary(Convert.ToInt64(str));
        }

        public static string DateToString(DateTime date)
        {
            return date.ToBinary().ToString();
        }
	}
}
