// Stands in for the host platform's service that makes a process start on the requested runtime.

namespace JetBrains.Application.Processes;

public interface IProcessStartInfoPatcher
{
  ProcessStartInfoPatchResult Patch(JetProcessStartInfo startInfo, JetProcessRuntimeRequest request);
}
