/*
 * Writes, removes and checks the COM class entries that let an add-in's object be created by its
 * ProgID, and drives that object's activation state through late-bound calls. GetAddinProtInfo
 * turns an AddinCommandName into an AddinProtInfo record of identifiers, and the caller passes
 * that record to RegisterOrUnregister, Activate or Deactivate. RegisterOrUnregister picks a
 * per-hive helper, and each helper opens Software\Classes in the 64-bit view and then the 32-bit
 * view and hands that key to a shared Add, Clear or Check routine. Activate and Deactivate find
 * the class through the ProgID and CLSID entries that registration writes, so registration has to
 * run first. The static ReturnLoadBehaviorTo3 stands apart: it does not use the instance log and
 * only resets a LoadBehavior value.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyteRen
{
    /// <summary>
    /// The only instance state is the optional log. Everything else comes from parameters or from
    /// the registry, so one instance can serve any number of add-ins in turn.
    /// </summary>
    class ProcessOperation
    {
        /// <summary>
        /// Visits the given subkey path under HKCU and then under HKLM, using the registry view
        /// chosen by bit. Where LoadBehavior reads as 0 it is rewritten as DWORD 3, and any other
        /// value is left alone. A missing subkey is skipped without a message. Nothing here catches
        /// exceptions, so an HKLM key that cannot be opened for writing throws straight to the
        /// caller.
        /// </summary>
        public static void ReturnLoadBehaviorTo3(string addinRegistryKey, Bitness bit)
		{
            Trace.WriteLine("@@@");
            Trace.WriteLine("@@@ Ixnenex ReturnLoadBehaviorTo3");
            Trace.WriteLine("RegistryKey = " + addinRegistryKey);
            // Bitness.x86 selects Registry32, and every other Bitness value selects Registry64.
            RegistryKey view = Microsoft.Win32.RegistryKey.
            OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser,
            bit == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64);

            // The key is opened writable because SetValue needs write access. OpenSubKey returns
            // null when the path does not exist, which the next check handles.
            Microsoft.Win32.RegistryKey registryKey = view.OpenSubKey(addinRegistryKey, true);

            if (registryKey != null)
            {
                Trace.WriteLine("@@@ Ixnenex found addinKey CU: " + registryKey.ToString());

                // GetValue returns null when LoadBehavior is absent, and Convert.ToInt32(null)
                // yields 0. A key with no LoadBehavior value is therefore also set to 3. A
                // non-numeric string value would throw FormatException, which is not caught here.
                int loadBehavior = Convert.ToInt32(registryKey.GetValue("LoadBehavior"));
                if (loadBehavior == 0)
                {
                    registryKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                    // Only the HKCU branch writes this second value. Passing an int without a kind
                    // stores it as a DWORD. The HKLM branch below writes only LoadBehavior.
                    registryKey.SetValue("LoadBehavior3", 3);

                    Trace.WriteLine("Ixnenex Return LoadBehavior3 CU");
                    Trace.WriteLine("@@@ Ixnenex Return LoadBehavior3 CU");
                    // The value is read back to confirm the write. A mismatch is only traced and
                    // does not change the control flow.
                    loadBehavior = Convert.ToInt32(registryKey.GetValue("LoadBehavior"));

                    if (loadBehavior != 3)
                    {
                        Trace.WriteLine("@@@ Ixnenex LoadBehavior is " + loadBehavior.ToString());
                    }
                }
                registryKey.Close();
            }
            view.Close();

            // The same steps repeat under HKLM in the same view. Opening this key writable usually
            // needs elevated rights.
            Microsoft.Win32.RegistryKey viewLM = Microsoft.Win32.RegistryKey.
            OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
            bit == Bitness.x86 ? RegistryView.Registry32 : RegistryView.Registry64);

            Microsoft.Win32.RegistryKey registryKeyLM = viewLM.OpenSubKey(addinRegistryKey, true);

            if (registryKeyLM != null)
            {
                Trace.WriteLine("@@@ Ixnenex found addinKey LM: " + registryKeyLM.ToString());

                // As in the HKCU branch, a missing value converts to 0 and is therefore reset.
                int loadBehavior = Convert.ToInt32(registryKeyLM.GetValue("LoadBehavior"));
                if (loadBehavior == 0)
                {
                    registryKeyLM.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);

                    Trace.WriteLine("Ixnenex Return LoadBehavior3 LM");
                    Trace.WriteLine("@@@ Ixnenex Return LoadBehavior3 LM");
                    // The value is read back for the same check as under HKCU, and a mismatch is
                    // only traced.
                    loadBehavior = Convert.ToInt32(registryKeyLM.GetValue("LoadBehavior"));

                    if (loadBehavior != 3)
                    {
                        Trace.WriteLine("@@@ Ixnenex LoadBehavior is " + loadBehavior.ToString());
                    }
                }
                registryKeyLM.Close();
            }
            viewLM.Close();
        }
        /// <summary>
        /// This may stay null. The Log wrapper below checks for that before every use.
        /// </summary>
        ILog log = null;
        public ProcessOperation(ILog log)
        {
            this.log = log;
        }
        /// <summary>
        /// Null-safe logging used by the registry helpers. Messages are dropped when no log was
        /// given to the constructor.
        /// </summary>
        private void Log(string message)
        {
            if (log != null)
            {
                log.Log(message);
            }
        }
        /// <summary>
        /// Maps each add-in enum value to a fixed record of ProgID, CLSID, type library id, product
        /// key prefix and product key path, and copies the caller's path into Path. The switch has
        /// no default branch, so any enum value not listed returns null. The catch also leaves the
        /// result null. Callers must check for null before passing the record on, because the
        /// registry helpers and Activate dereference it without checking.
        /// </summary>
        public AddinProtInfo GetAddinProtInfo(AddinCommandName addinCommandName, string path)
        {
            AddinProtInfo addinProtInfo = null;
            try
            {
                switch (addinCommandName)
                {
                    // A placeholder record for Unknown. RegisterOrUnregister returns before using
                    // any record when the command is Unknown, so this entry is never written to
                    // the registry by that path.
                    case AddinCommandName.Unknown:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Unknown",
                            FullAddinName = "Unknown",
                            ProtID = "Unknown.Unknown",
                            ProtDesc = "Unknown Object",
                            ProtClsID = "{90000000-0000-0000-0000-000000000000}",
                            TypeLibClsid = "{90000000-0000-0000-0000-000000000000}",
                            Path = path,
                            ProductKeyPrefix = "AAAAA",
                            ProductProtKey = "Ixnenex" + "\\" + "Unknown"
                        };
                        break;
                    case AddinCommandName.WordLinkChecker:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Word Link Checker",
                            FullAddinName = "Link Checker for Microsoft Word",
                            ProtID = "ObdelixLMWThread.LMWThread",
                            ProtDesc = "LMWThread Object",
                            ProtClsID = "{F72AE9EB-5E36-4E5A-9984-2C9A2471A9F8}",
                            TypeLibClsid = "{A35CA996-5AC2-4512-916A-F2763E04782A}",
                            Path = path,
                            ProductKeyPrefix = "WLNC3",
                            ProductProtKey = "Add-in Express" + "\\" + "Link Checker for Microsoft Word"
                        };
                        break;
                    case AddinCommandName.OutlookCollection:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "IxneNex Add-ins Collection for Microsoft Outlook",
                            FullAddinName = "IxneNex Add-ins Collection",
                            ProtID = "ObdelixOlColThread.OlColThread",
                            ProtDesc = "OlColThread Object",
                            ProtClsID = "{0A2AEC93-800A-49FD-9951-C50BA34D9B15}",
                            TypeLibClsid = "{B588121B-59CA-4038-85DB-7F6F92DBD4A2}",
                            Path = path,
                            ProductKeyPrefix = "TCLL6",
                            ProductProtKey = "Ixnenex" + "\\" + "Collection for Microsoft Outlook"
                        };
                        break;
                    // Apart from Addin, this record matches OutlookCollection field for field.
                    // Registering either one writes the same ProgID and CLSID keys, and
                    // unregistering either one removes them for both.
                    case AddinCommandName.OutlookCollectionBusiness:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "IxneNex Add-ins Collection for Microsoft Outlook",
                            FullAddinName = "IxneNex Add-ins Collection",
                            ProtID = "ObdelixOlColThread.OlColThread",
                            ProtDesc = "OlColThread Object",
                            ProtClsID = "{0A2AEC93-800A-49FD-9951-C50BA34D9B15}",
                            TypeLibClsid = "{B588121B-59CA-4038-85DB-7F6F92DBD4A2}",
                            Path = path,
                            ProductKeyPrefix = "TCLL6",
                            ProductProtKey = "Ixnenex" + "\\" + "Collection for Microsoft Outlook"
                        };
                        break;
                    // Shares the type library with the other collection entries but has its own
                    // ProgID, CLSID and key prefix. It can therefore be registered alongside them.
                    case AddinCommandName.OutlookCollectionTerminalUsers:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "IxneNex Add-ins Collection for Microsoft Outlook",
                            FullAddinName = "IxneNex Add-ins Collection",
                            ProtID = "ObdelixOlColThread.OlColTerminalUsersThread",
                            ProtDesc = "OlColTerminalUsersThread Object",
                            ProtClsID = "{0A2AEC93-800A-CCCC-9951-C50BA34D9B15}",
                            TypeLibClsid = "{B588121B-59CA-4038-85DB-7F6F92DBD4A2}",
                            Path = path,
                            ProductKeyPrefix = "TCTU6",
                            ProductProtKey = "Ixnenex" + "\\" + "Collection for Microsoft Outlook"
                        };
                        break;
                    // ProtDesc here matches the collection entries' description. It is only used
                    // as the default value of the ProgID and CLSID keys.
                    case AddinCommandName.OutlookAutoBccBusiness:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "IxneNex Auto BCC for Microsoft Outlook",
                            FullAddinName = "Auto BCC for Outlook",
                            ProtID = "ObdelixAutoBCCThread.AutoBCCThread",
                            ProtDesc = "OlColThread Object",
                            ProtClsID = "{839F43C1-94D6-4F09-B147-504F46FA7E20}",
                            TypeLibClsid = "{ACDDCC0D-E66C-4366-9A63-821D3AA26A5B}",
                            Path = path,
                            ProductKeyPrefix = "KBCC6",
                            ProductProtKey = "Ixnenex" + "\\" + "Auto BCC for Outlook"
                        };
                        break;
                    case AddinCommandName.OutlookTemplatePhrasesBusiness:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "IxneNex Template Phrases for Microsoft Outlook",
                            FullAddinName = "IxneNex Template Phrases",
                            ProtID = "ObdelixTPOThread.TPOThread",
                            ProtDesc = "OTPThread Object",
                            ProtClsID = "{3BCA6BF9-FB1E-44F8-87E8-ED50137717D0}",
                            TypeLibClsid = "{C07CA75E-1F1B-4014-B1E7-5E82A4750B76}",
                            Path = path,
                            ProductKeyPrefix = "KTPK5",
                            ProductProtKey = "Ixnenex" + "\\" + "Template Phrases for Microsoft Outlook"
                        };
                        break;
                    case AddinCommandName.OutlookOutgoingEmailCheckerBusiness:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "IxneNex Outgoing Email Checker for Microsoft Outlook",
                            FullAddinName = "IxneNex Outgoing Email Checker",
                            ProtID = "ObdelixOECHThread.OECHThread",
                            ProtDesc = "OECHThread Object",
                            ProtClsID = "{362889CB-E7B0-4926-A593-B6E8900E388B}",
                            TypeLibClsid = "{94753D64-3E97-468A-ADAF-41D131A2BF69}",
                            Path = path,
                            ProductKeyPrefix = "TCHK3",
                            ProductProtKey = "Ixnenex" + "\\" + "Outgoing Email Checker for Microsoft Outlook"
                        };
                        break;
                    case AddinCommandName.OutlookSendersTimeZoneBusiness:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "IxneNex Sender's Time Zone for Microsoft Outlook",
                            FullAddinName = "IxneNex Sender's Time Zone",
                            ProtID = "ObdelixSTZThread.STZThread",
                            ProtDesc = "STZThread Object",
                            ProtClsID = "{240BB6BE-EF0F-4778-8FCE-4E1980D101F0}",
                            TypeLibClsid = "{D38A9788-8E57-4C43-A1B7-76ABCBFCC97D}",
                            Path = path,
                            ProductKeyPrefix = "TSTZ3",
                            ProductProtKey = "Ixnenex" + "\\" + "Sender Time Zone for Outlook"
                        };
                        break;
                    // The four suite editions share FullAddinName and TypeLibClsid but differ in
                    // ProgID and CLSID. Each edition therefore gets its own class registration.
                    case AddinCommandName.UltimateSuite:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Ultimate Suite for Microsoft Excel",
                            FullAddinName = "Ultimate Suite for Microsoft Excel",
                            ProtID = "ObdelixProColThread.ProColPersonalThread22",
                            ProtDesc = "ProColThread Object",
                            ProtClsID = "{B4D2E01C-6BB9-4BE8-0022-BB93B5A90B2E}",
                            TypeLibClsid = "{CB7F792F-442A-4296-0022-0807B6A077BF}",
                            Path = path,
                            ProductKeyPrefix = "USP22",
                            ProductProtKey = "Ixnenex" + "\\" + "Ultimate Suite for Microsoft Excel"
                        };
                        break;
                    case AddinCommandName.UltimateSuiteBusiness:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Ultimate Suite for Microsoft Excel, Business edition",
                            FullAddinName = "Ultimate Suite for Microsoft Excel",
                            ProtID = "ObdelixProColThread.ProColBusinessThread22",
                            ProtDesc = "ProColThread Object",
                            ProtClsID = "{B4D2E01C-0000-BBBB-0022-BB93B5A90B2E}",
                            TypeLibClsid = "{CB7F792F-442A-4296-0022-0807B6A077BF}",
                            Path = path,
                            ProductKeyPrefix = "USB22",
                            ProductProtKey = "Ixnenex" + "\\" + "Ultimate Suite for Microsoft Excel"
                        };
                        break;
                    case AddinCommandName.UltimateSuiteBusinessTerminal:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Ultimate Suite for Microsoft Excel, Terminal Server edition",
                            FullAddinName = "Ultimate Suite for Microsoft Excel",
                            ProtID = "ObdelixProColThread.ProColBusinessTerminalThread22",
                            ProtDesc = "ProColThread Object",
                            ProtClsID = "{B4D2E01C-0000-FFFF-0022-BB93B5A90B2E}",
                            TypeLibClsid = "{CB7F792F-442A-4296-0022-0807B6A077BF}",
                            Path = path,
                            ProductKeyPrefix = "UST22",
                            ProductProtKey = "Ixnenex" + "\\" + "Ultimate Suite for Microsoft Excel"
                        };
                        break;
                    case AddinCommandName.UltimateSuiteTerminalUsers:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Ultimate Suite for Microsoft Excel, Terminal Users edition",
                            FullAddinName = "Ultimate Suite for Microsoft Excel",
                            ProtID = "ObdelixProColThread.ProColTerminalUsersThread22",
                            ProtDesc = "ProColThread Object",
                            ProtClsID = "{B4D2E01C-0000-CCCC-0022-BB93B5A90B2E}",
                            TypeLibClsid = "{CB7F792F-442A-4296-0022-0807B6A077BF}",
                            Path = path,
                            ProductKeyPrefix = "UST22",
                            ProductProtKey = "Ixnenex" + "\\" + "Ultimate Suite for Microsoft Excel"
                        };
                        break;
                    // TypeLibClsid is empty for this and the following Excel wizard entries.
                    // AddClassesRegistryForAddin still creates the TypeLib subkey for them, with
                    // an empty default value.
                    case AddinCommandName.MergeTables:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Merge Tables Wizard for Excel",
                            FullAddinName = "Merge Tables Wizard for Excel",
                            ProtID = "ObdelixMTWThread.MTWThread",
                            ProtDesc = "MTWThread Object",
                            ProtClsID = "{E64C0B74-5118-4B04-BC2B-600E1E1D59A2}",
                            TypeLibClsid = string.Empty,
                            Path = path,
                            ProductKeyPrefix = "EMTW7",
                            ProductProtKey = "Ixnenex" + "\\" + "Merge Tables Wizard for Excel"
                        };
                        break;
                    case AddinCommandName.DuplicateRemover:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Duplicate Remover for Excel",
                            FullAddinName = "Duplicate Remover for Excel",
                            ProtID = "ObdelixDREThread.DREThread",
                            ProtDesc = "DREThread Object",
                            ProtClsID = "{584482F3-1EFA-48A5-AA4A-DA2E06B0A54C}",
                            TypeLibClsid = string.Empty,
                            Path = path,
                            ProductKeyPrefix = "EDRW7",
                            ProductProtKey = "Ixnenex" + "\\" + "Duplicate Remover for Excel"
                        };
                        break;
                    case AddinCommandName.ConsolidateWorksheets:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Consolidate Worksheets Wizard for Excel",
                            FullAddinName = "Consolidate Worksheets Wizard for Excel",
                            ProtID = "ObdelixCDWThread.CDWThread",
                            ProtDesc = "CDWThread Object",
                            ProtClsID = "{71F1D9BB-7D0F-49D7-A0AC-91F183E562CD}",
                            TypeLibClsid = string.Empty,
                            Path = path,
                            ProductKeyPrefix = "ECNW7",
                            ProductProtKey = "Ixnenex" + "\\" + "Consolidate Worksheets Wizard for Excel"
                        };
                        break;
                    case AddinCommandName.MergeDuplicates:
                        // MarketingName and FullAddinName differ here. The product key path
                        // follows FullAddinName, not the marketing name.
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Merge Duplicates for Excel",
                            FullAddinName = "Combine Rows Wizard for Excel",
                            ProtID = "ObdelixCRWThread.CRWThread",
                            ProtDesc = "CRWThread Object",
                            ProtClsID = "{62529BB5-CE91-4DC4-AF84-FB43344B50B0}",
                            TypeLibClsid = string.Empty,
                            Path = path,
                            ProductKeyPrefix = "ECRW7",
                            ProductProtKey = "Ixnenex" + "\\" + "Combine Rows Wizard for Excel"
                        };
                        break;
                    case AddinCommandName.MergeCells:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Merge Cells Wizard",
                            FullAddinName = "Merge Cells Wizard",
                            ProtID = "ObdelixMCWThread.CoObdelixMCWThread",
                            ProtDesc = "CoObdelixMCWThread Object",
                            ProtClsID = "{D748B71A-9F4F-4AF3-A5EE-978B844A7D9F}",
                            TypeLibClsid = string.Empty,
                            Path = path,
                            ProductKeyPrefix = "EMCW7",
                            ProductProtKey = "Ixnenex" + "\\" + "Merge Cells Wizard"
                        };
                        break;
                    // As in the previous entry, ProductProtKey and FullAddinName use the second
                    // name rather than MarketingName.
                    case AddinCommandName.TextToolKit:
                        addinProtInfo = new AddinProtInfo
                        {
                            Addin = addinCommandName,
                            MarketingName = "Text Tool Kit for Excel",
                            FullAddinName = "Cell Cleaner for Excel",
                            ProtID = "ObdelixEDMThread.EDMThread",
                            ProtDesc = "EDMThread Object",
                            ProtClsID = "{C2294B55-F148-4A27-B0D1-A855B4ACF712}",
                            TypeLibClsid = string.Empty,
                            Path = path,
                            ProductKeyPrefix = "ECLN7",
                            ProductProtKey = "Ixnenex" + "\\" + "Cell Cleaner for Excel"
                        };
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("@@@ Ixnenex addinProtInfo Error: " + ex.Message);
            }
            // This is null for an unlisted enum value or after an exception.
            return addinProtInfo;
        }
        /// <summary>
        /// Validates the operation and add-in, then dispatches to one registry helper. The helpers'
        /// bool results are discarded, so failures surface only through the log, and for the check
        /// operations through a message box. The path parameter only gates the register operations.
        /// The written server path comes from addinProtInfo.Path.
        /// </summary>
        public void RegisterOrUnregister(Operation operation, AddinCommandName addinCommandName, AddinProtInfo addinProtInfo, string path)
        {
            Trace.WriteLine("@@@ SyteRen RegisterOrUnregister start");

            Trace.WriteLine("@@@ SyteRen operation: " + operation.ToString());
            Trace.WriteLine("@@@ SyteRen addinCommandName: " + addinCommandName.ToString());
            Trace.WriteLine("@@@ SyteRen path: " + path);

            // Unknown operations and Unknown add-ins do nothing. This also keeps the placeholder
            // record out of the registry.
            if (operation == Operation.Unknown)
                return;

            if (addinCommandName == AddinCommandName.Unknown)
                return;

            // Any exception raised during dispatch is traced here instead of reaching the caller.
            try
            {
                switch (operation)
                {
                    case Operation.RegisterIxnenexLoaderPERUSER:
                        // An empty path stops registration silently. A null path throws
                        // NullReferenceException on .Length, which the catch below traces.
                        if (path.Length == 0)
                            return;

                        AddRegistryInfoToCurrentUser(addinProtInfo);
                        break;
                    case Operation.RegisterIxnenexLoaderPERMACHINE:
                        if (path.Length == 0)
                            return;

                        AddRegistryInfoToLocalMachine(addinProtInfo);
                        break;
                    // Unregistering does not look at path, so it works even when the install
                    // location is unknown.
                    case Operation.UnRegisterIxnenexLoaderPERUSER:
                        ClearRegistryInfoForCurrentUser(addinProtInfo);
                        break;
                    case Operation.UnRegisterIxnenexLoaderPERMACHINE:
                        ClearRegistryInfoForLocalMachine(addinProtInfo);
                        break;
                    // The check operations may show a modal error box when the ProgID key is
                    // missing.
                    case Operation.CheckIxnenexLoaderPERUSER:
                        CheckRegistryInfoForCurrentUser(addinProtInfo);
                        break;
                    case Operation.CheckIxnenexLoaderPERMACHINE:
                        CheckRegistryInfoForLocalMachine(addinProtInfo);
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("@@@ Ixnenex operation Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Creates the add-in object from ProtID and reads Property4 as the activation flag. When
        /// the flag is false, it calls Method6 with the supplied key and name and reads the flag
        /// again. Type.GetTypeFromProgID returns null when the ProgID is not registered, which
        /// leads to the "Not found" branch. A cast failure or a failing member call is traced by
        /// the catch. The operation and addinCommandName parameters are not read.
        /// </summary>
        public void Activate(Operation operation, AddinCommandName addinCommandName, AddinProtInfo addinProtInfo, string registrationname, string registrationkey)
        {
            try
            {
                log.Log("@@@ IXNENEX @@@ Activate start"); 

                // This resolves only after the ProgID and CLSID entries exist. For a class
                // registered under LocalServer32, creating it starts the registered executable.
                Type type = Type.GetTypeFromProgID(addinProtInfo.ProtID);
                if (type != null)
                {
                    object obj = Activator.CreateInstance(type);
                    if (obj != null)
                    {
                        // Method1 receives the product key path and key prefix before Property4 is
                        // read. Deactivate keeps the same order.
                        obj.GetType().InvokeMember(
                               "Method1", BindingFlags.InvokeMethod, null, obj, new object[]{
                                    addinProtInfo.ProductProtKey, 
                                    addinProtInfo.ProductKeyPrefix});

                        // Property4 must return a bool. Any other type makes this unboxing cast
                        // throw InvalidCastException into the catch.
                        bool isActivated = (bool)obj.GetType().InvokeMember(
                                "Property4", BindingFlags.GetProperty, null, obj, null);

                        if (!isActivated)
                        {
                            log.Log("@@@ IXNENEX @@@ is not activates.");

                            log.Log("@@@ IXNENEX @@@ try to activate.");
                            log.Log("@@@ IXNENEX @@@ REGISTRATIONNAME = " + registrationname);
                            // Only whether the key is empty is logged, never its value.
                            log.Log("@@@ IXNENEX @@@ REGISTRATIONKEY = " + (string.IsNullOrEmpty(registrationkey) ? "<empty>" : "<hidden>"));
                            // Property10 is read and logged before Method6 is called. A non-string
                            // result would fail this cast.
                            string hid = (string)obj.GetType().InvokeMember(
                                "Property10", BindingFlags.GetProperty, null, obj, null);
                            log.Log("@@@ IXNENEX @@@ HardwareID = " + hid);


                            // The arguments are passed key first, then name, which is the reverse
                            // of Activate's own parameter order.
                            obj.GetType().InvokeMember(
                                    "Method6", BindingFlags.InvokeMethod, null, obj, new object[]{
                                    registrationkey, 
                                    registrationname});

                            // The flag is re-read so the log reports the state after Method6, not
                            // before.
                            isActivated = (bool)obj.GetType().InvokeMember(
                                "Property4", BindingFlags.GetProperty, null, obj, null);

                            if (!isActivated)
                            {
                                log.Log("@@@ IXNENEX @@@ addin has not been activated.");
                            }
                            else
                            {
                                log.Log("@@@ IXNENEX @@@ addin succesfully activated.");
                            }

                            // The COM reference is released only in the not-activated branch. The
                            // already-activated path logs and returns.
                            Marshal.ReleaseComObject(obj);
                        }
                        else
                        {
                            log.Log("@@@ IXNENEX @@@ addin already activated.");
                        }
                    }
                    else
                    {
                        Trace.WriteLine("@@@ Could not create instance of " + addinProtInfo.ProtID);
                    }
                }
                else
                {
                    log.Log("@@@ IXNENEX @@@ Not found " + addinProtInfo.ProtID);

                    Trace.WriteLine("@@@ Not found " + addinProtInfo.ProtID);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("@@@ Ixnenex @@@ Activate error: " + ex.Message);
            }
        }

        /// <summary>
        /// Mirrors Activate. It calls Method1, reads Property4, and calls Method4 with no arguments
        /// when the flag is true. It reads the flag again in every case, traces if it is still
        /// true, and then releases the object. Progress goes only to Trace, not to the log.
        /// </summary>
        public void Deactivate(Operation operation, AddinCommandName addinCommandName, AddinProtInfo addinProtInfo)
        {
            Trace.WriteLine("@@@ Ixnenex @@@ Deactivate");

            try
            {
                Type type = Type.GetTypeFromProgID(addinProtInfo.ProtID);
                if (type != null)
                {
                    object obj = Activator.CreateInstance(type);
                    if (obj != null)
                    {
                        obj.GetType().InvokeMember(
                               "Method1", BindingFlags.InvokeMethod, null, obj, new object[]{
                                    addinProtInfo.ProductProtKey, 
                                    addinProtInfo.ProductKeyPrefix});

                        bool isActivated = (bool)obj.GetType().InvokeMember(
                                "Property4", BindingFlags.GetProperty, null, obj, null);

                        if (isActivated)
                        {
                            Trace.WriteLine("@@@ Ixnenex @@@ Activated");

                            obj.GetType().InvokeMember(
                                    "Method4", BindingFlags.InvokeMethod, null, obj, new object[] { });

                            Trace.WriteLine("@@@ Ixnenex @@@ After deactivate");
                        }

                        // This second read runs whether or not Method4 was called, so an object
                        // that was already inactive is simply read again.
                        isActivated = (bool)obj.GetType().InvokeMember(
                                "Property4", BindingFlags.GetProperty, null, obj, null);

                        if (isActivated)
                        {
                            Trace.WriteLine("@@@ Ixnenex @@@ Unsucessful deactivate");
                        }

                        Marshal.ReleaseComObject(obj);
                    }
                    else
                    {
                        Trace.WriteLine("@@@ Could not create instance of " + addinProtInfo.ProtID);
                    }
                }
                else
                {
                    Trace.WriteLine("@@@ Not found " + addinProtInfo.ProtID);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("@@@ Ixnenex @@@ Deactivate error: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the class entries under HKCU\Software\Classes through the 64-bit view and then
        /// the 32-bit view. On a 32-bit OS, Registry64 opens the 32-bit view, so the same entries
        /// are written twice to one place. An exception in the first view skips the second view and
        /// returns false after logging.
        /// </summary>
        private bool AddRegistryInfoToCurrentUser(AddinProtInfo addin)
        {
            try
            {
                Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser,
                                                        Microsoft.Win32.RegistryView.Registry64);
                // Software is opened read-only and only Classes is opened writable, because writes
                // happen only under Classes. A missing Software key gives a
                // NullReferenceException, which the catch turns into false.
                Microsoft.Win32.RegistryKey localKey =
                                         softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);
                // AddClassesRegistryForAddin rethrows its errors, so a failed write ends up in
                // this method's catch.
                AddClassesRegistryForAddin(localKey, addin);

                softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser,
                                                        Microsoft.Win32.RegistryView.Registry32);
                localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);
                AddClassesRegistryForAddin(localKey, addin);
                return true;
            }
            catch (Exception ex)
            {
                this.Log(
                        string.Format("Exception when try to add registry info  the '{0}' addin: {1}", addin.MarketingName, ex.Message));
                this.Log("Please send this info to the support@ixnenex.com " + ex.Message);
                return false;
            }
            finally
            {
            }
            
        }

        /// <summary>
        /// Same as the HKCU variant but under HKLM. Without write rights there, OpenSubKey with
        /// writable true throws SecurityException, which is logged and returns false.
        /// </summary>
        private bool AddRegistryInfoToLocalMachine(AddinProtInfo addin)
        {
            try
            {
                Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                        Microsoft.Win32.RegistryView.Registry64);
                Microsoft.Win32.RegistryKey localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);

                AddClassesRegistryForAddin(localKey, addin);

                softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                        Microsoft.Win32.RegistryView.Registry32);
                localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);
                AddClassesRegistryForAddin(localKey, addin);
                return true;
            }
            catch (Exception ex)
            {
                this.Log(
                        string.Format("Exception when try to add registry info  the '{0}' addin: {1}", addin.MarketingName, ex.Message));
                this.Log("Please send this info to the support@ixnenex.com " + ex.Message);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Removes the ProgID and CLSID trees from HKCU\Software\Classes in both views. As with
        /// adding, a failure in the 64-bit view stops the method before the 32-bit view is
        /// processed.
        /// </summary>
        private bool ClearRegistryInfoForCurrentUser(AddinProtInfo addin)
        {
            try
            {
                Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser,
                                                        Microsoft.Win32.RegistryView.Registry64);
                Microsoft.Win32.RegistryKey localKey =
                                         softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);
                ClearClassesRegistryForAddin(localKey, addin);

                softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser,
                                                        Microsoft.Win32.RegistryView.Registry32);
                localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);
                ClearClassesRegistryForAddin(localKey, addin);
                return true;
            }
            catch (Exception ex)
            {
                this.Log(
                        string.Format("Exception when try to clear the '{0}' addin: {1}", addin.MarketingName, ex.Message));
                this.Log("Please send this info to the support@ixnenex.com " + ex.Message);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// HKLM counterpart of the clear routine. It needs the same write rights as registration
        /// there.
        /// </summary>
        private bool ClearRegistryInfoForLocalMachine(AddinProtInfo addin)
        {
            try
            {
                Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.RegistryKey.
                                                       OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                       Microsoft.Win32.RegistryView.Registry64);
                Microsoft.Win32.RegistryKey localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);
                ClearClassesRegistryForAddin(localKey, addin);

                softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                        Microsoft.Win32.RegistryView.Registry32);
                localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);
                ClearClassesRegistryForAddin(localKey, addin);
                return true;
            }
            catch (Exception ex)
            {
                this.Log(
                        string.Format("Exception when try to clear the '{0}' addin: {1}", addin.MarketingName, ex.Message));
                this.Log("Please send this info to the support@ixnenex.com " + ex.Message);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Reports success when the ProgID key exists in either view. Because of ||, the 32-bit
        /// view is read only when the 64-bit view lacks the key. Classes is opened writable even
        /// though nothing is written, so a key that cannot be opened for writing throws. That path
        /// returns false through the catch without showing the message box.
        /// </summary>
        private bool CheckRegistryInfoForCurrentUser(AddinProtInfo addin)
        {
            try
            {
                bool result = false;

                Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.RegistryKey.
                                                       OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser,
                                                       Microsoft.Win32.RegistryView.Registry64);
                Microsoft.Win32.RegistryKey localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);

                result = CheckClassesRegistryForAddin(localKey, addin);

                softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser,
                                                        Microsoft.Win32.RegistryView.Registry32);
                localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);

                result = result || CheckClassesRegistryForAddin(localKey, addin);

                // The message box appears only when both views were read and neither has the
                // ProgID key.
                if (!result)
                {
                    ShowCheckMessage(addin);
                }
                return result;
            }
            catch (Exception ex)
            {
                this.Log(
                        string.Format("Exception when try to clear the '{0}' addin: {1}", addin.MarketingName, ex.Message));
                this.Log("Please send this info to the support@ixnenex.com " + ex.Message);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// HKLM counterpart of the check routine, with the same short-circuit and exception
        /// behaviour.
        /// </summary>
        private bool CheckRegistryInfoForLocalMachine(AddinProtInfo addin)
        {
            try
            {
                bool result = false;

                Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.RegistryKey.
                                                       OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                       Microsoft.Win32.RegistryView.Registry64);
                Microsoft.Win32.RegistryKey localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);

                result = CheckClassesRegistryForAddin(localKey, addin);

                softwareKey = Microsoft.Win32.RegistryKey.
                                                        OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                        Microsoft.Win32.RegistryView.Registry32);
                localKey =
                                        softwareKey.OpenSubKey("Software").OpenSubKey("Classes", true);

                result = result || CheckClassesRegistryForAddin(localKey, addin);

                if (!result)
                {
                    ShowCheckMessage(addin);
                }
                return result;
            }
            catch (Exception ex)
            {
                this.Log(
                        string.Format("Exception when try to clear the '{0}' addin: {1}", addin.MarketingName, ex.Message));
                this.Log("Please send this info to the support@ixnenex.com " + ex.Message);
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Shows a modal error box with an OK button, using the add-in's MarketingName as the
        /// title. It blocks the calling thread until the user closes it.
        /// </summary>
        private void ShowCheckMessage(AddinProtInfo addin)
        {
            System.Windows.Forms.MessageBox.Show(
                "Your antivirus or domain policy doesn't allow one of the Ixnenex components to register correctly in your system." + Environment.NewLine
                                            + " Please report about this issue to support@ixnenex.com",
                             addin.MarketingName,
                             MessageBoxButtons.OK,
                             MessageBoxIcon.Error);
        }

        /// <summary>
        /// Builds two trees under the given Classes key. Under ProtID it sets the description as
        /// the default value and adds a Clsid subkey holding ProtClsID. Under CLSID\ProtClsID it
        /// sets the description and adds LocalServer32, ProgID, TypeLib and Version subkeys.
        /// CreateSubKey opens existing keys, so running it again overwrites the values in place.
        /// </summary>
        private void AddClassesRegistryForAddin(Microsoft.Win32.RegistryKey localKey, AddinProtInfo addin)
        {
            try
            {
                // A null Classes key is turned into an ArgumentException. The catch below logs it
                // and rethrows, so the calling helper logs the same failure a second time.
                if (localKey == null)
                {
                    Log("Key not found");
                    throw new ArgumentException("ClearRegistryForAddin.localKey");
                }

                Microsoft.Win32.RegistryKey registryAddinKey = localKey.CreateSubKey(addin.ProtID);

                if (registryAddinKey != null)
                {
                    registryAddinKey.SetValue(string.Empty, addin.ProtDesc);
                    Microsoft.Win32.RegistryKey keyClsid = registryAddinKey.CreateSubKey("Clsid");
                    if (keyClsid != null)
                    {
                        keyClsid.SetValue(string.Empty, addin.ProtClsID);
                    }
                }

                // If Classes has no CLSID subkey, this second tree is skipped without error. The
                // ProgID tree above is still written.
                Microsoft.Win32.RegistryKey clsidKey = localKey.OpenSubKey("CLSID",  true);

                if (clsidKey != null)
                {
                    Microsoft.Win32.RegistryKey clsidAddinKey = clsidKey.CreateSubKey(addin.ProtClsID);
                    if (clsidAddinKey != null)
                    {
                        clsidAddinKey.SetValue(string.Empty, addin.ProtDesc);
                        Microsoft.Win32.RegistryKey localServer32 = clsidAddinKey.CreateSubKey("LocalServer32");
                        if (localServer32 != null)
                        {
                            // Path is joined to the executable name with no separator, so it must
                            // end with a backslash. For example, "C:\App\" gives
                            // "C:\App\IxnenexLoader.exe", while "C:\App" gives
                            // "C:\AppIxnenexLoader.exe".
                            localServer32.SetValue(string.Empty, addin.Path + "IxnenexLoader.exe");
                        }

                        Microsoft.Win32.RegistryKey progId = clsidAddinKey.CreateSubKey("ProgID");
                        if (progId != null)
                        {
                            progId.SetValue(string.Empty, addin.ProtID);
                        }

                        Microsoft.Win32.RegistryKey typeLib = clsidAddinKey.CreateSubKey("TypeLib");
                        if (typeLib != null)
                        {
                            // An empty TypeLibClsid still creates this subkey, holding an empty
                            // default value.
                            typeLib.SetValue(string.Empty, addin.TypeLibClsid);
                        }

                        Microsoft.Win32.RegistryKey version = clsidAddinKey.CreateSubKey("Version");
                        if (version != null)
                        {
                            // The version is fixed at "1.0" whatever add-in is registered.
                            version.SetValue(string.Empty, "1.0");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("AddClassesRegistryForAddin: " + ex.Message);
                // A bare throw keeps the original exception and stack trace for the caller's
                // handler.
                throw;
            }
        }


        /// <summary>
        /// Deletes the ProtID tree and the CLSID\ProtClsID tree when each is present. Each key is
        /// opened first because DeleteSubKeyTree throws when the named subkey does not exist.
        /// Nothing here catches exceptions, so the calling helper logs any failure and returns
        /// false.
        /// </summary>
        private void ClearClassesRegistryForAddin(Microsoft.Win32.RegistryKey localKey, AddinProtInfo addin)
        {
            if (localKey == null)
            {
                Log("Key not found");
                throw new ArgumentException("ClearRegistryForAddin.localKey");
            }

            Microsoft.Win32.RegistryKey registryAddinKey = localKey.OpenSubKey(addin.ProtID);
            if (registryAddinKey != null)
            {
                localKey.DeleteSubKeyTree(addin.ProtID);
            }

            // With no CLSID subkey, only the ProgID tree is removed.
            Microsoft.Win32.RegistryKey clsidKey = localKey.OpenSubKey("CLSID", true);

            if (clsidKey != null)
            {
                Microsoft.Win32.RegistryKey clsidAddinKey = clsidKey.OpenSubKey(addin.ProtClsID);
                if (clsidAddinKey != null)
                {
                    clsidKey.DeleteSubKeyTree(addin.ProtClsID);
                }
            }
        }

        /// <summary>
        /// Tests only that the ProtID key exists. It does not look at the CLSID tree or the
        /// LocalServer32 path.
        /// </summary>
        private bool CheckClassesRegistryForAddin(Microsoft.Win32.RegistryKey localKey, AddinProtInfo addin)
        {
            if (localKey == null)
            {
                Log("Key not found");
                throw new ArgumentException("ClearRegistryForAddin.localKey");
            }

            Microsoft.Win32.RegistryKey registryAddinKey = localKey.OpenSubKey(addin.ProtID);
            if (registryAddinKey == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the Classes routines, this expects a hive root, because it opens Software under
        /// the given key itself. It then deletes the vendor subkey's FullAddinName tree, and only
        /// when that tree exists.
        /// </summary>
        private void ClearRegistrySettingsForAddin(Microsoft.Win32.RegistryKey localKey, AddinProtInfo addin)
        {
            if (localKey == null)
            {
                Log("Key not found");
                throw new ArgumentException("ClearRegistryForAddin.localKey");
            }

            Microsoft.Win32.RegistryKey softwareKey = localKey.OpenSubKey("Software");
            if (softwareKey != null)
            {
                // The vendor key is opened writable because DeleteSubKeyTree is called on it.
                // Software itself stays read-only.
                Microsoft.Win32.RegistryKey abelbitsKey = softwareKey.OpenSubKey("Ixnenex", true);
                if (abelbitsKey != null)
                {
                    // This existence check prevents DeleteSubKeyTree from throwing when the add-in
                    // has no settings tree.
                    Microsoft.Win32.RegistryKey addinKey = abelbitsKey.OpenSubKey(addin.FullAddinName);
                    if (addinKey != null)
                    {
                        abelbitsKey.DeleteSubKeyTree(addin.FullAddinName);
                    }
                }
            }
        }
    }
}
