namespace Mono.Debugging.Win32.Frames
{
  /// <summary>A frame of native code: its instruction pointer.</summary>
  public interface ICorNativeFrame : ICorFrame
  {
    uint GetIP();
  }
}
