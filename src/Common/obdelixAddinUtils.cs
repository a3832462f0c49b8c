/*
 * Holds the add-in's culture and small WinForms helpers. The culture name starts as en-US.
 * AddinCulture builds its CultureInfo lazily, while setting CultureName rebuilds it at once, so a
 * name CultureInfo rejects throws in the setter. The other helpers recursively enable or disable a
 * control tree, copy a shortcut flag from the registry into an add-in object reached by
 * reflection, and search the open forms.
 */
using ObroVik.NativeMethods;
using Microsoft.Win32;

using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Common{
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class obdelixAddinUtils{
		public const string DefaultCultureName = "en-US";

		private static CultureInfo _addinCulture = null;
		public static CultureInfo AddinCulture {
            get {
                if(_addinCulture == null){
                    _addinCulture = new CultureInfo(_cultureName);
                }
                return _addinCulture;
            }
        }

        private static string _cultureName = DefaultCultureName;
		public static string CultureName{
			get { return _cultureName; }
			set {
				_cultureName = value;
				_addinCulture = new CultureInfo(_cultureName);
                RefreshCulture();
			}
		}

        private static void RefreshCulture() {
        }

		/// <summary>
		/// Exact string comparison: en-GB or a differently cased name counts as not English.
		/// </summary>
		public static bool IsEnglishCulture {
			get { return CultureName == DefaultCultureName; }
		}


		public static void EnableControl(System.Windows.Forms.Control control, bool enabled){
			if (control.IsHandleCreated)
				WinAPI.EnableWindow(control.Handle, enabled);
			if (control.Controls.Count > 0){
				foreach (Control child in control.Controls)
					EnableControl(child, enabled);
			}
		}

		/// <summary>
		/// The object must expose a readable RegistryKey and a writable HandleShortcuts property;
		/// EnableShortCuts under HKCU\&lt;key&gt;\Controls is read, defaulting to true when the key
		/// or value is missing.
		/// </summary>
		public static void SwitchShortCutsStatus(object addinModule){
			bool enableShortCuts = true;
			string registryKey = addinModule.GetType().InvokeMember("RegistryKey", BindingFlags.GetProperty, null, addinModule, null).ToString();
			string keyName = registryKey + @"\Controls";
			RegistryKey curUser = Registry.CurrentUser;
			using (RegistryKey key = curUser.OpenSubKey(keyName, false)){
				if (key != null){
					enableShortCuts = Convert.ToBoolean(key.GetValue("EnableShortCuts", enableShortCuts));
				}
			}
			addinModule.GetType().InvokeMember("HandleShortcuts", BindingFlags.SetProperty, null, addinModule, new object[] { enableShortCuts });
		}

		public static Form FindOpenAddinForm(Predicate<Form> match){
			Form result = null;
			foreach (object f in Application.OpenForms){
				result = (Form)f;
				if (match(result)){
					return result;
				}
			}
			return null;
		}

	}
}
