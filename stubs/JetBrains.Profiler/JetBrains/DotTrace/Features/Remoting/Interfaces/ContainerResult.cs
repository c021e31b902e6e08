// Stands in for the profiler libraries' outcome of building a snapshot's component container.
namespace JetBrains.DotTrace.Features.Remoting.Interfaces;

public enum ContainerResult
{
  Success,
  BuildError
}
