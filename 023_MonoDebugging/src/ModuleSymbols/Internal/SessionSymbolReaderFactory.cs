using Debugger.Common.SymReaders;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.ModuleSymbols.Internal
{
  /// <summary>The session's symbol reader factory: modules' portable PDBs.</summary>
  [DebuggerSessionComponent]
  public class SessionSymbolReaderFactory : PortablePdbSymbolReaderFactory
  {
  }
}
