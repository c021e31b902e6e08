// Stands in for the IDE's solution-wide process patcher: .NET assemblies start through the dotnet host.
using JetBrains.Application.Processes;

namespace JetBrains.ProjectModel;

[SolutionComponent]
public class SolutionProcessStartInfoPatcher : ISolutionProcessStartInfoPatcher
{
  public ProcessStartInfoPatchResult Patch(JetProcessStartInfo startInfo, JetProcessRuntimeRequest request) =>
    new DotNetProcessStartInfoPatcher().Patch(startInfo, request);
}
