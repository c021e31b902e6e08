/*
 * Builds the counter session settings for the monitoring protocol from the solution's stored
 * monitoring settings and keeps them current. The constructor binds a live settings view for the
 * solution, loads a first snapshot into a property and then subscribes to settings changes. When
 * any of six watched entries changes, a fresh snapshot is loaded under a main-thread read lock and
 * replaces the property value, which consumers read or subscribe to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DPA.Monitoring.Counters;
using DPA.Monitoring.Services;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.DataFlow;
using JetBrains.DPA.Ide.Rider.Monitoring.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.Threading;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Rider.Monitoring
{
  [UsedImplicitly]
  public class MonitoringSettingsService : IMonitoringSettingsService
  {
    private readonly IShellLocks myLocks;

    public MonitoringSettingsService(Lifetime lifetime, ISettingsStore settingsStore,
      ISolution solution, IShellLocks locks)
    {
      myLocks = locks;
      // Binding to the solution's data context makes every read return the values in effect for
      // this solution, and the binding lives as long as the lifetime.
      myBoundSettings = settingsStore.BindToContextLive(lifetime,
        ContextRange.Custom(solution.ToDataContext(), solution.ToDataContext()));

      // myBoundSettings must already be assigned here, because LoadSettings reads every value
      // through it.
      myCounterProtocolSessionSettings =
        new Property<CounterProtocolSessionSettings>(nameof(MonitoringSettingsService), LoadSettings());

      SubscribeSettingsUpdate(lifetime, settingsStore, myBoundSettings,
        () => { myCounterProtocolSessionSettings.SetValue(LoadSettings()); });
    }

    private readonly Property<CounterProtocolSessionSettings> myCounterProtocolSessionSettings;

    private void SubscribeSettingsUpdate(Lifetime lifetime,
      ISettingsStore settingsStore,
      IContextBoundSettingsStoreLive boundSettings,
      Action update)
    {
      // These six schema entries are exactly the ones LoadSettings reads, and a change to any
      // other entry is ignored. A setting added to LoadSettings must also be listed here, or edits
      // to it will not refresh the snapshot.
      var countersExpr = settingsStore.Schema.GetIndexedEntry<MonitoringSettings, string, bool>(
        MonitoringSettings.CountersExpr);

      var counterProvidersGuids = settingsStore.Schema.GetIndexedEntry<MonitoringSettings, string, Guid>(
        MonitoringSettings.CounterProvidersGuidsExpr);

      var metricsExpr = settingsStore.Schema.GetIndexedEntry<MonitoringSettings,
        string, bool>(
        MonitoringSettings.MetricsExpr);

      var countersRefreshIntervalExpr =
        settingsStore.Schema.GetScalarEntry<MonitoringSettings, int>(
          MonitoringSettings.CountersRefreshIntervalExpr);

      var maxTimeSeriesExpr =
        settingsStore.Schema.GetScalarEntry<MonitoringSettings, int>(
          MonitoringSettings.MaxTimeSeriesExpr);

      var maxHistogramsExpr =
        settingsStore.Schema.GetScalarEntry<MonitoringSettings, int>(
          MonitoringSettings.MaxHistogramsExpr);

      boundSettings.Changed.Advise(lifetime, args =>
      {
        if (args.ChangedEntries.Contains(countersExpr) ||
            args.ChangedEntries.Contains(counterProvidersGuids) ||
            args.ChangedEntries.Contains(metricsExpr) ||
            args.ChangedEntries.Contains(countersRefreshIntervalExpr) ||
            args.ChangedEntries.Contains(maxTimeSeriesExpr) ||
            args.ChangedEntries.Contains(maxHistogramsExpr))
        {
          // The reload runs under a main-thread read lock tied to the lifetime, and its task is
          // not awaited, so the change handler returns at once.
          myLocks.StartMainRead(lifetime, update).NoAwait();
        }
      });
    }

    /// <summary>
    /// Reads the refresh interval, enabled counters, provider name-to-GUID map, enabled metrics,
    /// and time-series and histogram limits, in the argument order the
    /// CounterProtocolSessionSettings constructor takes.
    /// </summary>
    private CounterProtocolSessionSettings LoadSettings()
    {
      return new CounterProtocolSessionSettings(myBoundSettings.GetValue(
        MonitoringSettings.CountersRefreshIntervalExpr), GetAllEnabledEntries(
        MonitoringSettings.CountersExpr).ToList(),
        GetAllCounterProviders().ToDictionary(x => x.Key, x => x.Value),
        GetAllEnabledEntries(MonitoringSettings.MetricsExpr)
          .ToList(),
        myBoundSettings.GetValue(
          MonitoringSettings.MaxTimeSeriesExpr), myBoundSettings.GetValue(
          MonitoringSettings.MaxHistogramsExpr));
    }

    private IEnumerable<KeyValuePair<string, Guid>> GetAllCounterProviders()
    {
      var indexedEntry = myBoundSettings.Schema
        .GetIndexedEntry<MonitoringSettings, string, Guid>(
          MonitoringSettings.CounterProvidersGuidsExpr);

      var keyValuePairs = myBoundSettings.EnumIndexedValues(indexedEntry);

      // Each indexed entry comes back as an untyped key and value, which are cast here to the
      // string and Guid types declared in the schema.
      foreach (var (name, guid) in keyValuePairs)
        yield return new KeyValuePair<string, Guid>((string) name, (Guid) guid);
    }

    private IEnumerable<string> GetAllEnabledEntries(
      Expression<Func<MonitoringSettings, IIndexedEntry<string, bool>>> expr)
    {
      var indexedEntry = myBoundSettings.Schema
        .GetIndexedEntry(expr);
      var keyValuePairs =
        myBoundSettings.EnumIndexedValues(indexedEntry);

      // Only entries that are switched on and have a non-empty name are kept; for example, {"A":
      // true, "B": false, "": true} yields just "A".
      foreach (var (name, enabled) in keyValuePairs)
        if ((bool) enabled && !(string.IsNullOrEmpty((string) name)))
          yield return (string) name;
    }

    private readonly IContextBoundSettingsStoreLive myBoundSettings;

    public IProperty<CounterProtocolSessionSettings> CounterProtocolSessionSettings =>
      myCounterProtocolSessionSettings;
  }
}
