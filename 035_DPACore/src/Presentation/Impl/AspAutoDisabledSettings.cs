/*
 * Exposes the application-wide settings that govern automatic disabling of ASP duration
 * inspections as live read-only properties, and writes them back. The constructor binds one
 * application-wide settings context and derives each property from it, with change notifications
 * delivered on the primary apartment of the shell locks. The frame size is stored in milliseconds
 * and mapped to a TimeSpan. Each setter first records the change in the solution statistics. It
 * then stores the auto-disabled flag and writes the opposite value into the indexed
 * enable-inspections entry for the same issue type, so auto-disabling an inspection also switches
 * it off in the same context.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Processing;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace DPA.Core.Presentation.Impl
{
  [UsedImplicitly]
  public class AspAutoDisabledSettings : IAspAutoDisabledSettings
  {
    private readonly DPA.Core.Session.ISolutionStatistics mySolutionStatistics;
    /// <summary>
    /// Lives for the constructor's lifetime; the properties and all three setters read and write
    /// through this one application-wide context.
    /// </summary>
    private readonly IContextBoundSettingsStoreLive myApplicationWideSettings;

    public AspAutoDisabledSettings(
      ISettingsStore settingsStore,
      ISolution solution,
      IShellLocks locks,
      ISqlDisableDevartMonitor sqlDisableDevartMonitor,
      DPA.Core.Session.ISolutionStatistics solutionStatistics,
      Lifetime lifetime)
    {
      mySolutionStatistics = solutionStatistics;
      myApplicationWideSettings = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);

      AutoDisableAspInspectionsEventsPerFrameCount = myApplicationWideSettings
        .GetValueProperty2(lifetime, DpaSettings.AutoDisableAspInspectionsEventsPerFrameCountExpr,
          ApartmentForNotifications.Primary(locks)).AsReadOnly(lifetime);

      // Converts the stored millisecond count, e.g. a stored 1500 becomes a TimeSpan of 1.5
      // seconds.
      AutoDisableAspInspectionsFrameSize = myApplicationWideSettings
        .GetValueProperty2(lifetime, DpaSettings.AutoDisableAspInspectionsFrameSizeExpr,
          ApartmentForNotifications.Primary(locks))
        .Select("AutoDisableAspInspectionsFrameSizeTimespan",
          ms => TimeSpan.FromMilliseconds(ms)).AsReadOnly(lifetime);

      IsAutoDisabledAspControllerActionDurationInspection = myApplicationWideSettings
        .GetValueProperty2(lifetime, DpaSettings.IsAutoDisabledAspControllerActionDurationExpr,
          ApartmentForNotifications.Primary(locks)).AsReadOnly(lifetime);

      IsAutoDisabledAspHandlerDurationInspection = myApplicationWideSettings
        .GetValueProperty2(lifetime, DpaSettings.IsAutoDisabledAspHandlerDurationExpr,
          ApartmentForNotifications.Primary(locks)).AsReadOnly(lifetime);

      IsAutoDisabledAspViewComponentDurationInspection = myApplicationWideSettings
        .GetValueProperty2(lifetime, DpaSettings.IsAutoDisabledAspViewComponentDurationExpr,
          ApartmentForNotifications.Primary(locks)).AsReadOnly(lifetime);

      IsOnAutoDisableAspInspections = myApplicationWideSettings
        .GetValueProperty2(lifetime, DpaSettings.IsOnAutoDisableAspInspectionsExpr,
          ApartmentForNotifications.Primary(locks)).AsReadOnly(lifetime);
    }

    public IReadonlyProperty<int> AutoDisableAspInspectionsEventsPerFrameCount { get; }
    public IReadonlyProperty<TimeSpan> AutoDisableAspInspectionsFrameSize { get; }
    public IReadonlyProperty<bool> IsAutoDisabledAspControllerActionDurationInspection { get; }
    public IReadonlyProperty<bool> IsAutoDisabledAspHandlerDurationInspection { get; }
    public IReadonlyProperty<bool> IsAutoDisabledAspViewComponentDurationInspection { get; }
    public IReadonlyProperty<bool> IsOnAutoDisableAspInspections { get; }

    public void SetIsAutoDisabledAspControllerActionDurationInspection(bool isAutoDisabled)
    {
      // Statistics are recorded before the store is written, and are recorded even when the stored
      // flag already equals isAutoDisabled.
      LogStatistics(isAutoDisabled, IssueType.AspControllerActionDuration);

      myApplicationWideSettings.SetValue(DpaSettings.IsAutoDisabledAspControllerActionDurationExpr, isAutoDisabled);
      // Inverted on purpose: passing true writes false for this issue type in the enable map, and
      // false re-enables it; other issue types keep their entries.
      myApplicationWideSettings.SetIndexedValue(DpaSettings.EnableInspectionsExpr,
        IssueType.AspControllerActionDuration, !isAutoDisabled);
    }

    public void SetIsAutoDisabledAspHandlerDurationInspection(bool isAutoDisabled)
    {
      LogStatistics(isAutoDisabled, IssueType.AspHandlerDuration);

      myApplicationWideSettings.SetValue(DpaSettings.IsAutoDisabledAspHandlerDurationExpr, isAutoDisabled);
      myApplicationWideSettings.SetIndexedValue(DpaSettings.EnableInspectionsExpr,
        IssueType.AspHandlerDuration, !isAutoDisabled);
    }

    public void SetIsAutoDisabledAspViewComponentDurationInspection(bool isAutoDisabled)
    {
      LogStatistics(isAutoDisabled, IssueType.AspViewComponentDuration);

      myApplicationWideSettings.SetValue(DpaSettings.IsAutoDisabledAspViewComponentDurationExpr, isAutoDisabled);
      myApplicationWideSettings.SetIndexedValue(DpaSettings.EnableInspectionsExpr,
        IssueType.AspViewComponentDuration, !isAutoDisabled);
    }

    /// <summary>
    /// True counts an auto-disable for the issue type, false counts a re-enable of a disabled
    /// inspection.
    /// </summary>
    private void LogStatistics(bool isAutoDisabled, IssueType issueType)
    {
      if (isAutoDisabled)
        mySolutionStatistics.AutoDisableInspection(issueType);
      else
        mySolutionStatistics.EnableDisabledInspection(issueType);
    }
  }
}
