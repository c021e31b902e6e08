// Stands in for the host platform's data context built from the values its UI hands over.
using System.Collections.Generic;

namespace JetBrains.Application.DataContext;

public class DictionaryDataContext : IDataContext
{
  private readonly Dictionary<object, object> myValues = new();

  public DictionaryDataContext With<T>(DataConstant<T> constant, T value) where T : class
  {
    myValues[constant] = value;
    return this;
  }

  internal void Put(object constant, object? value) => myValues[constant] = value!;

  public T? GetData<T>(DataConstant<T> constant) where T : class => myValues.TryGetValue(constant, out var value) ? (T) value : null;
}
