/*
 * Reports why a snapshot was opened; this base always answers Unknown, and subclasses may override
 * the virtual property.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Common.SnapshotManagement.Statistics;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class IdeOpenReason
  {
    public virtual SnapshotOpenReason Reason => SnapshotOpenReason.Unknown;
  }
}
