/*
 * Collects unrelated static helpers for the add-ins: combo box item lists, array slicing, COM
 * reference handling, version and directory lookup from assemblies, URL checks and launching,
 * recursive control enabling and recursive directory copying. A few public static fields hold
 * process-wide flags and layout offsets that any caller can change. Apart from those fields, the
 * methods keep no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Resources;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.NativeMethods;

namespace ObroVik.AddIns.Common{
    [System.Runtime.InteropServices.ComVisible(false)]
	public static class obdelixUtils{

		public static string[] ComboboxItemsToArray(ObroVik.AddIns.ObdelixControls.ComboBox combobox){
			var list = combobox.Items;
			string[] array = new string[list.Count];
			for(int i = 0; i < list.Count; i++){
				array[i] = list[i].ToString();
			}
			return array;
		}

		/// <summary>
		/// Adds the value at the top only when absent and returns whether it did; a duplicate is
		/// neither moved nor reported. Removal happens only above ten items, so 11 items lose the
		/// last and regain one, keeping at most 11.
		/// </summary>
		public static bool AddValueToComboboxItems(ObroVik.AddIns.ObdelixControls.ComboBox comboBox, string value){
			bool result = false;
			var lastValues = comboBox.Items;
			var index = lastValues.IndexOf(value);
			if(index == -1){
				if(lastValues.Count > 10)
					lastValues.RemoveAt(lastValues.Count - 1);
				lastValues.Insert(0, value);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Extension that copies length items starting at index; Array.Copy throws when the range
		/// runs past the end.
		/// </summary>
		public static T[] SubArray<T>(this T[] data, int index, int length){ 
			T[] result = new T[length]; 
			Array.Copy(data, index, result, 0, length); 
			return result;
		}

		public static bool IsBusinessVersion = false;

		public static bool IsAutoBackupEnabled = false;

		public static int TreeListBottomOffset64 = 64;

		public static int TreeListBottomOffset56 = 56;

		public static int TreeListBottomOffset89 = 89;

		public static bool Is64BitProcess{
			get { return IntPtr.Size == 8; }
		}

		/// <summary>
		/// Returns the remaining wrapper reference count from Marshal.ReleaseComObject, or 0 for
		/// null.
		/// </summary>
		public static int ReleaseComObject(object o){
			if(o != null)
				return System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
			else
				return 0;
		}

		public static int GetIUnknownReferenceCount(object comobject)
		{
			var v = Marshal.GetIUnknownForObject(comobject);
			var o = Marshal.GetObjectForIUnknown(v);
			Marshal.Release(v);
			return Marshal.ReleaseComObject(comobject);
		}

		public static object NewRefObj(object Obj)
		{
			
			if(Obj != null)
			{
				IntPtr v = Marshal.GetIUnknownForObject(Obj);
				Marshal.Release(v);
				return Marshal.GetObjectForIUnknown(v);
			}
			else
				return null;
		}

		public static void Fix9728ToShowToolTip(Control control)
		{
			control.GetType().InvokeMember(
				"SetState",
				BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
				null,
				control, new object[] { 0x00080000, false });
		}

		/// <summary>
		/// Shows the tooltip with a single space and hides it at once on the given window.
		/// </summary>
		public static void Fix8231(ToolTip toolTip, IWin32Window w)
		{
			toolTip.Show(" ", w);
			toolTip.Hide(w);
		}

		public static string CultureNumberDecimalSeparator{
			get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
		}

		public static string CultureNumberGroupSeparator{
			get { return CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator; }
		}

		/// <summary>
		/// Stack frames run innermost first, so Last picks the outermost calling assembly that
		/// references this one; it throws InvalidOperationException when no frame's assembly does.
		/// </summary>
		public static Version GetVersionOfMainAssembly()
		{
			var currentAssembly = Assembly.GetExecutingAssembly();
			IEnumerable<Assembly> referencingAssemblies = new StackTrace().GetFrames()
				.Select(x => x.GetMethod().ReflectedType.Assembly).Distinct()
				.Where(x => x.GetReferencedAssemblies().Any(y => y.FullName == currentAssembly.FullName));

			var mainAssembly = referencingAssemblies.Last();
			return GetVersion(mainAssembly);
		}

		public static Version GetVersion(Assembly ass)
		{
			return new Version(ass.GetName().Version.ToString());
		}

		[Obsolete("В качестве замены в Consts добавить св-во public static Version ProductVersion{ get { return typeof(Consts).Assembly.GetName().Version; } }")]
		public static string GetAppVersion()
		{
			Assembly execAssembly = Assembly.GetExecutingAssembly();
			Version version = execAssembly.GetName().Version;

			return string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
		}

		/// <summary>
		/// Uri.LocalPath drops everything after '#', so the fragment is added back with
		/// backslashes; a CodeBase for C:\A#B\x.dll gives LocalPath C:\A plus fragment #B/x.dll,
		/// which rejoins as C:\A#B\x.dll.
		/// </summary>
		public static string GetAppDirectory()
		{
			Assembly execAssembly = Assembly.GetExecutingAssembly();
			Uri uripath = new Uri(execAssembly.CodeBase);
			string path = uripath.LocalPath + uripath.Fragment.Replace("/", @"\");
			path = Uri.UnescapeDataString(path);
			return Path.GetDirectoryName(path);
		}

		/// <summary>
		/// Same path recovery as GetAppDirectory, for any given assembly.
		/// </summary>
		public static string GetAssemblyDirectory(Assembly assembly)
		{
			Uri uripath = new Uri(assembly.CodeBase);
			string path = uripath.LocalPath + uripath.Fragment.Replace("/", @"\");
			path = Uri.UnescapeDataString(path);
			return Path.GetDirectoryName(path);
		}

		/// <summary>
		/// Returns the running instance registered for the ProgID, null when none is registered,
		/// and rethrows every other COM error.
		/// </summary>
		public static object GetActiveOleObject(string progID)
		{
			object objOleObject = null;
			try
			{
				objOleObject = Marshal.GetActiveObject(progID);
			}
			catch (COMException ex)
			{
				if (-2147221021 == ex.ErrorCode)	// Operation unavailable
				{
					objOleObject = null;
				}
				else
				{
					throw;
				}
			}

			return objOleObject;
		}

		/// <summary>
		/// Besides the native window state, custom Buttons also get their Enabled property set;
		/// children recurse whether or not a handle exists yet.
		/// </summary>
		public static void EnableControl(Control control, bool enabled)
		{
			if(control.IsHandleCreated)
				WinAPI.EnableWindow(control.Handle, enabled);
            if (control is ObroVik.AddIns.ObdelixControls.Button)
                (control as ObroVik.AddIns.ObdelixControls.Button).Enabled = enabled;
            if (control.Controls == null)
				return;
			if (control.Controls.Count == 0)
				return;
			foreach (Control child in control.Controls)
				EnableControl(child,enabled);
		}

		/// <summary>
		/// Climbs Parent links to the topmost ancestor; a control with no parent is returned
		/// itself.
		/// </summary>
		public static Control GetMainParent(Control control)
		{
			Control mainControl = control;

			while (mainControl.Parent != null)
			{
				mainControl = mainControl.Parent;
			}

			return mainControl;
		}

		/// <summary>
		/// True only for absolute http or https URIs; a string with no scheme makes the Uri
		/// constructor throw and yields false, as do other schemes.
		/// </summary>
		public static bool IsHttpAddress(string destination)
        {
			if (string.IsNullOrEmpty(destination)){
				return false;
			}

            Uri uri;
			try{
				uri = new Uri(destination);
			} catch (UriFormatException){
				return false;
			}
			if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Escapes only strings that are not already well-formed absolute URIs, so valid links are
		/// not escaped twice, then hands the result to the shell.
		/// </summary>
		public static void OpenLink(string link)
        {
            string escapedLink = Uri.IsWellFormedUriString(link, UriKind.Absolute) ? link : Uri.EscapeUriString(link);
            System.Diagnostics.Process.Start(escapedLink);
        }

		/// <summary>
		/// Creates the target tree as needed; a file already at the target is kept unless overwrite
		/// is set.
		/// </summary>
		public static void CopyAllFilesAndDirectories(DirectoryInfo source, DirectoryInfo target, bool overwrite = false){
        	Directory.CreateDirectory(target.FullName);

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                var destFile = Path.Combine(target.FullName, fi.Name);
                if(!File.Exists(destFile) | overwrite){
                	fi.CopyTo(destFile, true);
                }
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSubDir.Name);
                CopyAllFilesAndDirectories(diSubDir, nextTargetSubDir, overwrite);
            }
		}

	}
}
