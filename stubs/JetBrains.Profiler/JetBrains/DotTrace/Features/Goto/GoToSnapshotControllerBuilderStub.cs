// Stands in for the profiler libraries' builder of the go-to-method popup of open snapshots, which each host provides.
using JetBrains.Application.UI.Controls.GotoByName;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Features.Goto;

public abstract class GoToSnapshotControllerBuilderStub
{
  public abstract GotoByNameController Create(Lifetime popupLifetime);
}
