using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Snapshot
{
  /// <summary>What a recorded frame gives for any of its values: nothing of the debuggee, which a recording cannot read.</summary>
  public class CorValueSnapshot : ICorValue
  {
    public static readonly CorValueSnapshot Instance = new();

    private CorValueSnapshot()
    {
    }

    public ICorDebugValue Value => null;
  }
}
