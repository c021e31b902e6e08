/*
 * Snapshot-level front for the merged navigation-info provider, which it reaches through an
 * accessor instead of holding the provider directly.
 */
using JetBrains.Common.Util;
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Metadata.Navigation;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.Features.SnapshotSelector.Selectors.DalAdapters;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.SnapshotComponents;

[SnapshotComponent]
public class NavigationInfoProvider : INavigationInfoProviderMerged
{
  private readonly IAccessor<INavigationInfoProviderMerged> myNavigationInfoProviderAccessor;

  public NavigationInfoProvider(Lifetime lifetime, IAccessor<INavigationInfoProviderMerged> navigationInfoProviderAccessor)
  {
    myNavigationInfoProviderAccessor = navigationInfoProviderAccessor;
  }

  /// <summary>
  /// Each call opens a short-lived lifetime, gets the provider from the accessor under it and
  /// returns that provider's call-tree navigation info; the lifetime ends once the lambda returns.
  /// </summary>
  public CallTreeNavigationInfo GetNavigationInfo(FunctionUIDm fuid)
  {
    return Lifetime.Using(lt => myNavigationInfoProviderAccessor.Get(lt).GetNavigationInfo(fuid));
  }
}
