// Stands in for the profiler launcher's tracker of the connected cores and their state changes.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Profile;

namespace JetBrains.Profiler.Launcher;

public class ConnectionsManager
{
  private readonly Dictionary<ICoreHostProfile, Guid> myCores = new();

  public ConnectionsManager(Lifetime lifetime, IThreading threading, IHostProfileSubscription subscription)
  {
    subscription.Connections.ForEachItemFreeThreaded(lifetime, (coreLifetime, core) =>
    {
      lock (myCores) myCores[core] = Guid.NewGuid();
      coreLifetime.OnTermination(() =>
      {
        lock (myCores) myCores.Remove(core);
        ConnectionRemoved?.Invoke(core);
      });
      ConnectionAdded?.Invoke(core);
      if (core is IMeasureCoreHostProfile measure)
      {
        var state = measure.MeasureState.Value;
        measure.MeasureState.Change.Advise(coreLifetime, args =>
        {
          if (!args.HasNew || Equals(args.New, state)) return;
          var old = state;
          state = args.New;
          CoreStateChanged?.Invoke(core, old, args.New);
        });
      }
    });
  }

  public event Action<ICoreHostProfile> ConnectionAdded;
  public event Action<ICoreHostProfile> ConnectionRemoved;
  public event Action<ICoreHostProfile, MeasureCoreHostProfileStates, MeasureCoreHostProfileStates> CoreStateChanged;

  public IReadOnlyList<ICoreHostProfile> Cores
  {
    get { lock (myCores) return myCores.Keys.ToList(); }
  }

  // The id of the connected core of the process, if one is connected.
  public Guid? GetCoreGuid(int processId)
  {
    lock (myCores)
      return myCores.Where(p => p.Key.ProfileeProcessInfo.ProcessId == processId).Select(p => (Guid?) p.Value).FirstOrDefault();
  }
}
