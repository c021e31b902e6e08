/*
 * Builds the protocol model for the DPA backend process. The constructor registers the protocol
 * types, then activates the solution, root and statistics models and links them under the root. It
 * also logs exceptions the backend reports. CreateModel publishes the protocol binder's scheduler
 * to DpaBackendProtocolScheduler through a shared property and returns the root. OnModelCreated,
 * given the process lifetime, starts flowing the enabled trace categories into the root.
 */
using System;
using DPA.Core.DataCollector;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.AvaloniaExternal.Core.Startup;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DPA.Protocol.Core;
using JetBrains.DPA.Protocol.Core.Logging;
using JetBrains.DPA.Protocol.Core.Model;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.ApplicationLifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Rd.Base;
using JetBrains.Rd.Reflection;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.FrontendControllerScope
{
  public class DpaExternalProcess : IExternalProcessFacade<RdExtBase>
  {
    private readonly IReadonlyProperty<string[]> myEnabledTraceCategories;

    /// <summary>
    /// This stays empty until CreateModel stores the binder's scheduler. Scheduler wraps this
    /// property, so it can be built in the constructor before any binder exists.
    /// </summary>
    private readonly ViewableProperty<IScheduler> mySchedulerProperty = new ViewableProperty<IScheduler>();

    public IDataController<RemoteApplicationState> AppState { get; } = DataProviders.Create<RemoteApplicationState>();

    public DpaBackendProtocolScheduler Scheduler { get; }
    public DpaProtocolSolution ProtocolSolution { get; }
    public IDpaProtocolRoot DpaRoot { get; }
    public DpaProtocolStatistics ProtocolStatistics { get; }
    public MonitoringProtocolStatistics MonitoringProtocolStatistics { get; }


    public DpaExternalProcess(
      [NotNull] ReflectionSerializersFacade protocolSerializers,
      ICollectorControllerMode collectorControllerMode,
      IReadonlyProperty<string[]> enabledTraceCategories,
      Lifetime lifetime
    )
    {
      myEnabledTraceCategories = enabledTraceCategories;

      Scheduler = new DpaBackendProtocolScheduler(mySchedulerProperty, lifetime);

      // Registration comes first, before the activations below that go through the same serializer
      // facade.
      DpaProtocolSerializers.RegisterTypes(protocolSerializers.TypesCatalog);

      ProtocolSolution = protocolSerializers.Activator.Activate<DpaProtocolSolution>();

      // These flags are set on the id-keyed lookup collections while the model is still unbound,
      // before CreateModel hands the root out.
      ProtocolSolution.Strings.OptimizeNested = true;
      ProtocolSolution.StackTraces.OptimizeNested = true;
      ProtocolSolution.StackFrames.OptimizeNested = true;
      ProtocolSolution.Methods.OptimizeNested = true;
      ProtocolSolution.MethodNameParts.OptimizeNested = true;
      ProtocolSolution.Modules.OptimizeNested = true;
      ProtocolSolution.SequencePoints.OptimizeNested = true;
      ProtocolSolution.Documents.OptimizeNested = true;

      ProtocolSolution.CollectorControllerMode.Value = collectorControllerMode.Mode;

      // IDpaProtocolRoot is an interface, so a proxy type is generated for it and that type is
      // activated.
      var type = protocolSerializers.ProxyGenerator.CreateType(typeof(IDpaProtocolRoot));
      DpaRoot = (IDpaProtocolRoot) protocolSerializers.Activator.Activate(type);
      DpaRoot.DpaSolution.Value = ProtocolSolution;

      // Exception text from the backend is wrapped in BackendException and logged locally; it is
      // not rethrown.
      DpaRoot.BackendException.Advise(lifetime, exceptionText => 
        Logger.LogException(new Utlis.BackendException(exceptionText)));

      ProtocolStatistics = protocolSerializers.Activator.Activate<DpaProtocolStatistics>();
      DpaRoot.Statistics.Value = ProtocolStatistics;
      MonitoringProtocolStatistics = protocolSerializers.Activator.Activate<MonitoringProtocolStatistics>();
      DpaRoot.MonitoringStatistics.Value = MonitoringProtocolStatistics;
    }

    public void OnInitialized(Lifetime lifetime)
    {
    }

    public RdExtBase CreateModel(Lifetime processLifetime, ProtocolBinder protocolBinder)
    {
      mySchedulerProperty.Value = protocolBinder.Scheduler;

      // The cast goes through object because the proxy type is only known as IDpaProtocolRoot, not
      // as RdExtBase.
      return (RdExtBase) (object) DpaRoot;
    }

    public void OnModelCreated(Lifetime processLifetime, RdExtBase model)
    {
      // The flow is tied to processLifetime, so it stops when that process lifetime ends.
      myEnabledTraceCategories.FlowInto(processLifetime, DpaRoot.EnabledLogCategories);
    }
  }
}
