// Stand-in for the CLR debugging API interface ICorDebug: called members only.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebug
  {
    int Initialize();
    /// <summary>Starts the program under the debugger (the security attributes, startup and process information left to the runtime).</summary>
    int CreateProcess(string applicationName, string commandLine, int inheritHandles, uint creationFlags, System.IntPtr environment, string currentDirectory, out ICorDebugProcess process);
    int DebugActiveProcess(uint processId, int win32Attach, out ICorDebugProcess process);
  }
}
