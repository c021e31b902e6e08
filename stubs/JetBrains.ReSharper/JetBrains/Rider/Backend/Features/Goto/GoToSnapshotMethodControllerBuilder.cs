// Stands in for the IDE backend's builder of the go-to popup over open snapshots' methods (IDE UI: a plain stand-in).
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Controls.GotoByName;
using JetBrains.Lifetimes;

namespace JetBrains.Rider.Backend.Features.Goto;

public static class GoToSnapshotMethodControllerBuilder
{
  public static GotoByNameController Create(Lifetime popupLifetime, IComponentContainer container, IShellLocks locks) => new(popupLifetime);
}
