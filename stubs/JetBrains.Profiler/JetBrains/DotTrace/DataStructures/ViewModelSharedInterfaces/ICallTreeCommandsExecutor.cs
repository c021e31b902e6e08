// Stands in for the profiler libraries' commands of a converted snapshot's call tree.
using JetBrains.Common.Util.Metadata;

namespace JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;

public interface ICallTreeCommandsExecutor
{
  // Selects the function in the call tree.
  void Navigate(FunctionUIDm fuid);
}
