// Stands in for the profiler libraries' source of a snapshot function's navigation info.
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Metadata.Navigation;

namespace JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;

public interface INavigationInfoProviderMerged
{
  /// <summary>Null when the function has no source (native code, special nodes).</summary>
  CallTreeNavigationInfo? GetNavigationInfo(FunctionUIDm fuid);
}
