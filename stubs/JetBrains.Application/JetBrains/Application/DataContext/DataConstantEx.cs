// Stands in for the host platform's shorthand that makes a data constant's rule from a value.
namespace JetBrains.Application.DataContext;

public static class DataConstantEx
{
  // A rule named after the constant that answers it with the value.
  public static IDataRule CreateDataRule<T>(this DataConstant<T> constant, T value) => new DataRule<T>(constant.Name, constant, value);
}
