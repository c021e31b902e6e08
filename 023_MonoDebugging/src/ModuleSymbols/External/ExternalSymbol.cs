/*
 * Pairs a symbol of any type with its extended debug data, as an immutable value.
 */
using JetBrains.Metadata.Debug;

namespace Mono.Debugging.ModuleSymbols.External
{
  public readonly struct ExternalSymbol<T>
  {
    public ExternalSymbol(T symbol, ExtendedDebugData extendedDebugData)
    {
      Symbol = symbol;
      ExtendedDebugData = extendedDebugData;
    }

    public T Symbol { get; }
    public ExtendedDebugData ExtendedDebugData { get; }
  }
}
