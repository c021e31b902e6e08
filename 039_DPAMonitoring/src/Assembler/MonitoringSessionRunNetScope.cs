/*
 * Sets up the dependency scope for a monitored .NET run, layered over the parent builders plus the
 * data session's own builder. It reads the counter settings once, registers the event handlers and
 * providers as lifetime-bound singletons, then builds most handlers immediately so they exist for
 * the whole scope. Three inspection handlers are built only when their shared setting is on at
 * construction time.
 */
using System.Linq;
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using DPA.Core.DataSessionScope;
using DPA.Monitoring.Counters;
using DPA.Monitoring.Services;
using DPA.Monitoring.Services.EventHandlers;
using JetBrains.Collections.Viewable;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using BeatyBit.Armature;

namespace DPA.Monitoring.Assembler;

public class MonitoringSessionRunNetScope : StandardScope
{
  /// <summary>
  /// The data session's builder is appended to the parents, so types registered there can also be
  /// resolved from this scope.
  /// </summary>
  public MonitoringSessionRunNetScope(Lifetime lifetime, IDataSession dataSession,
    params Builder[] parentBuilders) : base(lifetime, parentBuilders.Append(dataSession.Builder).ToArray())
  {
    Builder.Treat<IDataSession>().AsInstance(dataSession);
    // The settings struct is copied out of the property here, so later changes to the settings
    // service's property are not seen by this scope.
    Builder.Treat<CounterProtocolSessionSettings>().AsInstance(Builder.Build<IMonitoringSettingsService>()
      .CounterProtocolSessionSettings
      .Value);

    Builder
      .Treat<CounterProducerConfiguration>()
      .AsCreatedWith((CounterProtocolSessionSettings settings) => new CounterProducerConfiguration(settings))
      .AsSingleton(lifetime);
    Builder.Treat<IHotspotsProvider>().AsCreated<HotspotsProvider>().AsSingleton(lifetime);
    Builder.Treat<CounterEventHandler>().AsIs().AsSingleton(lifetime);
    Builder.Treat<ExceptionEventHandler>().AsIs().AsSingleton(lifetime);
    Builder.Treat<GcEventHandler>().AsIs().AsSingleton(lifetime);
    Builder.Treat<MetricEventHandler>().AsIs().AsSingleton(lifetime);
    Builder.Treat<UiFreezeProvider>().AsIs().AsSingleton(lifetime);
    Builder.Treat<SqlCommandDurationEventHandler>().AsIs().AsSingleton(lifetime);
    Builder.Treat<HotspotsEventHandler>().AsIs().AsSingleton(lifetime);
    Builder.Treat<NetSessionControlHandler>().AsIs().AsSingleton(lifetime);
    Builder.Treat<RunNetScopeStatisticReport>().AsIs().AsSingleton(lifetime);
    var settingsService = Builder.Build<DPA.Core.Settings.IMonitoringSharedSettings>();
    // These Build calls create the singletons now rather than on first request; registration alone
    // would leave them unconstructed.
    Builder.Build<ExceptionEventHandler>();
    Builder.Build<CounterEventHandler>();
    Builder.Build<MetricEventHandler>();
    Builder.Build<GcEventHandler>();
    Builder.Build<NetSessionControlHandler>();
    Builder.Build<RunNetScopeStatisticReport>();
    // UiFreezeProvider is created only when the UI freeze inspection flag is on. The flag is
    // checked once, at scope creation.
    if (settingsService.IsEnabledUiFreezeInspection.Value)
    {
      Builder.Build<UiFreezeProvider>();
    }

    if (settingsService.IsEnabledPerformanceHotspotInspection.Value)
    {
      Builder.Build<HotspotsEventHandler>();
    }

    if (settingsService.IsEnabledSqlCommandDurationInspection.Value)
    {
      Builder.Build<SqlCommandDurationEventHandler>();
    }
  }

  /// <summary>
  /// Resolves the singleton built in the constructor, so every read returns the same handler's
  /// property.
  /// </summary>
  public IReadonlyProperty<bool> Finished
  {
    get { return Builder.Build<NetSessionControlHandler>().Finished; }
  }
}
