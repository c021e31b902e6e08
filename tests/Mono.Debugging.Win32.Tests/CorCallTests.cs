/*
 * Checks how a call into the debuggee runs through the session. While the debuggee runs, the call
 * is listed as an evaluation; it completes from the callback of its own evaluation, and fails on
 * an exception callback or a timeout. Fake builds any interface from a single handler through
 * DispatchProxy. Session makes a session whose threads manager runs a given action when the
 * debuggee is continued, so callbacks arrive during the continue. Eval records the names of the
 * calls made on an evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Lifetimes;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Tests
{
  public class CorCallTests
  {
    /// <summary>Answers every call of its interface through one handler (name, arguments).</summary>
    public class Fake : DispatchProxy
    {
      public Func<string, object[], object> Handler;
      /// <summary>
      /// Each call passes its method's name and argument array to Handler. The handler fills out
      /// parameters by writing into that array, and its return value becomes the call's result.
      /// </summary>
      protected override object Invoke(MethodInfo method, object[] args) => Handler(method.Name, args);

      public static T Of<T>(Func<string, object[], object> handler)
      {
        // Create returns a proxy derived from Fake; the cast through object reaches its Handler
        // field.
        var fake = DispatchProxy.Create<T, Fake>();
        ((Fake) (object) fake).Handler = handler;
        return fake;
      }
    }

    /// <summary>
    /// The short evaluation timeout bounds how long the silent case waits before giving up.
    /// </summary>
    private static readonly PresentationOptions Options = new() { AllowTargetInvoke = true, EvaluationTimeout = 200 };

    /// <summary>A session whose debuggee, once continued, raises <paramref name="onContinue"/>'s event for the running evaluations.</summary>
    private static CorDebuggerSession Session(Action<CorDebuggerSession> onContinue)
    {
      var session = new GenericCoreClrDebuggerSession(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger<CorCallTests>(),
        new Mono.Debugging.Client.DebuggerOptions.DebuggerSessionOptions(), null, null, null, new RazorPathResolution.RazorFilePathResolverManager(), null);
      session.ThreadsManager = Fake.Of<IThreadsManager<ICorThread>>((name, _) =>
      {
        // Continuing the debuggee runs the given action inside the call, while the evaluation is
        // still pending.
        if (name == nameof(IThreadsManager<ICorThread>.ContinueWithTimeStamp)) onContinue(session);
        return null;
      });
      return session;
    }

    private static ICorDebugEval Eval(List<string> calls, ICorDebugValue result) => Fake.Of<ICorDebugEval>((name, args) =>
    {
      calls.Add(name);
      if (name == nameof(ICorDebugEval.GetResult)) args[0] = result;
      return 0;
    });

    [Fact]
    public void ACallIsListedWhileItRunsAndGivesTheResultOfItsOwnEvaluation()
    {
      var calls = new List<string>();
      var result = Fake.Of<ICorDebugValue>((_, _) => null);
      ICorDebugEval eval = null;
      var listed = false;
      var session = Session(s =>
      {
        listed = s.IsEvaluating && s.EvaluationInfos.Single().EvalDescription == "NewString text";
        foreach (var sink in s.GetSinks())
        {
          // A completion for an unrelated evaluation comes first to every sink. The call must
          // ignore it and finish only on its own eval.
          sink.OnComplete(null, new CorEvalEventArgs { Eval = Eval(new List<string>(), null) });
          sink.OnComplete(null, new CorEvalEventArgs { Eval = eval });
        }
      });
      eval = Eval(calls, result);

      // The value returned is the one GetResult put out for the matching eval.
      Assert.Same(result, session.RuntimeInvoke(null, new CorNewStringCall(session, "text", null, Options, eval), Options));
      Assert.True(listed);
      Assert.False(session.IsEvaluating);
      Assert.Empty(session.GetSinks());
      // Only NewString, to start, and GetResult, to read, are called on the call's own eval.
      Assert.Equal(new[] { nameof(ICorDebugEval.NewString), nameof(ICorDebugEval.GetResult) }, calls);
    }

    [Fact]
    public void ACallThatThrowsInTheDebuggeeOrDoesNotEndInTimeFails()
    {
      var calls = new List<string>();
      ICorDebugEval eval = null;
      // Every sink reports an exception for the call's own eval, which fails the call with the
      // evaluator's thrown exception.
      var session = Session(s => { foreach (var sink in s.GetSinks()) sink.OnException(null, new CorEvalEventArgs { Eval = eval }); });
      eval = Eval(calls, null);
      Assert.Throws<EvaluatorExceptionThrownException<ICorDebugValue>>(() =>
        session.RuntimeInvoke(null, new CorNewStringCall(session, "text", null, Options, eval), Options));

      calls.Clear();
      var silent = Session(_ => { });
      Assert.Throws<TimeOutException>(() => silent.RuntimeInvoke(null, new CorNewStringCall(silent, "text", null, Options, Eval(calls, null)), Options));
      // With no callback at all, the call times out and the eval is aborted after NewString. The
      // session then no longer reports evaluating.
      Assert.Equal(new[] { nameof(ICorDebugEval.NewString), nameof(ICorDebugEval.Abort) }, calls);
      Assert.False(silent.IsEvaluating);
    }
  }
}
