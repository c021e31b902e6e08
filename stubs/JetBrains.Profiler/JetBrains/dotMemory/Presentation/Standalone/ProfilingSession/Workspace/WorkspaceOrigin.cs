// Stands in for the memory profiler's origin of a workspace: here, the profile configuration it is opened for.
using JetBrains.Profiler.Configuration;

namespace JetBrains.dotMemory.Presentation.Standalone.ProfilingSession.Workspace
{
  public sealed class WorkspaceOrigin
  {
    public WorkspaceOrigin(ProfileConfiguration configuration) => Configuration = configuration;

    public ProfileConfiguration Configuration { get; }
  }
}
