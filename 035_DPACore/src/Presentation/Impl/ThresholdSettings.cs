/*
 * Keeps a live map from every issue type to its threshold, reading stored values from
 * solution-scoped settings and falling back to each type's own default. The constructor fills the
 * map once, then refreshes it when the thresholds entry changes. A one-second grouping event
 * collects the changes, so a burst of edits causes a single refresh. Writes through SetThreshold
 * go to the settings store and reach the map only through that same refresh path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Threading;
using JetBrains.Util;

namespace DPA.Core.Presentation.Impl
{
  [UsedImplicitly]
  public class ThresholdSettings : IThresholdSettings
  {
    private const int FallbackThreshold = 0;
    
    public ThresholdSettings(
        ISettingsStore settingsStore,
        ISolution solution,
        IShellLocks shellLocks,
        IIssueTypeServiceLocator<IIssueThresholdSettings> issueThresholdSettingsServiceLocator,
        Lifetime lifetime)
    {
      myIssueThresholdSettingsServiceLocator = issueThresholdSettingsServiceLocator;
      // Created before the first UpdateThresholds call, which assigns to it; starts empty.
      myViewableProperty = new ViewableProperty<IReadOnlyDictionary<IssueType, long>>(new Dictionary<IssueType, long>());
      myBoundSettings = settingsStore.BindToContextLive(lifetime,
        ContextRange.Custom(solution.ToDataContext(), solution.ToDataContext()));

      var thresholds = settingsStore.Schema.GetIndexedEntry(DpaSettings.ThresholdsExpr);
      var updateProvider = shellLocks.GroupingEvents.CreateEvent(
        lifetime,
        "DpaThresholdsUpdatedGrouping",
        TimeSpan.FromSeconds(1),
        Rgc.Guarded,
        UpdateThresholds);
      myBoundSettings.Changed.Advise(
        lifetime,
        args =>
          {
            // Only changes touching the thresholds entry trigger a refresh; other edits on the
            // same store are ignored.
            if (args.ChangedEntries.Contains(thresholds))
              updateProvider.Incoming.Fire();
          });
      
      UpdateThresholds();
      Thresholds = myViewableProperty;
    }

    private void UpdateThresholds()
    {
      var store = myBoundSettings.GetKey<DpaSettings>(SettingsOptimization.OptimizeDefault);
      // Every enum value gets an entry, so consumers can index the map by any IssueType. A type
      // with no stored value takes the DefaultValue of its settings, such as 500 ms in ticks for
      // SQL command duration.
      var dictionary = EnumEx.GetValues<IssueType>().ToDictionary(
        issueType => issueType,
        issueType => store.Thresholds.Get(issueType, GetDefaultThreshold(issueType)));
      myViewableProperty.Value = dictionary;
    }

    private long GetDefaultThreshold(IssueType issueType) => myIssueThresholdSettingsServiceLocator[issueType].DefaultValue;

    public void SetThreshold(IssueType type, long modelValue)
      => myBoundSettings.SetIndexedValue(DpaSettings.ThresholdsExpr, type, modelValue);

    public IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds { get; }

    private readonly IIssueTypeServiceLocator<IIssueThresholdSettings> myIssueThresholdSettingsServiceLocator;
    private readonly IViewableProperty<IReadOnlyDictionary<IssueType, long>> myViewableProperty;
    private readonly IContextBoundSettingsStoreLive myBoundSettings;
  }
}
