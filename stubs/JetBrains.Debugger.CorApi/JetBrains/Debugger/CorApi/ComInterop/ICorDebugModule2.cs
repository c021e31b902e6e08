// Stand-in for the CLR debugging API interface ICorDebugModule2: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugModule2
  {
    int SetJITCompilerFlags(CorDebugJITCompilerFlags flags);
    int ApplyChanges(uint metadataSize, byte[] metadata, uint ilSize, byte[] il);
    int SetJMCStatus(int isJustMyCode, uint tokenCount, uint[] tokens);
  }
}
