// Stands in for one command-line parameter of the ETW collector.
namespace JetBrains.Etw.Param
{
  public interface ICollectorParam
  {
    string ToCommandLine();
  }
}
