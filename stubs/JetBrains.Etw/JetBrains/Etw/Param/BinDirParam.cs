// Stands in for the ETW collector's binaries folder parameter.
namespace JetBrains.Etw.Param
{
  public sealed class BinDirParam(string dir) : ICollectorParam
  {
    public string ToCommandLine() => "--bin-dir=\"" + dir + "\"";
  }
}
