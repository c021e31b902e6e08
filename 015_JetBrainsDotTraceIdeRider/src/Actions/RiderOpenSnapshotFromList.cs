using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.DotTrace.DataStructures.Resources;

namespace JetBrains.DotTrace.Ide.Rider.Actions
{
  /// <summary>
  /// The default action of a snapshot row (double click, Enter): opens the one selected snapshot in a tab of the tool
  /// window.
  /// </summary>
  [Action(typeof(UIResources), nameof(UIResources.SnapshotList_Open_ActionText))]
  public class RiderOpenSnapshotFromList : RecentSnapshotActionBase
  {
    protected override bool Update(IDataContext context, ActionPresentation presentation, IReadOnlyList<IRecentSnapshot> artefacts) =>
      artefacts.Count == 1 && context.TryGetComponent<IDotTraceViewerApi>() != null;

    protected override void Execute(IDataContext context, IReadOnlyList<IRecentSnapshot> artefacts) =>
      context.TryGetComponent<IDotTraceViewerApi>().OpenSnapshot(artefacts[0].SnapshotPath, artefacts[0].Name.Value);
  }
}
