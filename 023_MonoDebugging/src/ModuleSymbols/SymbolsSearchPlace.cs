/*
 * Flags for where to search for symbols; Local is 0 and has no bit of its own, so All equals 1 | 2
 * = 3.
 */
using System;

namespace Mono.Debugging.ModuleSymbols
{
  [Flags]
  public enum SymbolsSearchPlace
  {
    Local = 0,
    RemoteCache = 1,
    Remote = 2,
    All = Local | RemoteCache | Remote
  }
}
