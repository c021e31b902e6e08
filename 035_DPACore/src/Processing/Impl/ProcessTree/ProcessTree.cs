using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Session;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl.ProcessTree
{
  /// <summary>
  /// The running processes as the collector reports them, each with its parent and a lifetime that ends when it stops.
  /// A process asked for before its start event comes is held as a stub that the start event fills in.
  /// </summary>
  public class ProcessTree
  {
    private readonly Dictionary<int, (MonitoringProcessInfo Info, LifetimeDefinition Definition)> myProcesses = new();

    /// <summary>
    /// A copy, so a caller may stop processes while it goes through them.
    /// </summary>
    public IReadOnlyList<int> GetAllProcessId => myProcesses.Keys.ToList();

    public MonitoringProcessInfo GetProcess(int processId) => myProcesses.TryGetValue(processId, out var process) ? process.Info : null;

    public MonitoringProcessInfo CreateProcessStub(int processId) =>
      Add(new ProcessStartInfo(processId, DateTime.MinValue, 0, null, false, null, DpaMode.Auto));

    public MonitoringProcessInfo OnProcessStart(ProcessStartInfo processStartInfo)
    {
      if (myProcesses.TryGetValue(processStartInfo.ProcessId, out var stub))
      {
        stub.Info.ProcessStartInfo = processStartInfo;
        return stub.Info;
      }

      return Add(processStartInfo);
    }

    public void OnProcessStop(int processId)
    {
      if (!myProcesses.Remove(processId, out var process))
        return;
      process.Info.OnProcessExited();
      process.Definition.Terminate();
    }

    /// <summary>
    /// Offers each running child of the process; the children of a child that is taken are offered too.
    /// </summary>
    public void WalkChildren(int processId, Func<MonitoringProcessInfo, bool> onChild)
    {
      foreach (var child in myProcesses.Values.Select(process => process.Info).Where(info => info.ProcessStartInfo.ParentProcessId == processId && info.ProcessId != processId).ToList())
      {
        if (onChild(child))
          WalkChildren(child.ProcessId, onChild);
      }
    }

    private MonitoringProcessInfo Add(ProcessStartInfo processStartInfo)
    {
      var definition = Lifetime.Define($"Process {processStartInfo.ProcessId}");
      var info = new MonitoringProcessInfo(definition.Lifetime, processStartInfo);
      myProcesses[processStartInfo.ProcessId] = (info, definition);
      return info;
    }
  }
}
