/*
 * Adds a global-scope menu action with id 9950 that navigates from the current code context to a
 * profiler snapshot. Its menu text comes from a resource string. All lookup and navigation
 * behaviour is inherited from the context navigation base class, parameterized with
 * NavigateToSnapshotProvider. IInsertLast places the action at the end of the
 * ContextNavigateOpenInGroup menu.
 */
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.Controls.BulbMenu.Anchors;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures;
using JetBrains.DotTrace.DataStructures.DataContexts;
using JetBrains.DotTrace.Ide.Core.Common.Resources;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Navigation;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Menu;
using JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;
using JetBrains.Util;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Shortcuts;
using JetBrains.ReSharper.Feature.Services.Navigation.CustomNavigation;
using JetBrains.ReSharper.Feature.Services.Navigation;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.Navigation;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.ReSharper.Psi.CSharp;

namespace JetBrains.DotTrace.Ide.Core.Common.Actions.Navigation
{
  [Action(
    typeof(LocateInSnapshotAction),
    nameof(Title),
    ShortcutScope = ShortcutManager.ShortcutScope.Global,
    Id = 9950
  )]
  public class LocateInSnapshotAction : ContextNavigationActionBase<NavigateToSnapshotProvider>, IInsertLast<ContextNavigateOpenInGroup>
  {
    /// <summary>
    /// The Action attribute refers to this property through nameof(Title), so the menu text is read
    /// from here.
    /// </summary>
    public static string Title => Strings.LocateInSnapshotAction_ActionText;
  }
}
