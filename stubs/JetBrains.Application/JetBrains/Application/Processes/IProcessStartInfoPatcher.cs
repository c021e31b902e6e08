// Stands in for the IDE's hook that adjusts how child processes are started.
using System.Diagnostics;

namespace JetBrains.Application.Processes;

public interface IProcessStartInfoPatcher
{
  void Patch(ProcessStartInfo startInfo);
}
