// Stands in for the host platform's context of a user action: the data its UI hands over.

namespace JetBrains.Application.DataContext;

public interface IDataContext
{
  /// <summary>
  /// Null when the context holds no such value.
  /// </summary>
  T? GetData<T>(DataConstant<T> constant) where T : class;
}
