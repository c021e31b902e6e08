/*
 * Base for objects that list the symbol documents standing behind one symbol URL or one user path.
 * A subclass supplies GetDocuments and can use the shared path resolution manager to map between
 * the two.
 */
using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;

namespace Mono.Debugging.Client.PathResolution
{
  /// <summary>
  /// Built either from a symbol URL or from a user path; the other one stays null.
  /// </summary>
  public abstract class VirtualPathSymbolManagerBase : IVirtualPathSymbolManager
  {
    protected VirtualPathSymbolManagerBase(IManagedSymbolUrl url, PathResolutionManager pathResolutionManager)
    {
      SymbolUrl = url;
      PathResolutionManager = pathResolutionManager;
    }

    protected VirtualPathSymbolManagerBase(IUserDebugPath userPath, PathResolutionManager pathResolutionManager)
    {
      UserPath = userPath;
      PathResolutionManager = pathResolutionManager;
    }

    public IManagedSymbolUrl SymbolUrl { get; }

    public IUserDebugPath UserPath { get; }

    /// <summary>
    /// Both constructors set this, so it is never left unset, whichever way the instance was built.
    /// </summary>
    protected PathResolutionManager PathResolutionManager { get; }

    public abstract IEnumerable<IManagedSymbolDocument> GetDocuments();
  }
}
