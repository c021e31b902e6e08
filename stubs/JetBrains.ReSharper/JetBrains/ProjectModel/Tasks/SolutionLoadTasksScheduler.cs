// Stands in for the IDE's scheduler of work while a solution loads; the stand-in solution is loaded when opened.
namespace JetBrains.ProjectModel.Tasks;

[SolutionComponent]
public class SolutionLoadTasksScheduler : ISolutionLoadTasksScheduler
{
}
