// Stands in for the profiler libraries' action that deletes the selected snapshots' files.
using System.Collections.Generic;
using System.IO;
using JetBrains.Application.DataContext;

namespace JetBrains.Common.SnapshotManagement.Actions;

public class RemoveFromDiskAction : RecentSnapshotActionBase
{
  protected override void Execute(IDataContext context, IReadOnlyList<IRecentSnapshot> artefacts)
  {
    foreach (var artifact in artefacts)
    {
      OnBeforeDelete(context, artifact);
      File.Delete(artifact.SnapshotPath.FullPath);
    }
  }

  protected virtual void OnBeforeDelete(IDataContext context, IRecentSnapshot artifact)
  {
  }
}
