// Stands in for the profiler libraries' registration of an opened snapshot's properties with remote (out-of-process) viewers; none runs here.
using JetBrains.Application.Components;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Features.Remoting.Helpers;

public static class PropertyRegistratorHelper
{
  public static void RegisterSnapshotRemoteProperties(IDataProvider<IComponentContainer> container, Lifetime lifetime)
  {
  }
}
