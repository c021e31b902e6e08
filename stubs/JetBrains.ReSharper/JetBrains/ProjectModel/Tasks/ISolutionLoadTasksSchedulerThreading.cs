// Stands in for the IDE's threading of the tasks run while a solution loads.
using System.Threading.Tasks;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel.Tasks;

public interface ISolutionLoadTasksSchedulerThreading
{
  Task YieldToIfNeeded(OuterLifetime lifetime, Scheduling scheduling);
}
