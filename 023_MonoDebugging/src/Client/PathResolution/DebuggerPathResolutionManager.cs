/*
 * Session-level path resolution that decides whether files exist and creates symbol managers for a
 * symbol url or a user path. An existence check first asks the local file existence cache. Only in
 * remote sessions does it fall back to a remote validator, and that validator's answers are
 * remembered per path. The symbol managers share this manager and the documents provider, and
 * fetch documents by symbol url when one is set, otherwise by user path. Conversion to
 * system-independent paths is turned off whenever the target process could be on another machine.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.PathResolution
{
  /// <summary>
  /// The base path resolution manager for any kind of .NET debugging
  /// </summary>
  [DebuggerSessionComponent]
  public class DebuggerPathResolutionManager : PathResolutionManager
  {
    private readonly IDocumentsProvider myDocumentsProvider;
    /// <summary>
    /// Remembers the remote existence answer for each path; nothing in this class removes entries,
    /// so the first remote answer for a path is kept for this manager's lifetime.
    /// </summary>
    private readonly ConcurrentDictionary<string, bool> myExistsCache;
    private readonly IFileExistenceCache myExistsOnDebugMachineCache;
    private readonly IDebuggerSession mySession;

    [Injected]
    protected internal IDebuggerRemotePathValidator DebuggerRemotePathValidator { get; set; }

    public DebuggerPathResolutionManager([NotNull] ILogger logger, Lifetime lifetime,
      IEnumerable<ISymbolToUserPathResolver> symbolToUserPathResolvers,
      IEnumerable<IUserPathToSymbolResolver> userPathToSymbolResolvers,
      IDocumentsProvider documentsProvider,
      IFileExistenceCache fileExistenceCache,
      IDebuggerSession session)
      : base(logger, lifetime, symbolToUserPathResolvers, userPathToSymbolResolvers)
    {
      myDocumentsProvider = documentsProvider;
      myExistsCache = new ConcurrentDictionary<string, bool>();
      myExistsOnDebugMachineCache = fileExistenceCache;
      mySession = session;
    }

    /// <inheritdoc />
    protected override bool Exists(string path)
    {
      // Because && binds tighter than ||, this reads as: exists locally, OR (remote session AND
      // cached remote check). If no validator is injected, the cached answer for that path is
      // false.
      return ExistsOnDebugMachine(path) || mySession.Options.IsRemoteDebug &&
        myExistsCache.GetOrAdd(path,
          filePath => DebuggerRemotePathValidator?.FileExists(filePath) ?? false);
    }

    /// <inheritdoc />
    protected override bool ExistsOnDebugMachine(string path)
    {
      return myExistsOnDebugMachineCache.ExistsFile(path);
    }

    /// <inheritdoc />
    public override IVirtualPathSymbolManager GetPathSymbolManager(ISymbolUrl url)
    {
      // The generic symbol url is converted with ToManagedSymbolUrl first, because the nested
      // manager's constructor takes an IManagedSymbolUrl.
      return new VirtualPathSymbolManager(ToManagedSymbolUrl(url), this, myDocumentsProvider);
    }

    /// <inheritdoc />
    public override IVirtualPathSymbolManager GetPathSymbolManager(IUserDebugPath userPath)
    {
      return new VirtualPathSymbolManager(userPath, this, myDocumentsProvider);
    }

    /// <remarks>We don't want to convert from windows to unix for remote debug, when the debuggee
    /// may or may not actually be on another machine.</remarks>
    public override bool ShouldConvertPathsToSystemIndependent()
    {
      return !mySession.TargetProcessCouldBeLocatedOnAnotherMachine &&
             base.ShouldConvertPathsToSystemIndependent();
    }

    private class VirtualPathSymbolManager : VirtualPathSymbolManagerBase
    {
      private readonly IDocumentsProvider myDocumentsProvider;
      private readonly DebuggerPathResolutionManager myPathResolutionManager;

      public VirtualPathSymbolManager([NotNull] IManagedSymbolUrl url,
        [NotNull] DebuggerPathResolutionManager pathResolutionManager,
        [NotNull] IDocumentsProvider documentsProvider)
        : base(url, pathResolutionManager)
      {
        myDocumentsProvider = documentsProvider;
        myPathResolutionManager = pathResolutionManager;
      }

      public VirtualPathSymbolManager([NotNull] IUserDebugPath userPath,
        [NotNull] DebuggerPathResolutionManager pathResolutionManager,
        [NotNull] IDocumentsProvider documentsProvider)
        : base(userPath, pathResolutionManager)
      {
        myDocumentsProvider = documentsProvider;
        myPathResolutionManager = pathResolutionManager;
      }

      public override IEnumerable<IManagedSymbolDocument> GetDocuments()
      {
        // With no SymbolUrl the provider is queried by UserPath; when a SymbolUrl is present it is
        // used instead, even if a user path also exists.
        if (SymbolUrl == null)
          return myDocumentsProvider.GetDocuments(UserPath, SymbolsSourceType.Any);

        return myDocumentsProvider.GetDocuments(SymbolUrl, SymbolsSourceType.Any);
      }
    }
  }
}
