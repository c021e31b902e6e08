/*
 * Adds an open-in-performance-viewer action to the recent snapshot list. It is limited to Windows
 * NT hosts that have the viewer opener zone, and it sits last in IdeOpenInViewerActionGroup.
 * Update enables the action only when three things hold: a PerformanceViewerProfilingArtifactUtils
 * is available from the data context, exactly one snapshot is selected, and that snapshot's
 * configuration info is PerformanceInfo. Execute looks up the same utility and passes it the
 * selected snapshot to open.
 */
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.DotTrace.Features.ShellComponents.Local.RecentSnapshots;
using JetBrains.DotTrace.Features.ShellComponents.Local.RecentSnapshots.Live;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Util;
using System.Collections.Generic;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell;
using JetBrains.Common.Util.Shell.ActionsRevised;
using JetBrains.Common.Util.Shell.Remoting.Zones;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Windows.Api.Primitives;
using JetBrains.UI.Icons;



namespace JetBrains.DotTrace.Ide.Core.Common.Actions.SnapshotList
{
  [Action(typeof(JetBrains.Common.Resources.Resources.Strings), nameof(JetBrains.Common.Resources.Resources.Strings.DotTrace_OpenInPerformanceActionText),Id = 32590)]
  [ZoneMarker(typeof(IWindowsNtHostZone))]
  [ZoneMarker(typeof(IViewerOpenerZone))]
  public class IdeOpenInPerformanceViewerAction : RecentSnapshotActionBase, IInsertLast<IdeOpenInViewerActionGroup>
  {
    protected override bool Update(IDataContext context, ActionPresentation presentation,
      IReadOnlyList<IRecentSnapshot> artefacts)
    {
      // The utility is looked up under the ProfilingArtifactUtilsData key, and a null result
      // disables the action.
      var portableArtefacts = GetComponentOrData<PerformanceViewerProfilingArtifactUtils>(context, PerformanceViewerProfilingArtifactUtils.ProfilingArtifactUtilsData);
      // The null-conditional on Configuration makes a snapshot without a configuration disable the
      // action instead of throwing.
      return portableArtefacts != null &&
             artefacts.IsSingle() &&
             artefacts[0].Configuration?.Info is PerformanceInfo;
    }

    protected override void Execute(IDataContext context, IReadOnlyList<IRecentSnapshot> artefacts)
    {
        var artefactUtils = GetComponentOrData<PerformanceViewerProfilingArtifactUtils>(context, PerformanceViewerProfilingArtifactUtils.ProfilingArtifactUtilsData);
        // First() is the single selected snapshot, because Update accepted only single-item
        // selections.
        artefactUtils.Open(artefacts.First());
    }
  }
}
