// Stands in for the IDE's zone of a solution opened by its projects host.
namespace JetBrains.ProjectModel.ProjectsHost.SolutionHost;

public interface IHostSolutionZone
{
}
