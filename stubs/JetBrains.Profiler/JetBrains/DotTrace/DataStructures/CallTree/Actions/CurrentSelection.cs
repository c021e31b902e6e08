// Stands in for the profiler libraries' selection in a snapshot's call tree.
using JetBrains.Common.Util.Metadata;

namespace JetBrains.DotTrace.DataStructures.CallTree.Actions;

public class CurrentSelection
{
  public CurrentSelection(FunctionUIDm? selectedUid) => SelectedUid = selectedUid;

  public FunctionUIDm? SelectedUid { get; }
}
