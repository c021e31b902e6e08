// Stands in for the host platform's view of a container's composition.
using System.Threading.Tasks;

namespace JetBrains.Application.Components;

public interface IContainerComposing
{
  /// <summary>Completes once the container has created its components.</summary>
  Task WhenContainerAsyncComposed();
}
