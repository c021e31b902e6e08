// Stands in for the profiler libraries' check whether a snapshot function can have source code.
using JetBrains.Common.Util.Metadata;

namespace JetBrains.DotTrace.DataStructures.Navigation;

public static class NavigateToCodeHelpers
{
  public static bool CanNavigate(FunctionUIDm fuid) => fuid.Id != 0;
}
