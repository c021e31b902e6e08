// The debugger worker's services that it hands into each engine session, as the host plays them (the IDE side holds no data for them here).
using Debugger.Common;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Tools;

namespace Host.Debugger
{
  [DebuggerSessionComponent]
  public class HostSessionServices : ITypeDebugInfoProvider, IExpressionRangeProvider, ISourceHashCheckerProvider, IGlobalCancellable
  {
    /// <summary>The host starts no evaluations of its own: nothing to cancel.</summary>
    public void Cancel(bool needToCompleteImmediateEvaluations)
    {
    }

    public void CancelEvaluations()
    {
    }
  }
}
