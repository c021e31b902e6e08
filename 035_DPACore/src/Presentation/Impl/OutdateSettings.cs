/*
 * Exposes the ASP issue outdate timeout as a live read-only property built from two
 * solution-scoped settings: a day count and an enable flag. The property stays subscribed for the
 * given lifetime and recomputes whenever either setting changes.
 */
using System;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;

namespace DPA.Core.Presentation.Impl
{
  [UsedImplicitly]
  public class OutdateSettings : OutdateSettingsBase
  {
    public OutdateSettings(
      ISettingsStore settingsStore,
      ISolution solution,
      IShellLocks locks,
      Lifetime lifetime)
    {
      var boundStore = settingsStore.BindToContextLive(lifetime,
        ContextRange.Custom(solution.ToDataContext(), solution.ToDataContext()));

      // Notifications for both source properties are delivered on the primary apartment tied to
      // the shell locks.
      AspIssuesOutdateTimeout = boundStore.GetValueProperty2(
          lifetime,
          DpaSettings.AspIssuesOutdateTimeoutExpr,
          ApartmentForNotifications.Primary(locks))
        .CombineCustom(
          boundStore.GetValueProperty2(
            lifetime,
            DpaSettings.AspIssuesOutdateTimeoutEnableExpr,
            ApartmentForNotifications.Primary(locks)),
          nameof(AspIssuesOutdateTimeout),
          (days, isEnabled) =>
            {
              // When disabled, the result is null whatever the day count; when enabled with 7, it
              // is a seven-day TimeSpan.
              if (!isEnabled)
                return default(TimeSpan?);
              return TimeSpan.FromDays(days);
            })
        .AsReadOnly(lifetime);
    }

    public override IReadonlyProperty<TimeSpan?> AspIssuesOutdateTimeout { get; }
  }
}
