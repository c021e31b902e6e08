using Debugger.Common;

namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// Which symbols a frame's properties are worked out from.
  /// </summary>
  public class FramePropertiesCalculationOptions
  {
    public FramePropertiesCalculationOptions(SymbolsSourceType symbolsSourceType) => SymbolsSourceType = symbolsSourceType;

    public SymbolsSourceType SymbolsSourceType { get; }
  }
}
