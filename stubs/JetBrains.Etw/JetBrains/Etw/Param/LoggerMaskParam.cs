// Stands in for the ETW collector's log mask parameter.
namespace JetBrains.Etw.Param
{
  public sealed class LoggerMaskParam(EtwCollectorLogMask mask) : ICollectorParam
  {
    public string ToCommandLine() => "--log-mask=" + (uint)mask;
  }
}
