using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Util;
using JetBrains.Util.DataStructures;

namespace Mono.Debugging.ModuleSymbols.External
{
  public interface IModuleExternalSymbols : IInnerModuleSymbols
  {
    ISignal<Unit> Changed { get; }
    /// <summary>
    /// Yields the loaded pdb path or the reason loading failed.
    /// </summary>
    OneOf<FileSystemPath, SymbolsLoadingFailureReason> Load(bool shouldDownloadPdb);
    /// <summary>
    /// Loads from a known pdb path and reports no result.
    /// </summary>
    void Load(FileSystemPath pathToPdb);
    bool DecompiledSourcesEnabled { get; set; }
    
    [NotNull]
    IReadOnlyCollection<LoadedSymbols> GetSymbols();
  }
}
