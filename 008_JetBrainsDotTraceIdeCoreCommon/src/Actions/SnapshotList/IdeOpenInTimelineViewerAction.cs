/*
 * Adds an open-in-standalone-viewer action with the dotTrace icon, placed first in
 * IdeOpenInViewerActionGroup. Update adds four conditions to the base OpenInViewerActionImpl
 * check: a recent snapshot utility is present, exactly one snapshot is selected, that utility is a
 * DotTraceRecentSnapshotsUtilsBase, and it reports the snapshot as supported. Execute opens the
 * snapshot through the utility and passes along the IDE open reason.
 */
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.DotTrace.DataStructures;
using JetBrains.DotTrace.DataStructures.DataContexts;
using JetBrains.DotTrace.DataStructures.resources.DotTraceCore.ThemedIcons;
using JetBrains.DotTrace.Features.RecentSnapshots;
using JetBrains.DotTrace.Ide.Core.Common.Resources;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Util;
using System.Collections.Generic;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Windows.Api.Primitives;
using JetBrains.UI.Icons;



namespace JetBrains.DotTrace.Ide.Core.Common.Actions.SnapshotList
{
  [Action(
    typeof(Strings),
    nameof(Strings.Ide_OpenInStandalone_ActionText),
    Icon = typeof(DotTraceCoreThemedIcons.DotTrace16))]
  public class IdeOpenInTimelineViewerAction : OpenInViewerActionImpl, IInsertFirst<IdeOpenInViewerActionGroup>
  {
    protected override bool Update(IDataContext context, ActionPresentation presentation, IReadOnlyList<IRecentSnapshot> artefacts)
    {
      var artefactUtils = GetComponentOrData<IRecentSnapshotsUtils>(context, RecentSnapshotsUtils.ProfilingArtifactUtilsData);
      // The conditions short-circuit left to right, so IsSupported runs only after the pattern
      // match has both type-tested the utility and bound it to dotTraceUtils.
      return
        base.Update(context, presentation, artefacts) && 
        artefactUtils != null && 
        artefacts.IsSingle() && 
        artefactUtils is DotTraceRecentSnapshotsUtilsBase dotTraceUtils && dotTraceUtils.IsSupported(artefacts[0]);
    }

    protected override void Execute(IDataContext context, IReadOnlyList<IRecentSnapshot> artefacts)
    {
      var artefactUtils = GetComponentOrData<IRecentSnapshotsUtils>(context, RecentSnapshotsUtils.ProfilingArtifactUtilsData);
      var ideOpenReason = context.GetDotTraceComponent<IdeOpenReason>();
      // The reason is sent as text, and Reason?.ToString() passes null when no reason is set.
      artefactUtils.Open(artefacts.First(), ideOpenReason.Reason?.ToString());
    }
  }
}
