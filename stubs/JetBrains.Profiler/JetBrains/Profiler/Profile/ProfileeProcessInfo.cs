// Stands in for the profiler engine's description of a profiled process.
namespace JetBrains.Profiler.Profile;

public class ProfileeProcessInfo
{
  public ProfileeProcessInfo(int processId, string executable, string commandLine)
  {
    ProcessId = processId;
    Executable = executable;
    CommandLine = commandLine;
  }

  public int ProcessId { get; }
  public string Executable { get; }
  public string CommandLine { get; }
}
