// Stands in for the profiler engine's host side of a profiling run: the cores that connect to it.
using System.Collections.Generic;
using JetBrains.DataFlow;

namespace JetBrains.Profiler.Profile;

public interface IHostProfileSubscription
{
  ICollectionEvents<ICoreHostProfile> Connections { get; }
  IReadOnlyCollection<CoreCloseWay> SupportedCoreCloseWays { get; }
}
