using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Lifetimes;
using JetBrains.UI.Interop;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Win32.Evaluation;

namespace Mono.Debugging.Win32.CorMethodCalls;

/// <summary>
/// One evaluation in the debuggee through one ICorDebugEval: a subclass starts it (<see cref="RuntimeInvoke"/>), the
/// debuggee runs, and the runtime's eval-complete or eval-exception event ends it. The session lists it while it runs.
/// </summary>
public abstract class CorCall : AsyncOperationBase<ICorDebugValue>, ICorEvalEventSink {
  protected readonly ICorDebugEval _eval;
  private readonly TaskCompletionSource<ICorDebugValue> myResult = new(TaskCreationOptions.RunContinuationsAsynchronously);

  protected CorCall([NotNull] CorDebuggerSession session, [NotNull] IThread thread, IValueFetchOptions options, [NotNull] ICorDebugEval eval) {
    Session = session;
    Thread = thread;
    Options = options;
    _eval = eval;
    CancellationDef = new LifetimeDefinition(session.Lifetime);
    EvaluationDef = new LifetimeDefinition(CancellationDef.Lifetime);
  }

  protected CorDebuggerSession Session { get; }
  public IThread Thread { get; }
  public IValueFetchOptions Options { get; }

  /// <summary>Starts the evaluation on the eval object; the debuggee runs it once the session continues.</summary>
  protected abstract void RuntimeInvoke();

  protected abstract string GetDescription();

  public override string Description => GetDescription();
  public override Task RawTask => myResult.Task;
  public override bool WasStoppedAtBreakEvent => false;
  public override LifetimeDefinition CancellationDef { get; }
  public override LifetimeDefinition EvaluationDef { get; }

  /// <summary>
  /// Runs the call and waits up to <paramref name="timeout"/> ms for its result. Throws
  /// <see cref="EvaluatorExceptionThrownException{TValue}"/> when the debuggee code threw, <see cref="TimeOutException"/>
  /// (after aborting) when it did not finish in time, and <see cref="EvaluatorAbortedException"/> when it was aborted.
  /// </summary>
  public ICorDebugValue Invoke(int timeout) {
    var info = new EvaluationInfo(Description);
    Session.EvaluationInfos.Add(info);
    Session.AddEvalSink(this);
    try {
      RuntimeInvoke();
      Session.ThreadsManager.ContinueWithTimeStamp();
      if (!myResult.Task.Wait(TimeSpan.FromMilliseconds(timeout)) && !myResult.Task.IsCompleted) {
        Abort();
        throw new TimeOutException($"Evaluation timed out: {info.EvalDescription}");
      }
      return myResult.Task.Result;
    }
    catch (AggregateException e) when (e.InnerException != null) {
      throw e.InnerException;
    }
    finally {
      Session.RemoveEvalSink(this);
      Session.EvaluationInfos.Remove(info);
      EvaluationDef.Terminate();
    }
  }

  public override void Abort() {
    if (myResult.TrySetException(new EvaluatorAbortedException()))
      _eval.Abort();
    CancellationDef.Terminate();
  }

  public void OnDebuggeeExited() =>
    myResult.TrySetException(new EvaluatorAbortedException("The debuggee exited during the evaluation"));

  public void OnComplete(object eventProcessor, CorEvalEventArgs e) {
    if (e.Eval != _eval) return;
    _eval.GetResult(out var result).AssertSucceeded("eval.GetResult");
    myResult.TrySetResult(result);
  }

  public void OnException(object eventProcessor, CorEvalEventArgs e) {
    if (e.Eval != _eval) return;
    _eval.GetResult(out var exception).AssertSucceeded("eval.GetResult");
    var typeName = exception == null ? CorMethodCall.UnknownTypeName : Session.GetTypeName(exception.GetExactType());
    myResult.TrySetException(new EvaluatorExceptionThrownException<ICorDebugValue>(exception, typeName,
      $"{typeName} was thrown while evaluating {Description}"));
  }
}
