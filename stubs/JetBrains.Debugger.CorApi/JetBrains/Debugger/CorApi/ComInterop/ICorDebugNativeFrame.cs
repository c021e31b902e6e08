// Stand-in for the CLR debugging API interface ICorDebugNativeFrame: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugNativeFrame : ICorDebugFrame
  {
    int GetIP(out uint offset);
  }
}
