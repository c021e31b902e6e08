// Stands in for the host platform's patcher: a .NET Core assembly runs through 'dotnet exec'.
using System.IO;

namespace JetBrains.Application.Processes;

public sealed class DotNetProcessStartInfoPatcher : IProcessStartInfoPatcher
{
  public ProcessStartInfoPatchResult Patch(JetProcessStartInfo startInfo, JetProcessRuntimeRequest request)
  {
    if (request.TargetFrameworkId is not { IsNetCoreApp: true } || !startInfo.FileName.EndsWith(".dll"))
      return ProcessStartInfoPatchResult.Success(startInfo);
    if (!File.Exists(startInfo.FileName))
      return ProcessStartInfoPatchResult.Failure("No such assembly: " + startInfo.FileName);
    startInfo.Arguments = $"exec \"{startInfo.FileName}\" {startInfo.Arguments}".TrimEnd();
    startInfo.FileName = "dotnet";
    return ProcessStartInfoPatchResult.Success(startInfo);
  }
}
