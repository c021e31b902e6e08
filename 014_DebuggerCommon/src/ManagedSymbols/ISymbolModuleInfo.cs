using System;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// The module a symbol reader belongs to.
  /// </summary>
  public interface ISymbolModuleInfo
  {
    Guid Mvid { get; }
  }
}
