/*
 * Sets up a dependency scope for frontend monitoring. It hands out two objects taken from
 * FrontendMonitoringComponents, maps the monitoring settings interfaces to concrete singletons,
 * and registers stubs and an exporter that it builds at the end. Every singleton here is tied to
 * the lifetime passed in. MonitoringProtocolStatistics is not constructed directly; it is read
 * from a DpaExternalProcess that the builder resolves.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using DPA.Monitoring.Services;
using JetBrains.DPA.Ide.Rider.Monitoring;
using JetBrains.DPA.Ide.Rider.Monitoring.Settings;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;
using DPA.Core.ShellComponents;
using DPA.Core.Settings;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;

namespace JetBrains.DPA.Ide.Rider.Assembler
{
  public class FrontendMonitoringScope : StandardScope
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<FrontendMonitoringScope>();

    public FrontendMonitoringScope(Lifetime lifetime, FrontendMonitoringComponents frontendMonitoringComponents, params Builder[] parentBuilders)
      : base(lifetime, parentBuilders)
    {
      // Both components come from the caller, so the scope returns those exact objects instead of
      // creating new ones.
      Builder.Treat<IMonitoringUsagesCollector>()
        .AsInstance(frontendMonitoringComponents.MonitoringUsagesCollector);
      Builder.Treat<FqnNavigator>()
        .AsInstance(frontendMonitoringComponents.FqnNavigator);

      Builder.Treat<IMonitoringSettingsService>()
        .AsCreated<MonitoringSettingsService>()
        .AsSingleton(lifetime);
      Builder.Treat<IMonitoringSharedSettings>()
        .AsCreated<MonitoringSharedSettings>()
        .AsSingleton(lifetime);
     
      
      Builder.Treat<FrontendMonitoringSettingsServiceStub>().AsIs().AsSingleton(lifetime);
      Builder.Treat<FrontendMonitoringSharedSettingsStub>().AsIs().AsSingleton(lifetime);
      
      Builder.Treat<SettingsToProtocolExporter>().AsIs().AsSingleton(lifetime);
      // The builder resolves DpaExternalProcess and returns its MonitoringProtocolStatistics
      // property. Anyone who asks for the statistics therefore gets the same object that the
      // process exposes.
      Builder.Treat<MonitoringProtocolStatistics>().AsCreatedWith<DpaExternalProcess>(factory => factory.MonitoringProtocolStatistics).AsSingleton(lifetime);
      Builder.Treat<MonitoringStatisticsStub>().AsIs().AsSingleton(lifetime);
      
      Builder.Treat<NavigatorStub>().AsIs().AsSingleton(lifetime);

      // Registration alone creates nothing. These Build calls create the five singletons while the
      // scope is being constructed, instead of waiting for someone to request them.
      Builder.Build<FrontendMonitoringSettingsServiceStub>();
      Builder.Build<FrontendMonitoringSharedSettingsStub>();
      Builder.Build<SettingsToProtocolExporter>();
      Builder.Build<MonitoringStatisticsStub>();
      Builder.Build<NavigatorStub>();
    }
  }
}
