using System;

namespace Debugger.Common
{
  /// <summary>
  /// What the external symbols of a module are made of.
  /// </summary>
  [Flags]
  public enum ExternalSymbolsType
  {
    None = 0,
    Disassembly = 1 << 0,
    Assembled = 1 << 1,
  }
}
