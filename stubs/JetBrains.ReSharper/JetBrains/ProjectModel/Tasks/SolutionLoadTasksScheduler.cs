// Stands in for the IDE's scheduler of work while a solution loads; the stand-in solution is loaded when opened, and its load tasks run on the caller's thread.
using System.Threading.Tasks;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel.Tasks;

[SolutionComponent]
public class SolutionLoadTasksScheduler : ISolutionLoadTasksScheduler, ISolutionLoadTasksSchedulerThreading
{
  public Task YieldToIfNeeded(OuterLifetime lifetime, Scheduling scheduling) => Task.CompletedTask;
}
