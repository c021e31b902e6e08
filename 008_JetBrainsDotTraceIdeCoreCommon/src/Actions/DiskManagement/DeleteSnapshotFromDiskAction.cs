/*
 * Extends the shared remove-from-disk action for snapshots. The action is enabled only when an
 * IIdePrepareSnapshotRemove component can be found, and that component is told about each snapshot
 * just before it is deleted.
 */
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Common.Resources.Resources;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.DotTrace.DataStructures;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions.DiskManagement
{
  [Action(typeof(Strings), "Common_RemoveFromDiskActionText", Id = 80104, DefaultShortcutText = "Delete")]
  public class DeleteSnapshotFromDiskAction : RemoveFromDiskAction
  {
    protected override bool Update(IDataContext context, ActionPresentation presentation,
      IReadOnlyList<IRecentSnapshot> artefacts)
    {
      // The Try variant yields null when no such component is available, and the return below
      // checks for that.
      var prepareSnapshotRemove = context.TryGetDotTraceComponent<IIdePrepareSnapshotRemove>();
      return base.Update(context, presentation, artefacts) && prepareSnapshotRemove != null;
    }

    /// <summary>
    /// Runs once per artifact before its deletion. The non-Try getter relies on the component that
    /// Update checked for.
    /// </summary>
    protected override void OnBeforeDelete(IDataContext context, IRecentSnapshot artifact) =>
      context.GetDotTraceComponent<IIdePrepareSnapshotRemove>().BeforeDeleteSnapshot(artifact);
  }
}
