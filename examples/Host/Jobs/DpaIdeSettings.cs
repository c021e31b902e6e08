// Plays the IDE's solution scope for the DPA thresholds: 035's threshold settings over the options pages' settings store, 037's
// setter that sends them to the backend's model, and the backend's (040) reading of them; and the monitoring scope's
// settings (038) that its exporters send to the same model, as 040's monitoring settings read them.
using System.Collections.Generic;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using JetBrains.Common.ArmatureExtension;
using DPA.Core.ShellComponents;
using JetBrains.Application.Threading;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Rider.Assembler;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;
using JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend;
using JetBrains.DPA.Protocol.Backend.Monitoring;
using JetBrains.DPA.Protocol.Backend.DpaSolutionScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Reflection;

namespace Host.Jobs
{
  public static class DpaIdeSettings
  {
    public static (ThresholdSettings Frontend, BackendThresholdSettings Backend) Connect(Lifetime lifetime, Builder builder)
    {
      builder.Treat<IIssueTypeServiceLocator<IIssueThresholdSettings>>().AsInstance(new IssueTypeServiceLocator<IIssueThresholdSettings>(
        new Dictionary<IssueType, IIssueThresholdSettings>
        {
          [IssueType.AllocationClosure] = new ClosureAllocationIssueThresholdSettings(),
          [IssueType.AllocationLoh] = new LohAllocationIssueThresholdSettings(),
          [IssueType.AllocationTopSoh] = new TopSohAllocationIssueThresholdSettings(),
          [IssueType.SqlCommandCount] = new SqlCommandCountIssueThresholdSettings(),
          [IssueType.SqlRecordCount] = new SqlRecordCountIssueThresholdSettings(),
          [IssueType.SqlConnectionCount] = new SqlConnectionCountIssueThresholdSettings(),
          [IssueType.SqlCommandDuration] = new SqlCommandDurationIssueThresholdSettings(),
          [IssueType.AspControllerActionDuration] = new AspControllerActionDurationIssueThresholdSettings(),
          [IssueType.AspHandlerDuration] = new AspHandlerDurationIssueThresholdSettings(),
          [IssueType.AspViewComponentDuration] = new AspViewComponentDurationIssueThresholdSettings(),
        }));
      builder.Treat<ThresholdSettings>().AsIs().AsSingleton(lifetime);
      var frontend = builder.Build<ThresholdSettings>();
      builder.Treat<IThresholdSettings>().AsInstance(frontend);
      // The backend's model of the solution, as both ends of the protocol see it.
      var model = new ReflectionSerializersFacade().Activator.Activate<DpaProtocolSolution>();
      builder.Treat<DpaProtocolSolution>().AsInstance(model);
      new FrontendThresholdSetterService(frontend, model, lifetime);
      return (frontend, new BackendThresholdSettings(model, lifetime));
    }

    // 038's monitoring scope over the solution's builder (with the model Connect made), as the entry point creates it once
    // monitoring is on, and the backend's reading of the model.
    public static BackendMonitoringSharedSettings ConnectMonitoring(Lifetime lifetime, Builder builder)
    {
      var components = new FrontendMonitoringComponents(System.Reflection.DispatchProxy.Create<IMonitoringUsagesCollector, DpaJob.UsagesNotCollected>(),
        new FqnNavigator(builder.Build<ISolution>()));
      new FrontendMonitoringScope(lifetime, components, builder);
      return new BackendMonitoringSharedSettings(builder.Build<DpaProtocolSolution>(), builder.Build<IShellLocks>(), lifetime);
    }
  }
}
