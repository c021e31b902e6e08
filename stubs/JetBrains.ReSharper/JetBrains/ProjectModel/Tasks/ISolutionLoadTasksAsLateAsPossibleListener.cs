// Stands in for the IDE's solution components that run once the solution has loaded, after all other load tasks.
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel.Tasks;

public interface ISolutionLoadTasksAsLateAsPossibleListener
{
  Task OnSolutionLoadAsLateAsPossibleAsync(OuterLifetime outerLifetime, ISolutionLoadTasksSchedulerThreading threading);
}
