/*
 * Publishes a Rd workspace model whose Snapshot property follows the workspace's snapshot
 * presentation container: whenever a non-null container appears, a new Rd snapshot is built for it
 * with that container's lifetime, and the property is set back to null when that lifetime
 * terminates.
 */
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation.Interface;
using JetBrains.dotCover.Model.Interface.Workspace;
using JetBrains.dotCover.Resources;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Workspaces
{
  [SolutionComponent]
  internal class RiderWorkspaceFactory
  {
    private readonly RiderCoverageSnapshotFactory myRiderCoverageSnapshotFactory;

    public RiderWorkspaceFactory(RiderCoverageSnapshotFactory riderCoverageSnapshotFactory)
    {
      myRiderCoverageSnapshotFactory = riderCoverageSnapshotFactory;
    }

    public RdDotCoverWorkspace CreateRiderWorkspace(Lifetime workspaceLifetime, IWorkspacePresentation workspacePresentation)
    {
      var riderWorkspace = new RdDotCoverWorkspace();

      workspacePresentation.GetComponent<Legacy.SnapshotCore.Presenters.Interface.ISnapshotPresentationProvider>()
                           .SnapshotPresentationContainer.WhenNotNull(workspaceLifetime,
                              (snapshotLifetime, snapshotContainer) =>
                              {
                                riderWorkspace.Snapshot.Value = myRiderCoverageSnapshotFactory.CreateRiderSnapshot(snapshotLifetime, snapshotContainer);
                                // Clearing on termination keeps the frontend from holding a
                                // snapshot whose bindings have already ended; a later container
                                // then sets a new value.
                                snapshotLifetime.OnTermination(() => riderWorkspace.Snapshot.Value = null);
                              });

      return riderWorkspace;
    }
  }
}
