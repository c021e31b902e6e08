// Stands in for the profiler's kind of a function identity.
namespace JetBrains.Common.Util.Metadata
{
  public enum FunctionType
  {
    Method
  }
}
