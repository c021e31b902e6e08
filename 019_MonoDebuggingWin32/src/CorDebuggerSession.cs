using Debugger.Common;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Debugee;
using Mono.Debugging.Tools;
using Mono.Debugging.Win32.CorDebugThreadTools;
using Mono.Debugging.Win32.RazorPathResolution;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// The session of the CLR debugging API engine: the debuggee process (live or a dump), its run state and the
  /// session's SOS host. Desktop and CoreCLR sessions derive from it.
  /// </summary>
  public abstract class CorDebuggerSession
  {
    protected CorDebuggerSession(Lifetime lifetime, ILogger logger, IExpressionRangeProvider expressionRangeProvider,
      ISourceHashCheckerProvider hashCheckerProvider, IRazorFilePathResolverManager razorPathResolverManager,
      IStackWalkerFactory stackWalkerFactory)
    {
      Lifetime = lifetime;
      Logger = logger;
      ExpressionRangeProvider = expressionRangeProvider;
      HashCheckerProvider = hashCheckerProvider;
      RazorPathResolverManager = razorPathResolverManager;
      StackWalkerFactory = stackWalkerFactory;
    }

    public Lifetime Lifetime { get; }

    public ILogger Logger { get; }

    public abstract bool IsNetCore { get; }

    public IRazorFilePathResolverManager RazorPathResolverManager { get; }

    public IExpressionRangeProvider ExpressionRangeProvider { get; }

    public ISourceHashCheckerProvider HashCheckerProvider { get; }

    public IStackWalkerFactory StackWalkerFactory { get; }

    /// <summary>The debuggee process id, once the session has started or attached; null before and for dumps.</summary>
    public long? ProcessId { get; protected set; }

    public string ProcessName { get; protected set; }

    /// <summary>The dump file a dump session reads; null for a live process.</summary>
    public string DumpLocation { get; protected set; }

    public bool IsDumpDebug => DumpLocation != null;

    /// <summary>True while the debuggee runs; SOS can inspect it only while it is stopped.</summary>
    public bool IsRunning { get; protected set; }

    public DebugeeRuntime DebugeeRuntime { get; protected set; }

    /// <summary>The evaluations running now; each lives in the list while it runs.</summary>
    public IViewableList<EvaluationInfo> EvaluationInfos { get; } = new ViewableList<EvaluationInfo>();

    [Injected]
    public SosHost SosHost { get; set; }

    /// <summary>The metadata of the debuggee's modules.</summary>
    [Injected]
    public IMetadataStorage<ICorDebugModule> MetadataStorage { get; set; }

    public ProcessInfo GetProcessInfo() => new ProcessInfo(ProcessId, ProcessName);
  }
}
