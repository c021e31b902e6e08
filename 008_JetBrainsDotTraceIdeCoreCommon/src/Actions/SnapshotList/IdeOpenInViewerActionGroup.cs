/*
 * Declares the action group that the open-in-viewer actions join through IInsertFirst and
 * IInsertLast. The Embedded insert style places its items inline in whichever menu contains it,
 * such as the snapshot list context menu, rather than in a submenu.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Common.SnapshotManagement.Actions;
using JetBrains.Common.SnapshotManagement.Actions.SnapshotsUtils;
using JetBrains.Common.SnapshotManagement.Actions.SnapshotsUtils.Impl;
using JetBrains.DotTrace.Ide.Core.Common.Resources;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents;
using JetBrains.Profiler;
using JetBrains.Profiler.Zones;
using Strings = JetBrains.DotTrace.Ide.Core.Common.Resources.Strings;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions.SnapshotList
{
  [ActionGroup(ActionGroupInsertStyles.Embedded)]
  public class IdeOpenInViewerActionGroup : IAction
  {
  }
}
