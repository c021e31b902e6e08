using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Frames
{
  /// <summary>A managed (IL) frame: its locals, arguments and instruction pointer.</summary>
  public interface ICorIlFrame : ICorFrame
  {
    new ICorDebugILFrame GetCorDebugFrame();

    ICorValue GetLocalVariable(int index);

    ICorValue GetArgument(int argumentIndex);

    uint GetLocalsCount();

    uint GetArgumentsCount();

    IpAndMappingResult GetIPAndMappingResult();

    IpAndMappingResult? GetIPAndMappingResultSafe();
  }
}
