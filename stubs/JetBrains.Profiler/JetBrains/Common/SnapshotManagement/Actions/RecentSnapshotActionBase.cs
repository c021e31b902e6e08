// Stands in for the profiler libraries' base of the snapshot-list actions: the data they act on, shown for the selected snapshots and run on them.
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;

namespace JetBrains.Common.SnapshotManagement.Actions;

public abstract class RecentSnapshotActionBase
{
  public static readonly DataConstant<IReadOnlyList<IRecentSnapshot>> RecentSnapshots = new("RecentSnapshots");

  /// <summary>Shown when some snapshots are selected.</summary>
  protected virtual bool Update(IDataContext context, ActionPresentation presentation, IReadOnlyList<IRecentSnapshot> artefacts) =>
    artefacts.Count > 0;

  protected virtual void Execute(IDataContext context, IReadOnlyList<IRecentSnapshot> artefacts)
  {
  }

  /// <summary>The component of the action's context, else the context's data of that name.</summary>
  protected static T? GetComponentOrData<T>(IDataContext context, DataConstant<T> data) where T : class =>
    context.TryGetComponent<T>() ?? context.GetData(data);
}
