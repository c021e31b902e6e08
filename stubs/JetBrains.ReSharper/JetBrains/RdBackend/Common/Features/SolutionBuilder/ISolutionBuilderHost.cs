// Stands in for the IDE's build tool window in the frontend.

namespace JetBrains.RdBackend.Common.Features.SolutionBuilder;

public interface ISolutionBuilderHost
{
  void ShowToolWindow(bool activate);
}
