// Stands in for the host platform's data rule that answers its constant with a fixed value.
namespace JetBrains.Application.DataContext;

public class ValueDataRule<T> : IDataRule where T : class
{
  public ValueDataRule(DataConstant<T> constant, T value)
  {
    Constant = constant;
    Value = value;
  }

  public DataConstant<T> Constant { get; }
  public T Value { get; }
  public string Name => Constant.Name;

  public void AddTo(DictionaryDataContext context) => context.With(Constant, Value);
}
