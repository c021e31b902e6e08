/*
 * Builds the go-to-snapshot popup controller for a solution. Create forwards the popup lifetime,
 * together with the component container and shell locks taken in the constructor, to
 * GoToSnapshotMethodControllerBuilder.Create.
 */
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Controls.GotoByName;
using JetBrains.DotTrace.Features.Goto;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Features.Goto;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Launcher
{
  [SolutionComponent]
  public class GoToSnapshotControllerBuilder : GoToSnapshotControllerBuilderStub
  {
    private readonly IComponentContainer myContainer;
    private readonly IShellLocks myLocks;

    public GoToSnapshotControllerBuilder(IComponentContainer container, IShellLocks locks)
    {
      myContainer = container;
      myLocks = locks;
    }

    public override GotoByNameController Create(Lifetime popupLifetime)
    {
      return GoToSnapshotMethodControllerBuilder.Create(popupLifetime, myContainer, myLocks);
    }
  }
}
