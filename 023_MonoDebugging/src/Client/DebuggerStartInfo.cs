namespace Mono.Debugging.Client
{
  /// <summary>
  /// What a debugger session starts: the executable, its arguments and the directory it runs in
  /// (an empty directory means the engine picks one).
  /// </summary>
  public class DebuggerStartInfo
  {
    public string Command { get; set; }
    public string Arguments { get; set; }
    public string WorkingDirectory { get; set; }
  }
}
