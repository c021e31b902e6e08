// Plays the IDE's solution scope for the DPA monitoring settings: 038's monitoring scope over the solution's settings,
// whose exporters send them to the backend's model, as 040's monitoring settings read them.
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Common.ArmatureExtension;
using DPA.Core.ShellComponents;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.Rider.Assembler;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;
using JetBrains.DPA.Protocol.Backend.Monitoring;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Reflection;

namespace Host.Jobs
{
  public static class DpaIdeSettings
  {
    // 038's monitoring scope over the solution's settings and the backend's model of the solution, as the entry point
    // creates it once monitoring is on, and the backend's reading of the model.
    public static (BackendMonitoringSharedSettings Backend, DpaProtocolSolution Model, ISettingsStore Settings) ConnectMonitoring(Lifetime lifetime, ISolution solution)
    {
      var builder = new Builder("SolutionScope", new[] { BuildStage.Cache, BuildStage.Initialize, BuildStage.Create });
      builder.Treat<Lifetime>().AsInstance(lifetime);
      builder.Treat<ISolution>().AsInstance(solution);
      builder.Treat<IShellLocks>().AsInstance(new JetBrains.Application.Threading.Threading());
      builder.Treat<ISettingsStore>().AsInstance(new InMemorySettingsStore());
      var model = new ReflectionSerializersFacade().Activator.Activate<DpaProtocolSolution>();
      builder.Treat<DpaProtocolSolution>().AsInstance(model);
      var components = new FrontendMonitoringComponents(System.Reflection.DispatchProxy.Create<IMonitoringUsagesCollector, DpaJob.UsagesNotCollected>(),
        new FqnNavigator(solution));
      new FrontendMonitoringScope(lifetime, components, builder);
      return (new BackendMonitoringSharedSettings(model, builder.Build<IShellLocks>(), lifetime), model, builder.Build<ISettingsStore>());
    }
  }
}
