// Stands in for the host platform's data rule: a named provider of a data constant's value.
namespace JetBrains.Application.DataContext;

public interface IDataRule
{
  string Name { get; }

  /// <summary>
  /// Puts the rule's value, computed from the context, into it.
  /// </summary>
  void AddTo(DictionaryDataContext context);
}
