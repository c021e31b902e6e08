// Stands in for the host platform's lazily created component that a constructor asks for.
namespace JetBrains.Application.Components;

public interface ILazy<out T>
{
  T Value { get; }
}
