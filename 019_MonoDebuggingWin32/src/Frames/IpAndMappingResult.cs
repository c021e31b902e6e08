using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Frames
{
  /// <summary>An IL frame's instruction pointer and how exactly it maps to IL.</summary>
  public readonly record struct IpAndMappingResult(uint IP, CorDebugMappingResult MappingResult);
}
