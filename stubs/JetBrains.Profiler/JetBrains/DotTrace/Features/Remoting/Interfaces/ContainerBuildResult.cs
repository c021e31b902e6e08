// Stands in for the profiler libraries' built (or failed) component container of an opened snapshot.
using JetBrains.Application.Components;

namespace JetBrains.DotTrace.Features.Remoting.Interfaces;

public class ContainerBuildResult
{
  private readonly IComponentContainer myContainer;

  private ContainerBuildResult(ContainerResult result, IComponentContainer container)
  {
    Result = result;
    myContainer = container;
  }

  public ContainerResult Result { get; }

  public static ContainerBuildResult Success(IComponentContainer container) => new(ContainerResult.Success, container);

  public static ContainerBuildResult Error(ContainerResult result) => new(result, null);

  // Null when the build failed.
  public IComponentContainer GetContainerSafe() => Result == ContainerResult.Success ? myContainer : null;
}
