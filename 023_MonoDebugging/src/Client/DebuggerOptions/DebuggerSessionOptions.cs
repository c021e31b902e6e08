using JetBrains.Collections.Viewable;
using Mono.Debugging.HotReload;

namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// The options a debugger session is started with; the IDE may change some while it runs.
  /// </summary>
  public class DebuggerSessionOptions : IDebuggerSessionOptions
  {
    public IEvaluationOptions EvaluationOptions { get; set; } = new EvaluationOptions();
    public DebugKind DebugKind { get; set; }
    public bool ProjectAssembliesOnly { get; set; }
    public bool EnableExternalSourceDebug { get; set; }
    /// <summary>While true (with external sources on), optimized methods are de-optimized where a breakpoint is set or a step goes in.</summary>
    public bool DeOptimizeMethodsOnStepInAndMethodsWithBreakpoints { get; set; }
    public bool EnableHeuristicPathResolve { get; set; }
    public bool TrackHandledExceptionsInAsyncCode { get; set; }
    /// <summary>While true, exceptions thrown and caught outside the user's code are reported too; followed while the session runs.</summary>
    public IViewableProperty<bool> ProcessExceptionsOutsideMyCode { get; } = new ViewableProperty<bool>(false);
    public bool DisableJitOptimizationOnModuleLoad { get; set; }
    public bool StepOverPropertiesAndOperators { get; set; }
    public bool IsRemoteDebug { get; set; }
    public bool IgnorePrecompiledAssemblies { get; set; }
    public bool ForceLoadMethodByToken { get; set; }
    public bool EnableSingleThreadStepper { get; set; }
    public bool DisableSteppingHandlers { get; set; }
    public HotReloadInfo HotReload { get; set; }

    /// <summary>While true, the time between debugger stops is tracked.</summary>
    public IViewableProperty<bool> ShowElapsedTimeBetweenDebuggerStops { get; } = new ViewableProperty<bool>(false);

    /// <summary>While true, the time between debugger stops is read from the runtime's events even where that slows the debuggee.</summary>
    public IViewableProperty<bool> ForceEventPipesForTimeBetweenDebuggerStops { get; } = new ViewableProperty<bool>(false);
  }
}
