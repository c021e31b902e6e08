// Stands in for the IDE's appender of reference folders in the solution explorer; the reference folders are not modelled, so no project has a manager.
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.Appenders;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class ProjectReferencesAppender
{
  public ProjectReferencesManager? GetManager(IProject project) => null;
}
