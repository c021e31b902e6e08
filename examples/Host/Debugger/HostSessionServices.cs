// The debugger worker's services that it hands into each engine session, as the host plays them (the IDE side holds no data for them here).
using Debugger.Common;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.Evaluation;
using Mono.Debugging.Tools;

namespace Host.Debugger
{
  [DebuggerSessionComponent]
  public class HostSessionServices : ITypeDebugInfoProvider, IExpressionRangeProvider, ISourceHashCheckerProvider, IGlobalCancellable, IExternalTypeResolver
  {
    /// <summary>The IDE side holds no code model here: no name resolves to a type.</summary>
    public string ResolveTypeName(IStackFrame stackFrame, string typeName) => null;

    /// <summary>The host starts no evaluations of its own: nothing to cancel.</summary>
    public void Cancel(bool needToCompleteImmediateEvaluations)
    {
    }

    public void CancelEvaluations()
    {
    }
  }
}
