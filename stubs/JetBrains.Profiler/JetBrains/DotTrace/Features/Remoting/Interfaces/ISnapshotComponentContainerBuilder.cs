// Stands in for the profiler libraries' builder of an opened snapshot's component container.
using JetBrains.Application.Components;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.DataStructures.Other;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DotTrace.Features.Remoting.Interfaces;

public interface ISnapshotComponentContainerBuilder
{
  bool IsSnapshotSignatureSupported(FileSystemPath path);

  IDataProvider<ContainerBuildResult> BuildSnapshotComponentContainer(Lifetime lifetime, FileSystemPath path, string artefactName,
    SnapshotOpeningScenario scenario, IComponentContainer parent);
}
