// Stands in for the profiler libraries' tracker of the active snapshot's component container.
using JetBrains.Application.Components;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.Features.Remoting.Interfaces;

namespace JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;

public interface IActiveSnapshotComponentTracker
{
  // Null while no snapshot is active.
  IDataProvider<IComponentContainer> Provider { get; }
  IComponentContainer Value { get; }
  void SetContainer(IDataProvider<ContainerBuildResult> source);
  void SetNull();
}
