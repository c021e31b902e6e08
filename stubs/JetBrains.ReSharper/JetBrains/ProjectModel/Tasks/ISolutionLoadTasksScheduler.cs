// Stands in for the IDE's scheduler of work while a solution loads.
namespace JetBrains.ProjectModel.Tasks;

public interface ISolutionLoadTasksScheduler
{
}
