// Stands in for the coverage engine's container of a snapshot's components.

namespace JetBrains.dotCover.Core.ComponentContainers;

public interface IReadOnlySimpleContainer
{
  T GetComponent<T>() where T : class;
}
