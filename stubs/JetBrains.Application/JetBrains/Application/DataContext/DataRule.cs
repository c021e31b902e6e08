// Stands in for the host platform's data rule that gives one value for a data constant.
namespace JetBrains.Application.DataContext;

public sealed class DataRule<T> : IDataRule
{
  public DataRule(string name, DataConstant<T> constant, T value)
  {
    Name = name;
    Constant = constant;
    Value = value;
  }

  public string Name { get; }

  public DataConstant<T> Constant { get; }

  public T Value { get; }

  public void AddTo(DictionaryDataContext context) => context.Put(Constant, Value);
}
