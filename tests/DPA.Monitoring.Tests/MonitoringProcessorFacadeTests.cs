/*
 * Starts a session through the monitoring facade for each start mode and session kind. It uses
 * fakes built on DispatchProxy and checks two things: whether a protocol session is added to the
 * model, and which filter reason, if any, the session statistics receive. Fake<T> answers property
 * getters that were given values at creation and returns cached further fakes for interface-typed
 * members. It also logs every call, so the test can read back the MonitoringProcessFiltered call
 * and its argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DPA.Core.ControllerScope;
using DPA.Core.DataSessionScope;
using DPA.Core.Processing.Impl.ProcessTree;
using DPA.Core.Session;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using DPA.Monitoring.Assembler;
using DPA.Monitoring.Services;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace DPA.Monitoring.Tests
{
  public class MonitoringProcessorFacadeTests
  {
    // The facade's decision table: child sessions, a disabled start mode and runs without the debugger under
    // StartWithoutDebugging get nothing and report why; a monitored native session gets its protocol session but no
    // collector parameters.
    [Theory]
    [InlineData(MonitoringStartMode.Active, false, true, false, MonitoringFilterReason.ChildProcess)]
    [InlineData(MonitoringStartMode.Disabled, false, false, false, MonitoringFilterReason.NoRunMonitoring)]
    [InlineData(MonitoringStartMode.Disabled, true, false, false, MonitoringFilterReason.NoDebugMonitoring)]
    [InlineData(MonitoringStartMode.StartWithoutDebugging, false, false, false, MonitoringFilterReason.NoRunMonitoring)]
    [InlineData(MonitoringStartMode.StartWithoutDebugging, true, false, true, null)]
    [InlineData(MonitoringStartMode.Active, false, false, true, null)]
    public void DecidesPerSessionWhetherToMonitor(MonitoringStartMode mode, bool underDebug, bool isChild, bool monitored, MonitoringFilterReason? filtered)
    {
      using var lifetime = new LifetimeDefinition();
      // StartMode is the only setting given a value; every other member of the settings fake
      // returns a default or a nested fake.
      var settings = Fake<IMonitoringSharedSettings>.Create(("StartMode", new Property<MonitoringStartMode>("StartMode", mode)));
      var model = new MonitoringProtocolModel();
      var facade = new MonitoringProcessorFacade(settings, model, Fake<IMonitoringSessionScopeFactory>.Create(),
        Fake<IMonitoringSolutionStatistics>.Create(), lifetime.Lifetime);
      var statistics = Fake<ISessionStatistics>.Create();
      // A parsed path is returned through the storage fake; nothing on disk is set up for it.
      var storage = Fake<IStreamingStorage>.Create(("StorageFilePath", FileSystemPath.Parse("/tmp/session.dpa")));
      var session = Fake<IDataSession>.Create(("SessionStatistics", statistics), ("StreamingStorage", storage));

      // Result blocks on the returned task. The arguments are positional: underDebug and isChild
      // fill the third and fourth places.
      var parameters = facade.SessionStarting(new IProcessorFacade.SessionStartingArgs(default, null, underDebug, isChild, false, true, false),
        session, new ProcessLifetime(lifetime.Lifetime, new ProcessStartInfo(42, DateTime.Now, 1, "app", false, null, default))).Result;

      // Every row expects empty collector parameters, the two monitored rows included.
      Assert.True(parameters.IsEmpty);
      // A monitored session shows up as exactly one protocol session in the model.
      Assert.Equal(monitored, model.Sessions.Count == 1);
      // The cast through object reaches the Fake instance behind the interface; its Calls list
      // holds what the facade invoked on the statistics fake.
      var reasons = ((Fake<ISessionStatistics>)(object)statistics).Calls.FindAll(x => x.Name == "MonitoringProcessFiltered");
      // A reason counts only if MonitoringProcessFiltered was called exactly once; no call
      // compares as null, which matches the monitored rows.
      Assert.Equal(filtered, reasons.Count == 1 ? (MonitoringFilterReason?)reasons[0].Args[0] : null);
    }
  }

  // Answers the members named at creation with the given values, interfaces with further fakes, and records calls.
  public class Fake<T> : DispatchProxy
  {
    /// <summary>
    /// Keyed by accessor method name: Create stores "get_" plus the property name, so only getters
    /// can be preset.
    /// </summary>
    private readonly Dictionary<string, object> myValues = new Dictionary<string, object>();
    /// <summary>
    /// Every invocation in order, including getters answered from myValues.
    /// </summary>
    public readonly List<(string Name, object[] Args)> Calls = new List<(string Name, object[] Args)>();

    public static T Create(params (string Name, object Value)[] values)
    {
      // DispatchProxy.Create returns an instance of Fake<T> that implements T, which is why the
      // casts through object work.
      var fake = DispatchProxy.Create<T, Fake<T>>();
      foreach (var (name, value) in values)
        ((Fake<T>)(object)fake).myValues["get_" + name] = value;
      return fake;
    }

    /// <summary>
    /// Answers in this order: a preset or cached value, then a new fake for an interface return
    /// type, then the zero value for value types, otherwise null (void included).
    /// </summary>
    protected override object Invoke(MethodInfo method, object[] args)
    {
      Calls.Add((method.Name, args));
      if (myValues.TryGetValue(method.Name, out var value)) return value;
      var type = method.ReturnType;
      if (type.IsInterface)
        return myValues[method.Name] = typeof(Fake<>).MakeGenericType(type).GetMethod(nameof(Create)).Invoke(null, new object[] { Array.Empty<(string, object)>() });
      // Activator.CreateInstance yields the zero value of a struct, for example false for bool or
      // 0 for int; void is excluded because it has no instance.
      return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
  }
}
