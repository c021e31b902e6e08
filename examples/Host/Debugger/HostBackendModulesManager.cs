// The IDE backend's side of the debuggee's modules, as the host plays it: it holds no symbol servers or caches of its own.
using System;
using Debugger.Common.ManagedSymbols;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Host.Debugger
{
  [DebuggerSessionComponent]
  public class HostBackendModulesManager : IBackendModulesManager
  {
    /// <summary>The host finds no symbols later on, so the processor is never called.</summary>
    public void SubscribeToSymbolsLoad(IModuleInfo moduleInfo, Action<FileSystemPath> processor)
    {
    }

    public void ModuleCreated(IModuleInfo moduleInfo)
    {
    }

    public OneOf<FileSystemPath, SymbolsLoadingFailureReason> LoadSymbols(Guid mvid, bool shouldDownloadPdb) => SymbolsLoadingFailureReason.SymbolsNotFound;

    public void SymbolsAddedForModule(IModuleInfo moduleInfo, FileSystemPath pathToSymbols)
    {
    }
  }
}
