/*
 * Listens for method navigation requests from the protocol model and opens each fully qualified
 * method name in the IDE, catching any exception so it does not reach the handler.
 */
using JetBrains.Annotations;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Rider.Monitoring
{
  [UsedImplicitly]
  public class NavigatorStub
  {
    public NavigatorStub([NotNull] DpaProtocolSolution protocolSolution, [NotNull] FqnNavigator fqnNavigator, Lifetime lifetime)
    {
      protocolSolution.NavigateToMethod.Advise(lifetime, fqn =>
      {
        Logger.CatchSilent(() => fqnNavigator.NavigateTo(new Element(ElementKind.Method, fqn)));
      });
    }
  }
}
