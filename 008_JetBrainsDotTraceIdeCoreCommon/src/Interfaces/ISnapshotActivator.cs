/*
 * Opens a snapshot in the IDE, given either a recent-snapshot entry or a file path, together with
 * the scenario it is opened under.
 */
using JetBrains.Common.SnapshotManagement;
using JetBrains.DotTrace.DataStructures.Other;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  /// <summary>
  /// Activate snapshot inside IDE.
  /// </summary>
  public interface ISnapshotActivator
  {
    void Activate(IRecentSnapshot artefact, SnapshotOpeningScenario scenario);
    void Activate(FileSystemPath path, SnapshotOpeningScenario scenario);
  }
}
