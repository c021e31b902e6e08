// Stands in for the IDE's solution-wide patcher that makes a process start on the runtime it asks for.
using JetBrains.Application.Processes;

namespace JetBrains.ProjectModel;

public interface ISolutionProcessStartInfoPatcher : IProcessStartInfoPatcher
{
}
