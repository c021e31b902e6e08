// Stand-in for the CLR debugging API interface ICorDebugDataTarget (the target's memory and threads, which the debugger hands the API): called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugDataTarget
  {
    int GetPlatform(out CorDebugPlatform platform);
    int ReadVirtual(ulong address, byte[] buffer, uint bytesRequested, out uint bytesRead);
    int GetThreadContext(uint threadId, uint contextFlags, uint contextSize, byte[] context);
  }
}
