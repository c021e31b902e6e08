// Stands in for the host platform's range of settings layers a store is bound to.

namespace JetBrains.Application.Settings;

public sealed class ContextRange
{
  private ContextRange(string name) => Name = name;

  public static ContextRange ApplicationWide { get; } = new("ApplicationWide");

  public static ContextRange Custom(JetBrains.Application.DataContext.IDataContext first, JetBrains.Application.DataContext.IDataContext last) => new("Custom");

  public string Name { get; }
}
