/*
 * Maps assembly full names, compared case-insensitively, to the loaded modules that carry them,
 * and rebuilds the map from every module the session's app-domain manager reports. The map is held
 * in a session timestamped value, so lookups read whatever map the session currently keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Utils;
using JetBrains.Util;

namespace Mono.Debugging.Win32.CallStacks.Async;

[DebuggerSessionComponent]
public class ModuleByNameProvider<TModule>
{
  private readonly IDebuggerSessionInternal myDebuggerSession;
  private readonly TimestampedValue<OneToListMap<string, IModuleInfo<TModule>>> myNameToModulesMap;

  public ModuleByNameProvider([NotNull] IDebuggerSessionInternal debuggerSession)
  {
    myDebuggerSession = debuggerSession;
    // Calculate is handed to the session as the value factory, so when it runs again is decided by
    // the session's timestamping, not by this class.
    myNameToModulesMap = debuggerSession.CreateTimestampedValue(Calculate);
  }

  [NotNull]
  public ICollection<IModuleInfo<TModule>> GetByName(string assemblyFullName)
  {
    return myNameToModulesMap.Value[assemblyFullName];
  }

  [NotNull]
  private OneToListMap<string, IModuleInfo<TModule>> Calculate()
  {
    var nameToModuleMap = new OneToListMap<string, IModuleInfo<TModule>>(StringComparer.OrdinalIgnoreCase);
    foreach (IModuleInfo<TModule> module in myDebuggerSession.AppDomainsManager.GetAllModules().Cast<IModuleInfo<TModule>>())
    {
      string? assemblyName = module.GetFullName();
      // Modules without a full name are skipped, so they can never be found by name.
      if (assemblyName.IsNullOrEmpty())
        continue;

      // Several modules with the same name are all kept, in enumeration order;
      // CorAsyncMethodInfoProvider uses only the first of them.
      nameToModuleMap.Add(assemblyName, module);
    }

    return nameToModuleMap;
  }
}
