// Stands in for the coverage engine's container of a snapshot's components, over the host's component container.
using JetBrains.Application.Components;

namespace JetBrains.dotCover.Core.ComponentContainers;

public sealed class SimpleContainer : IReadOnlySimpleContainer
{
  private readonly IComponentContainer myContainer;

  public SimpleContainer(IComponentContainer container) => myContainer = container;

  public T GetComponent<T>() where T : class => myContainer.GetComponent<T>();
}
