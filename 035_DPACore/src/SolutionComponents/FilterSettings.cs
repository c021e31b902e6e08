/*
 * Keeps an observable snapshot of the DPA issue filters in step with the solution-scoped settings
 * store. The constructor binds the settings live to the solution context and listens for changes.
 * Only changes to the include or exclude filter entries rebuild the snapshot. A rebuild reads both
 * indexed entries, turns each enabled serialized string into an IssueFilter, and publishes a new
 * FilterState through the property. AddExcludeFilter writes back into the same store, so a new
 * exclude filter comes back into FilterState through that same change path.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing.Impl;
using DPA.Core.Settings;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.ContextBoundSettings;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Util;

namespace DPA.Core.SolutionComponents;

[SolutionComponent(InstantiationEx.LegacyDefault)]
public class FilterSettings : IFilterSettings
{
  /// <summary>
  /// Subscribing to Changed before the first UpdateFilterState means that a filter edit arriving in
  /// between still queues a refresh. As a result, FilterState holds a value before any consumer can
  /// read it. Changes to any other setting are ignored by the entry check.
  /// </summary>
  public FilterSettings(Lifetime lifetime, ISettingsStore settingsStore, IShellLocks shellLocks, ILogger logger, ISolution solution)
  {
    myLogger = logger;
    myProperty = new ViewableProperty<FilterState>();
    myBoundSettings = settingsStore.BindToContextLive(lifetime, ContextRange.Custom(solution.ToDataContext(), solution.ToDataContext()));

    var includeFiltersExpr = settingsStore.Schema.GetIndexedEntry(DpaSettings.IncludeFiltersExpr);
    var excludeFiltersExpr = settingsStore.Schema.GetIndexedEntry(DpaSettings.ExcludeFiltersExpr);

    myBoundSettings.Changed.Advise(lifetime,
      args =>
      {
        if (args.ChangedEntries.Contains(includeFiltersExpr) ||
            args.ChangedEntries.Contains(excludeFiltersExpr))
        {
          shellLocks.ExecuteOrQueue("dpaFiltersUpdated", UpdateFilterState);
        }
      });

    UpdateFilterState();
    FilterState = myProperty;
  }

  public IReadonlyProperty<FilterState> FilterState { get; }

  private void UpdateFilterState()
  {
    var includeFilters = GetFiltersList(DpaSettings.IncludeFiltersExpr);
    var excludeFilters = GetFiltersList(DpaSettings.ExcludeFiltersExpr);
    var filterState = new FilterState(includeFilters, excludeFilters);
    myProperty.Value = filterState;
  }

  /// <summary>
  /// Serves both the include and exclude entries, despite the local names. Only keys whose value is
  /// true are kept. A key that fails to parse is logged and skipped. An empty entry gives an empty
  /// list, not null.
  /// </summary>
  private List<IssueFilter> GetFiltersList(Expression<Func<DpaSettings, IIndexedEntry<string, bool>>> filtersExpr)
  {
    var indexedIncludeEntry = myBoundSettings.Schema.GetIndexedEntry(filtersExpr);
    var includeFiltersDictionary = myBoundSettings.EnumIndexedValues(indexedIncludeEntry);
    var includeFilters = new List<IssueFilter>(includeFiltersDictionary.Count);
    foreach (var (serializedFilterString, value) in includeFiltersDictionary)
    {
      if ((bool)value)
      {
        if (IssueFilterSettingsStringParser.TryParse((string)serializedFilterString, out var issueFilter))
        {
          includeFilters.Add(issueFilter);
        }
        else
        {
          myLogger.Error($"Can't parse DPA filter setting: {(string)serializedFilterString}");
        }
      }
    }

    return includeFilters;
  }

  /// <summary>
  /// Stores the filter's settings string as a key enabled with true. The resulting settings change
  /// then rebuilds FilterState.
  /// </summary>
  public void AddExcludeFilter(IssueFilter filter) =>
    myBoundSettings.SetIndexedValue(DpaSettings.ExcludeFiltersExpr, IssueFilterSettingsStringParser.ToSettingsString(filter), true);
  
  
  private readonly ILogger myLogger;
  private readonly ViewableProperty<FilterState> myProperty;
  private readonly IContextBoundSettingsStoreLive myBoundSettings;
}
