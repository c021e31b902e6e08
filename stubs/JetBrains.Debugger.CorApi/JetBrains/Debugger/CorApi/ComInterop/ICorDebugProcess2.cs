// Stand-in for the CLR debugging API interface ICorDebugProcess2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugProcess2
  {
    int SetDesiredNGENCompilerFlags(CorDebugJITCompilerFlags flags);
  }
}
