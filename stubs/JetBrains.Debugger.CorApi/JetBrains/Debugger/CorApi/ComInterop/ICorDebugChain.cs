// Stand-in for the CLR debugging API interface ICorDebugChain: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugChain
  {
    int IsManaged(out int isManaged);
    int EnumerateFrames(out ICorDebugFrameEnum frames);
  }
}
