using System.Collections.Generic;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// A scope of local variables covering the IL offsets from StartOffset to EndOffset, with nested scopes.
  /// </summary>
  public interface IManagedLocalScope
  {
    int StartOffset { get; }
    int EndOffset { get; }
    IEnumerable<IManagedLocalVariable> LocalVariables { get; }
    IEnumerable<IManagedLocalScope> Children { get; }
  }
}
