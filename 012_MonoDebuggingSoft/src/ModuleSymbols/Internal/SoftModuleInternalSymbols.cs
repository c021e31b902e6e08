/*
 * Loads a module's initial symbols for the soft debugger, first trying the PDB blob the VM hands
 * over and otherwise reading symbols through the assembly's file location. Dynamic assemblies are
 * reported as DynamicModule, but only on the blob path.
 */
using System;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Client;
using Mono.Debugging.ModuleSymbols.Internal;

namespace Mono.Debugging.Soft.ModuleSymbols.Internal
{
  public class SoftModuleInternalSymbols : ModuleInternalSymbols<SoftDebuggerAppDomainsInfo.SoftDebuggerModuleInfo>
  {
    public SoftModuleInternalSymbols([NotNull] SoftDebuggerAppDomainsInfo.SoftDebuggerModuleInfo moduleInfo) : base(
      moduleInfo, moduleInfo.Session)
    {
    }

    private SoftDebuggerSession DebuggerSession => myModuleInfo.Session;

    protected override OneOf<SymbolsData, SymbolsLoadingFailureReason> LoadInitialSymbols()
    {
      var assembly = myModuleInfo.Module.Assembly;

      // The blob path is taken only when the VM protocol is at least 2.47; older VMs go straight
      // to the file fallback, where dynamic assemblies are not singled out.
      if (DebuggerSession.VirtualMachine.Version.AtLeast(2, 47))
      {
        try
        {
          if (assembly.IsDynamic)
            return SymbolsLoadingFailureReason.DynamicModule;

          var symbols = assembly.GetPdbBlob();

          // A null blob falls through to the file path, as does any exception, which is logged
          // first.
          if (symbols != null) return LoadSymbols(symbols, DebuggerSession.SymbolsKind);
        }
        catch (Exception e)
        {
          DebuggerSession.Logger.Error(e,
            $"Failed to create symbol reader for pdbBlob. Try Fallback to read symbols from file");
        }
      }

      var path = FileSystemPath.TryParse(assembly.Location);

      return LoadSymbolsFromAssemblyPath(path, DebuggerSession.SymbolsKind);
    }
  }
}
