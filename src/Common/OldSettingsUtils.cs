/*
 * Moves settings from old locations to new ones: two methods move registry values from one key to
 * another under the current-user or local-machine hive, and a third moves a single file between
 * folders. Each method copies an item only when the destination lacks it, then removes the source.
 * This means settings already at the new place win, and a second call changes nothing further. The
 * registry methods log through Trace and swallow any exception, so a failure partway leaves some
 * values moved.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace ObroVik.AddIns.Common {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class OldSettingsUtils {

		/// <summary>
		/// Both paths are relative to Software under the chosen hive, and nothing happens unless
		/// both keys already exist; neither key is created here.
		/// </summary>
		public static void MoveOldRegistrationInfo(string fromRegistryPath, string toRegistryPath, bool currentUser = true){
			try{
				Trace.WriteLine("@@@ MoveOldRegistrationInfo");
				RegistryKey keyFrom = null;
				RegistryKey keyTo = null;
				if(currentUser){
					keyFrom = Registry.CurrentUser.OpenSubKey("Software").OpenSubKey(fromRegistryPath, true);
					keyTo = Registry.CurrentUser.OpenSubKey("Software").OpenSubKey(toRegistryPath, true);
				} else{
					keyFrom = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(fromRegistryPath, true);
					keyTo = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey(toRegistryPath, true);
				}
				if(keyFrom != null && keyTo != null){
					foreach(var valueName in keyFrom.GetValueNames()){
						// Only these three names move; a source value that is empty, or a
						// destination that already holds a non-empty value, leaves both sides as
						// they are.
						if((valueName == "Key" || valueName == "ProductKey") || valueName == "RegistrationName"){
							var valueFrom = Convert.ToString(keyFrom.GetValue(valueName, string.Empty));
							if(valueFrom.Length > 0){
								var valueTo = Convert.ToString(keyTo.GetValue(valueName, string.Empty));
								if(valueTo.Length == 0){
									keyTo.SetValue(valueName, valueFrom);
									keyFrom.DeleteValue(valueName);
									Trace.WriteLine("@@@ MoveOldRegistrationInfo " + valueName);
								}
							}
						}
					}
					keyFrom.Close();
					keyTo.Close();
				}
			} catch(Exception e){
				Trace.WriteLine("@@@ MoveOldRegistrationInfo error: " + e.Message);
			}
		}

		/// <summary>
		/// Paths are relative to the hive root and the destination key is created when missing; a
		/// value is deleted from the source only after its copy succeeds, so a failing write leaves
		/// it in place.
		/// </summary>
		public static void MoveOldRegistryOptions(string fromRegistryPath, string toRegistryPath, bool currentUser = true){
			try{
				Trace.WriteLine("@@@ MoveOldRegistryOptions");
				RegistryKey keyFrom = null;
				RegistryKey keyTo = null;
				if(currentUser){
					keyFrom = Registry.CurrentUser.OpenSubKey(fromRegistryPath, true);
					keyTo = Registry.CurrentUser.OpenSubKey(toRegistryPath, true);
					if(keyTo == null){
						keyTo = Registry.CurrentUser.CreateSubKey(toRegistryPath);
					}
				} else{
					keyFrom = Registry.LocalMachine.OpenSubKey(fromRegistryPath, true);
					keyTo = Registry.LocalMachine.OpenSubKey(toRegistryPath, true);
					if(keyTo == null){
						keyTo = Registry.LocalMachine.CreateSubKey(toRegistryPath);
					}
				}
				if(keyFrom != null && keyTo != null){
					foreach(var valueName in keyFrom.GetValueNames()){
						var valueFrom = keyFrom.GetValue(valueName, string.Empty);
						var valueTo = keyTo.GetValue(valueName, null);
						if(valueTo == null){
							keyTo.SetValue(valueName, valueFrom);
							keyFrom.DeleteValue(valueName);
							Trace.WriteLine("@@@ MoveOldRegistryOptions " + valueName);
						}
					}
				}
				keyFrom?.Close();
				keyTo?.Close();
			} catch(Exception e){
				Trace.WriteLine("@@@ MoveOldRegistryOptions error: " + e.Message);
			}
		}

		/// <summary>
		/// The move happens only when the file exists in the old folder and not in the new one; any
		/// move error is ignored.
		/// </summary>
		public static void MoveFilesFromObroVikFolder(string obroVikProductDir, string currentDir, string fileName){
			var fTmp = Path.Combine(obroVikProductDir, fileName);
			var fLog = Path.Combine(currentDir, fileName);
			if(File.Exists(fTmp) && !File.Exists(fLog)){
				try{
					File.Move(fTmp, fLog);
				} catch{
				}
			}
		}
	}
}
