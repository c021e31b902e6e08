// Stands in for the profiler libraries' navigation from a snapshot function to its source code.
using JetBrains.Common.Util.Metadata;

namespace JetBrains.DotTrace.DataStructures.Navigation;

public interface INavigateToCode
{
  bool CanNavigate(FunctionUIDm fuid);

  void Navigate(FunctionUIDm fuid, bool transferFocus);

  void NavigateToSingleMatchSilently(FunctionUIDm fuid);
}
