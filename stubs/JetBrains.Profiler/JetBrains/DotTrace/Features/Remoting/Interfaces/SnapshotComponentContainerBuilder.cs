// Stands in for the profiler libraries' snapshot container builder: reads the profiler stand-in's snapshot description and
// builds a child container of the snapshot's components (those of the catalog marked as snapshot components, created on demand).
using System;
using System.IO;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.DataStructures.Other;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DotTrace.Features.Remoting.Interfaces;

[ShellComponent]
public class SnapshotComponentContainerBuilder : ISnapshotComponentContainerBuilder
{
  // A snapshot of the profiler stand-in is its data file with the description beside it.
  public bool IsSnapshotSignatureSupported(FileSystemPath path) =>
    File.Exists(path.FullPath) && File.Exists(path.FullPath + ".json");

  public IDataProvider<ContainerBuildResult> BuildSnapshotComponentContainer(Lifetime lifetime, FileSystemPath path, string artefactName,
    SnapshotOpeningScenario scenario, IComponentContainer parent)
  {
    try
    {
      var container = new ComponentContainer(lifetime, parent as ComponentContainer).Register(new RecentSnapshot(path, false));
      var catalog = parent.TryGetComponent<ComponentCatalog>();
      if (catalog != null) container.Register(catalog.ComponentsMarkedWith(typeof(SnapshotComponentAttribute)));
      return DataProviders.Create(ContainerBuildResult.Success(container));
    }
    catch (Exception)
    {
      return DataProviders.Create(ContainerBuildResult.Error(ContainerResult.BuildError));
    }
  }
}
