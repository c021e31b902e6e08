/*
 * Opens a function in the call tree of the snapshot that is active at the moment, by handing its
 * ID to that snapshot's call-tree command executor.
 */
using System;
using JetBrains.Common.Util.Metadata;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;
using JetBrains.DotTrace.DataStructures;
using JetBrains.ProjectModel;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Navigation;

[SolutionComponent]
public class FunctionViewer
{
  readonly IActiveSnapshotComponentTracker myActiveSnapshotTracker;

  public FunctionViewer(IActiveSnapshotComponentTracker componentTracker)
  {
    myActiveSnapshotTracker = componentTracker;
  }

  /// <summary>
  /// Throws a plain Exception when no snapshot is active or the active one has no call-tree command
  /// executor, so callers must be ready for both.
  /// </summary>
  public void Show(FunctionUIDm fuid)
  {
    var sessionInfo = myActiveSnapshotTracker.Value;
    if (sessionInfo == null)
      throw new Exception("No active snapshot");

    var commandExecutor = sessionInfo.TryGetData<ICallTreeCommandsExecutor>();
    if (commandExecutor == null)
      throw new Exception("No active converted snapshot");

    commandExecutor.Navigate(fuid);
  }
}
