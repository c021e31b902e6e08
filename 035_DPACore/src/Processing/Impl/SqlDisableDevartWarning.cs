/*
 * Derives a live ShowWarning flag from three sources: the monitor's assembly-reference flag, the
 * application-wide auto-disable setting, and the set of requested inspections.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Settings;
using DPA.Core.Util;

namespace DPA.Core.Processing.Impl
{
  // do not remove, used in Component model
  [UsedImplicitly]
  public class SqlDisableDevartWarning
  {
    public IProperty<bool> ShowWarning { get; }

    public SqlDisableDevartWarning([NotNull] ISqlDisableDevartMonitor sqlDisableDevartMonitor,
      [NotNull] IEnableInspectionsSettings enableInspectionsSettings,
      [NotNull] JetBrains.Application.Settings.ISettingsStore settingsStore, [NotNull] IShellLocks locks, Lifetime lifetime)
    {
      var isSqlNeedToDisable = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide).GetValueProperty2(lifetime
        , DpaSettings.IsSqlAutoDisableExpr, ApartmentForNotifications.Primary(locks));
      // The flag is recomputed whenever any input changes. It is true only when the assembly is
      // referenced, auto-disable is on and at least one SQL issue type is requested, so with no
      // SQL inspection requested the warning never shows.
      ShowWarning = IPropertyEx.Select(
        (enableInspectionsSettings.RequestedInspections.ToProperty(lifetime, "EnabledInspections"),
          sqlDisableDevartMonitor.IsSqlDisabled, isSqlNeedToDisable),
        "ShowWarning",
        (requested, isDevart, autoDisable) =>
          isDevart && autoDisable && IssueTypeEx.SqlIssues.Any(issueType => requested[issueType]));
    }
  }
}
