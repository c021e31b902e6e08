using Mono.Debugging.Client.AppDomainsInfo;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using System;
using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.Client {
  /// <summary>
  /// Tracks modules and their symbol loading.
  /// </summary>
  public interface IBackendModulesManager {
    /// <summary>
    /// Normally called from the frontend when the symbols loaded.
    /// </summary>
    void SubscribeToSymbolsLoad(IModuleInfo moduleInfo, [NotNull] Action<FileSystemPath> processor);

    /// <summary>
    /// Normally called from the frontend when the module is created in runtime.
    /// </summary>
    void ModuleCreated([NotNull] IModuleInfo moduleInfo);

    /// <summary>
    /// Returns either the path to the loaded symbols or the reason loading failed;
    /// shouldDownloadPdb allows fetching the pdb.
    /// </summary>
    OneOf<FileSystemPath, SymbolsLoadingFailureReason> LoadSymbols(Guid mvid, bool shouldDownloadPdb);

    /// <summary>
    /// Normally called from the backend.
    /// </summary>
    void SymbolsAddedForModule([NotNull] IModuleInfo moduleInfo, [NotNull] FileSystemPath pathToSymbols);
  }
}
