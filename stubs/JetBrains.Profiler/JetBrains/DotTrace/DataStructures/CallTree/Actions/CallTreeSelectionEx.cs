// Stands in for the profiler libraries' reading of the call tree's selection from a user action's context.
using JetBrains.Application.DataContext;

namespace JetBrains.DotTrace.DataStructures.CallTree.Actions;

public static class CallTreeSelectionEx
{
  public static readonly DataConstant<CurrentSelection> Selection = new("CallTreeSelection");

  /// <summary>An empty selection when the context has none.</summary>
  public static CurrentSelection GetCurrentCallTreeSelection(this IDataContext context) => context.GetData(Selection) ?? new CurrentSelection(null);
}
