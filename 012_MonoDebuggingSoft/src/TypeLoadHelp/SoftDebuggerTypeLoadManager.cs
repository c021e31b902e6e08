using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.PathResolution;
using Mono.Debugger.Soft;
using Mono.Debugging.Client;
using Mono.Debugging.Soft.Utils;

namespace Mono.Debugging.Soft.TypeLoadHelp
{
  /// <summary>
  /// Keeps the runtime's type-load requests to the types break events need, so that they are bound as their types
  /// load. The runtime combines a request's filters with "and", so source files and type names get a request each.
  /// </summary>
  public class SoftDebuggerTypeLoadManager
  {
    private readonly VirtualMachine myVirtualMachine;
    private readonly List<TypeLoadEventRequest> myRequests = new();
    private SoftDebuggerTypeLoadFilters myFilters = new(Array.Empty<string>(), Array.Empty<string>());

    public SoftDebuggerTypeLoadManager(VirtualMachine virtualMachine)
    {
      myVirtualMachine = virtualMachine;
    }

    /// <summary>Types that had loaded before a filter took them in: the runtime reports them without suspending.</summary>
    public ISet<TypeMirror> AlreadyLoadedTypes { get; } = new HashSet<TypeMirror>(MirrorEqualityComparer<TypeMirror>.Instance);

    public bool AllTypeLoadEventsEnabled { get; private set; }

    public SoftDebuggerTypeLoadFilterBuilder CreateFilterBuilder() => new();

    /// <summary>Adds the types one break event needs to the current filters.</summary>
    public void UpdateTypeLoadFilter(BreakEvent breakEvent)
    {
      var builder = CreateFilterBuilder();
      builder.Add(myFilters);
      SoftDebuggerTypeLoadManagerUtil.ProcessBreakEvent(builder, breakEvent);
      UpdateTypeLoadFilters(builder.Build());
    }

    public void UpdateTypeLoadFilters(SoftDebuggerTypeLoadFilters filters)
    {
      foreach (var file in filters.SourceFiles.Except(myFilters.SourceFiles, StringComparer.OrdinalIgnoreCase))
        AlreadyLoadedTypes.UnionWith(VirtualMachineUtil.ForceGetTypesForSourceFile(myVirtualMachine, ShortName.Create(file)));
      foreach (var name in filters.TypeNames.Except(myFilters.TypeNames))
        AlreadyLoadedTypes.UnionWith(myVirtualMachine.GetTypes(name, false));
      myFilters = filters;
      // With every type-load event on, the filters are only kept.
      if (!AllTypeLoadEventsEnabled)
        ReplaceRequests(filters);
    }

    public void EnableAllTypeLoadEvents()
    {
      AllTypeLoadEventsEnabled = true;
      ReplaceRequests(null);
    }

    private void ReplaceRequests(SoftDebuggerTypeLoadFilters filters)
    {
      foreach (var request in myRequests)
        request.Disable();
      myRequests.Clear();
      if (filters == null)
        AddRequest(_ => { });
      if (filters?.SourceFiles.Count > 0)
        AddRequest(request => request.SourceFileFilter = filters.SourceFiles.ToArray());
      if (filters?.TypeNames.Count > 0)
        AddRequest(request => request.TypeNameFilter = filters.TypeNames.ToArray());
    }

    private void AddRequest(Action<TypeLoadEventRequest> setFilter)
    {
      var request = myVirtualMachine.CreateTypeLoadRequest();
      setFilter(request);
      request.Enable();
      myRequests.Add(request);
    }
  }
}
