// Stands in for the host platform's description of a process to start.
using System.Collections.Generic;
using System.Diagnostics;

namespace JetBrains.Application.Processes;

public sealed class JetProcessStartInfo
{
  public JetProcessStartInfo(ProcessStartInfo startInfo)
  {
    FileName = startInfo.FileName;
    Arguments = startInfo.Arguments;
    WorkingDirectory = startInfo.WorkingDirectory;
    foreach (var pair in startInfo.Environment)
      if (pair.Value != null) Environment[pair.Key] = pair.Value;
  }

  public string FileName { get; set; }

  public string Arguments { get; set; }

  public string WorkingDirectory { get; set; }

  public Dictionary<string, string> Environment { get; } = new();

  public ProcessStartInfo ToProcessStartInfo()
  {
    var startInfo = new ProcessStartInfo(FileName, Arguments) { WorkingDirectory = WorkingDirectory, UseShellExecute = false };
    foreach (var pair in Environment) startInfo.Environment[pair.Key] = pair.Value;
    return startInfo;
  }
}
