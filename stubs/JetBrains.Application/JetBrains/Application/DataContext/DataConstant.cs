// Stands in for the host platform's typed key of a value in a user action's context.

namespace JetBrains.Application.DataContext;

public sealed class DataConstant<T> where T : class
{
  public DataConstant(string name) => Name = name;

  public string Name { get; }

  public override string ToString() => Name;
}
