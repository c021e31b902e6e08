/*
 * Gives Rider as the reason a snapshot was opened, a constant that depends on no state.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.DotTrace.Features.Shell;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents;
using JetBrains.Common.SnapshotManagement.Statistics;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class RiderOpenReason : IdeOpenReason
  {
    /// <summary>
    /// The same value is returned on every read.
    /// </summary>
    public override SnapshotOpenReason Reason => SnapshotOpenReason.Rider;
  }
}
