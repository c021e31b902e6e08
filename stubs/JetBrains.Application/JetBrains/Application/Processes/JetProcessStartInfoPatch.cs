// Stands in for the host platform's patch of a process start for a runtime request.

namespace JetBrains.Application.Processes;

public sealed class JetProcessStartInfoPatch
{
  private readonly IProcessStartInfoPatcher myPatcher;
  private readonly JetProcessRuntimeRequest myRequest;

  public JetProcessStartInfoPatch(IProcessStartInfoPatcher patcher, JetProcessRuntimeRequest request)
  {
    myPatcher = patcher;
    myRequest = request;
  }

  public ProcessStartInfoPatchResult Apply(JetProcessStartInfo startInfo) => myPatcher.Patch(startInfo, myRequest);
}
