// The debugger worker's services that it hands into each engine session, as the host plays them (the IDE side holds no data for them here).
using Debugger.Common;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;

namespace Host.Debugger
{
  [DebuggerSessionComponent]
  public class HostSessionServices : ITypeDebugInfoProvider, IExpressionRangeProvider, ISourceHashCheckerProvider
  {
  }
}
