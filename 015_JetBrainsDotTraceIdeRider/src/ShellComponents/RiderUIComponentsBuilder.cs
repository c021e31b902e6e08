/*
 * Builds the UI components around a RiderHostUI made from the injected threading service.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.DotTrace.Sessions.ShellComponents;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Profiler.Launcher;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class RiderUIComponentsBuilder : UIComponentsBuilderBase
  {
    private readonly IThreading myThreading;

    public RiderUIComponentsBuilder(IThreading threading)
    {
      myThreading = threading;
    }

    public override UIComponents Build()
    {
      var hostUi = new RiderHostUI(myThreading);
      // Each call creates a new RiderHostUI and passes that single instance as both arguments, so
      // both roles share one object.
      return new UIComponents(hostUi, hostUi);
    }
  }
}
