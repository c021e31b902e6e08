/*
 * Both lookups share one query over all modules the session's domains hold. Modules without
 * symbols are skipped, and each gives at most one document, so one path may yield several
 * documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Mono.Debugging.Autofac;
using Mono.Debugging.ModuleSymbols;

namespace Mono.Debugging.Client.PathResolution
{
  /// <summary>
  /// Asks the symbols of every module loaded in the session for the document.
  /// </summary>
  [DebuggerSessionComponent]
  public class DocumentsProvider : IDocumentsProvider
  {
    private readonly IDebuggerSession mySession;

    public DocumentsProvider(IDebuggerSession session)
    {
      mySession = session;
    }

    public IEnumerable<IManagedSymbolDocument> GetDocuments(IUserDebugPath userPath, SymbolsSourceType sourceType) =>
      Find(symbols => symbols.GetDocument(userPath, sourceType));

    public IEnumerable<IManagedSymbolDocument> GetDocuments(IManagedSymbolUrl url, SymbolsSourceType sourceType) =>
      Find(symbols => symbols.GetDocument(url, sourceType));

    /// <summary>
    /// Lazy: modules are read only when the result is enumerated, so each enumeration sees the
    /// modules loaded then.
    /// </summary>
    private IEnumerable<IManagedSymbolDocument> Find(Func<IModuleSymbols, IManagedSymbolDocument> find) =>
      mySession.AppDomainsManager.GetAllModules().Where(module => module.Symbols != null)
        .Select(module => find(module.Symbols)).Where(document => document != null);
  }
}
