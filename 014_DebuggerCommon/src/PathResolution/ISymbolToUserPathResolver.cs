using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// Finds the user's file that a symbol URL stands for, or null so that a resolver of lower
  /// priority can try; Changed fires when earlier answers may no longer hold.
  /// </summary>
  public interface ISymbolToUserPathResolver
  {
    int Priority { get; }
    ISignal<Unit> Changed { get; }
    string TryResolve(ISymbolUrl url);
  }
}
