using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Utils
{
  public static class AppDomainsInfoUtil
  {
    /// <summary>The loaded modules of all domains built from the same image (same MVID).</summary>
    public static IEnumerable<IModuleInfo<TModule>> GetModulesForMvid<TModule>(IAppDomainsManager<TModule> appDomainsManager, Guid mvid) =>
      appDomainsManager.GetAllModules().Where(module => module.Mvid == mvid);

    /// <summary>The documents of the loaded modules' symbols (from the given sources) that the path test takes, each with its module's methods and its module.</summary>
    public static IEnumerable<(IManagedSymbolDocument, IModuleInfo<TModule>)> GetSymbolDocumentsWithModules<TModule>(Func<ISymbolUrl, bool> pathSymbolManager,
      IAppDomainsManager<TModule> appDomainsManager, SymbolsSourceType symbolsSourceType) =>
      appDomainsManager.GetAllModules().Where(module => module.Symbols != null).SelectMany(module => module.Symbols.GetDocuments(symbolsSourceType)
        .Where(document => pathSymbolManager(document.Url))
        .Select(document => ((IManagedSymbolDocument) new ModuleSymbolDocument(document, () => GetSymbolMethods(module, symbolsSourceType)), module)));

    /// <summary>The symbols' methods of the module's metadata.</summary>
    public static IEnumerable<IManagedSymbolMethod> GetSymbolMethods<TModule>(IModuleInfo<TModule> module, SymbolsSourceType symbolsSourceType)
    {
      var bytes = module.Metadata?.Bytes;
      if (bytes == null)
        return Array.Empty<IManagedSymbolMethod>();
      using var peReader = new System.Reflection.PortableExecutable.PEReader(System.Collections.Immutable.ImmutableArray.Create(bytes));
      return peReader.GetMetadataReader().MethodDefinitions
        .Select(handle => module.Symbols.GetMethod((uint) System.Reflection.Metadata.Ecma335.MetadataTokens.GetToken(handle), symbolsSourceType))
        .Where(method => method != null).ToList();
    }
  }
}
