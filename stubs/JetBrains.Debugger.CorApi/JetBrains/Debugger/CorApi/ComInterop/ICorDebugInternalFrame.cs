// Stand-in for the CLR debugging API interface ICorDebugInternalFrame: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugInternalFrame : ICorDebugFrame
  {
    int GetFrameType(out CorDebugInternalFrameType type);
  }
}
