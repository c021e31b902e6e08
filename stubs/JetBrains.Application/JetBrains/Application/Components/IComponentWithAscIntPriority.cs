// Stands in for the host platform's component ordered among its kind by ascending priority.
namespace JetBrains.Application.Components;

public interface IComponentWithAscIntPriority
{
  int Priority { get; }
}
