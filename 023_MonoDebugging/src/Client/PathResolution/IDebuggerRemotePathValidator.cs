namespace Mono.Debugging.Client.PathResolution
{
  /// <summary>
  /// Asks the machine the debuggee runs on whether a file exists there (remote debugging).
  /// </summary>
  public interface IDebuggerRemotePathValidator
  {
    bool FileExists(string path);
  }
}
