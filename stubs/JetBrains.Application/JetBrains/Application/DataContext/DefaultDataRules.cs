// Stands in for the host platform's ready-made data rules.
namespace JetBrains.Application.DataContext;

public static class DefaultDataRules
{
  // A rule that answers the constant with the value.
  public static IDataRule CreateDataRule<T>(DataConstant<T> constant, T value) where T : class => new ValueDataRule<T>(constant, value);
}
