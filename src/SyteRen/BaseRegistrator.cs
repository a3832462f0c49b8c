namespace SyteRen
{
  public enum Bitness
  {
    x86,
    x64
  }

  public enum Operation
  {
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

  public interface ILog
  {
    void Log(string message);
  }
}
