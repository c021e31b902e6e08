// Stands in for the host platform's rule that puts a value into a user action's context.

namespace JetBrains.Application.DataContext;

public interface IDataRule
{
  string Name { get; }

  /// <summary>
  /// Puts the rule's value, computed from the context, into it.
  /// </summary>
  void AddTo(DictionaryDataContext context);
}
