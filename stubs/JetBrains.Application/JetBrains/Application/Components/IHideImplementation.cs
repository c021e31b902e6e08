// Stands in for the host platform's marker that a component replaces another.

namespace JetBrains.Application.Components;

public interface IHideImplementation<T>
{
}
