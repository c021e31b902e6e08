using System.Collections.Generic;
using Debugger.Common.ManagedSymbols;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// Maps between symbol URLs and user paths; ResolversUpdated fires when the mapping may have changed.
  /// </summary>
  public interface IPathResolutionManager
  {
    ISignal<Unit> ResolversUpdated { get; }
    IManagedSymbolUrl CreateManagedSymbolUrlFrom(string url, ISymbolModuleInfo moduleInfo);
    IUserPathToSymbolResolver CreateUserPathToSymbolResolver(Lifetime lifetime, IEnumerable<IManagedSymbolUrl> urls);

    /// <summary>The user path a document's path stands for.</summary>
    IUserDebugPath CreateUserPathFrom(string path) => new UserDebugPath(path);
  }
}
