// Stands in for the profiler libraries' built (or failed) component container of an opened snapshot.
using JetBrains.Application.Components;
using JetBrains.Util;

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

  public bool HasContainer => Result == ContainerResult.Success;

  public bool HasError() => Result != ContainerResult.Success;

  // What the user is told about a snapshot that failed to open, with the hint to get a newer version.
  public string GetErrorText(FileSystemPath path, string downloadLatest) =>
    $"The snapshot {path.Name} can't be opened by this version. {downloadLatest}";

  // Null when the build failed.
  public IComponentContainer GetContainerSafe() => Result == ContainerResult.Success ? myContainer : null;
}
