/*
 * Shared declarations for registering add-ins: processor bitness, the operations a run can
 * perform, the add-in identifiers, a plain property bag describing one add-in's registration data,
 * and a logging interface. They contain no logic, only types and values that other code fills in
 * and acts on.
 */
namespace SyteRen
{
  public enum Bitness
  {
    x86,
    x64
  }

  public enum Operation
  {
    /// <summary>
    /// Unknown is listed first, so it has the value 0 and is what an unset Operation holds by
    /// default.
    /// </summary>
    Unknown,
    RegisterIxnenexLoaderPERUSER,
    UnRegisterIxnenexLoaderPERUSER,
    RegisterIxnenexLoaderPERMACHINE,
    UnRegisterIxnenexLoaderPERMACHINE,
    CheckIxnenexLoaderPERUSER,
    CheckIxnenexLoaderPERMACHINE,
    Activate, 
    Deactivate,
    CopyMSI,
    SetLoadBehavior3
  }

  public enum AddinCommandName
  {
    /// <summary>
    /// Unknown is also 0 here, so it is the default value of any unassigned AddinCommandName field,
    /// including AddinProtInfo.Addin.
    /// </summary>
    Unknown,
    WordLinkChecker,
    OutlookCollection,
    OutlookCollectionBusiness,
    OutlookCollectionTerminalUsers,
    OutlookAutoBccBusiness,
    OutlookTemplatePhrasesBusiness,
    OutlookOutgoingEmailCheckerBusiness,
    OutlookSendersTimeZoneBusiness,
    UltimateSuite,
    UltimateSuiteBusiness,
    UltimateSuiteBusinessTerminal,
    UltimateSuiteTerminalUsers,
    MergeTables,
    DuplicateRemover,
    ConsolidateWorksheets,
    MergeDuplicates,
    MergeCells,
    TextToolKit
  }

  /// <summary>
  /// Every property is a public get/set with no checks, so any of them may be null or unset.
  /// </summary>
  public class AddinProtInfo
  {
    public AddinCommandName Addin { get; set; }
    public string MarketingName { get; set; }
    public string FullAddinName { get; set; }
    public string ProtID { get; set; }
    public string ProtDesc { get; set; }
    public string ProtClsID { get; set; }
    public string TypeLibClsid { get; set; }
    public string Path { get; set; }
    public string ProductKeyPrefix { get; set; }
    public string ProductProtKey { get; set; }
  }

  public interface ILog
  {
    /// <summary>
    /// A single method that receives one message string per call.
    /// </summary>
    void Log(string message);
  }
}
