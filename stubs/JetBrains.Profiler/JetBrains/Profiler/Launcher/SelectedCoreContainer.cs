// Stands in for the profiler launcher's choice of the current core among the connected ones: the last connected.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Profiler.Profile;

namespace JetBrains.Profiler.Launcher;

public class SelectedCoreContainer
{
  private readonly ConnectionsManager myConnections;
  private readonly DataController<IReadOnlyList<IMeasureCoreHostProfile>> myProcesses = new(Array.Empty<IMeasureCoreHostProfile>());

  public SelectedCoreContainer(ConnectionsManager connections, IThreading threading)
  {
    myConnections = connections;
    connections.ConnectionAdded += _ => Update();
    connections.ConnectionRemoved += _ => Update();
    connections.CoreStateChanged += (core, oldState, newState) =>
    {
      if (core == myProcesses.Value.LastOrDefault()) CurrentCoreStateChanged?.Invoke(core, oldState, newState);
    };
    Update();
  }

  public event Action<ICoreHostProfile, MeasureCoreHostProfileStates, MeasureCoreHostProfileStates> CurrentCoreStateChanged;

  public IDataProvider<IReadOnlyList<IMeasureCoreHostProfile>> Processes => myProcesses;

  public bool HaveAnyConnection => myProcesses.Value.Count > 0;

  // A core is active while its process records.
  public bool IsActiveCore(IMeasureCoreHostProfile core) => core.MeasureState.Value == MeasureCoreHostProfileStates.ApplicationActive;

  private void Update() => myProcesses.Value = myConnections.Cores.OfType<IMeasureCoreHostProfile>().ToList();
}
