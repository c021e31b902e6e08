// Stands in for the IDE frontend's registry of flags as the backend sees it; the frontend's registry is not modelled, so every flag is off.
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;

namespace JetBrains.RdBackend.Common.Features.Settings;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class IdeaRegistry
{
  public bool GetBoolean(string key) => false;
}
