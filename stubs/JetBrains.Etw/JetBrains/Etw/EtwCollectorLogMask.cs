// Stands in for the ETW collector's log mask.
namespace JetBrains.Etw
{
  public enum EtwCollectorLogMask : uint
  {
    LOG_ALL = uint.MaxValue
  }
}
