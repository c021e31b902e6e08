// Stands in for the profiler libraries' action of a double click or Enter in a snapshot's call tree.
using JetBrains.Application.DataContext;

namespace JetBrains.DotTrace.DataStructures.CallTree.Actions;

public interface IDoubleClickAndEnterLogic
{
  bool ShowActionInMenu { get; }

  string GetActionText();

  bool Available(CurrentSelection selection);

  void Execute(IDataContext context);
}
