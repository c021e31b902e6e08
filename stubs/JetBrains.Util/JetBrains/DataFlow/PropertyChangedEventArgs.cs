// Stands in for the data-flow library's change of a property's value.

namespace JetBrains.DataFlow;

public sealed class PropertyChangedEventArgs<T>
{
  public PropertyChangedEventArgs(bool hasNew, T @new)
  {
    HasNew = hasNew;
    New = @new;
  }

  public bool HasNew { get; }

  public T New { get; }
}
