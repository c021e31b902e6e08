using Debugger.Common;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.RazorPathResolution;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// The session of a CoreCLR debuggee: the engine reaches the runtime through the debugging shim (dbgshim),
  /// which each kind of CoreCLR session locates its own way.
  /// </summary>
  public abstract class CoreClrDebuggerSession : CorDebuggerSession
  {
    protected CoreClrDebuggerSession(Lifetime lifetime, ILogger logger, DebuggerSessionOptions options, IExpressionRangeProvider expressionRangeProvider,
      ISourceHashCheckerProvider hashCheckerProvider, IRazorFilePathResolverManager razorPathResolverManager,
      IStackWalkerFactory stackWalkerFactory)
      : base(lifetime, logger, options, expressionRangeProvider, hashCheckerProvider, razorPathResolverManager, stackWalkerFactory)
    {
    }

    public override bool IsNetCore => true;

    protected override Debugging.Debugee.DebugeeRuntime CalculateDebugeeRuntime() => new Debugee.CoreClrDebugeeRuntime(this);

    /// <summary>The debugging shim for the runtime of the process <paramref name="procId"/>.</summary>
    protected abstract FileSystemPath GetDbgShimPath(int procId);
  }
}
