/*
 * Checks how a CoreCLR session from the shared container set-up wires evaluation. It covers the
 * runtime invocator, the refusal to invoke when options forbid it, expression compilation, and the
 * IL executor's guard. It also covers recording a thrown result as the result synthetic variable,
 * and a type resolver that does without the external resolver. Each test opens its own container
 * and session scope through SessionSetUp and disposes both at its end. The fakes below stand in
 * for debuggee objects the engine would read.
 */
using Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.RuntimeInvocation;
using Mono.Debugging.Win32.SyntheticVariable;
using Mono.Debugging.Win32.TypeResolution;
using Mono.Debugging.Win32.Frames;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Evaluation;
using static Mono.Debugging.Win32.Tests.SessionSetUp;

namespace Mono.Debugging.Win32.Tests
{
  public class EvaluationTests
  {
    /// <summary>
    /// Registered only in sessions opened by BeginCoreClrSession; because ResolveTypeName throws,
    /// any call to the external resolver fails the test that uses it.
    /// </summary>
    private class WorkerServices : IExternalTypeResolver
    {
      public string ResolveTypeName(IStackFrame stackFrame, string typeName) => throw new System.InvalidOperationException("asked the external resolver");
    }

    /// <summary>An expression's result: the value it gives or the exception it throws.</summary>
    private sealed class Result(System.Func<ICorValue> value) : NRefactoryValueReference<ICorValue>(null, "e")
    {
      public override IMetadataTypeLite DeclaredType => null;
      /// <summary>
      /// Runs the supplied delegate on every fetch, so a delegate that throws makes the fetch
      /// itself throw; the second Track call uses this to act as an evaluation that raised an
      /// exception.
      /// </summary>
      public override ICorValue GetValue(IValueFetchOptions options) => value();
      public override IValueRole GetPrimaryRole(IValueFetchOptions options) => null;
    }

    /// <summary>A thrown object whose exact type is a class the session has no metadata for.</summary>
    private sealed class Thrown : ICorDebugValue, ICorDebugValue2
    {
      public int GetType(out CorElementType type) { type = CorElementType.ELEMENT_TYPE_CLASS; return 0; }
      public int GetSize(out uint size) { size = 8; return 0; }
      public int GetAddress(out ulong address) { address = 0x1000; return 0; }
      /// <summary>
      /// The exact type's GetClass returns -1, a failing HRESULT, so no class can be read for the
      /// thrown object, while GetType still reports a class element type.
      /// </summary>
      public int GetExactType(out ICorDebugType type)
      {
        type = CorCallTests.Fake.Of<ICorDebugType>((name, args) =>
        {
          if (name == nameof(ICorDebugType.GetType)) args[0] = CorElementType.ELEMENT_TYPE_CLASS;
          return name == nameof(ICorDebugType.GetClass) ? -1 : 0;
        });
        return 0;
      }
    }

    /// <summary>
    /// Adds WorkerServices to the scope under every interface it implements, on top of what
    /// BeginSession registers for the CoreCLR debugger type.
    /// </summary>
    private static ILifetimeScope BeginCoreClrSession(IContainer container) =>
      BeginSession(container, GenericCoreClrDebuggerType.Instance, builder => builder.RegisterType<WorkerServices>().AsImplementedInterfaces());

    [Fact]
    public void MethodCallsOfTheValueRolesRunThroughTheSessionsRuntimeInvocator()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);

      // IsType demands exactly CorRuntimeInvocator, not a subclass; Same then checks it holds this
      // scope's very session instance.
      var invocator = Assert.IsType<CorRuntimeInvocator>(session.Resolve<IMetadataLiteInvocator<ICorValue>>());
      Assert.Same(session.Resolve<CorDebuggerSession>(), invocator.Session);
    }

    [Fact]
    public void NoCallRunsWhenTheOptionsForbidRunningDebuggeeCode()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);
      var corSession = session.Resolve<CorDebuggerSession>();
      // AllowTargetInvoke false is the switch under test; creating a string would need the
      // debuggee to run.
      var options = new PresentationOptions { AllowTargetInvoke = false };

      var call = new CorNewStringCall(corSession, "text", null, options, null);

      // RuntimeInvoke must throw before starting anything: afterwards the session is not
      // evaluating and holds no sinks.
      Assert.Throws<TargetInvokeDisabledException>(() => corSession.RuntimeInvoke(null, call, options));
      Assert.False(corSession.IsEvaluating);
      Assert.Empty(corSession.GetSinks());
    }

    [Fact]
    public void ExpressionsCompileIntoAMethodOfTheirOwnTypeOrTellTheirErrors()
    {
      // Only the core library's location is referenced, which is enough for integer arithmetic.
      var references = new[] { typeof(object).Assembly.Location };

      // "6 * 7" gives a SuccessResult, while the incomplete "6 *" gives a FailedResult instead of
      // throwing.
      Assert.IsType<SuccessResult>(DebuggerCSharpExpressionCompilerUtils.CompileExpressionMethod("E", "M", "", references, "6 * 7"));
      Assert.IsType<FailedResult>(DebuggerCSharpExpressionCompilerUtils.CompileExpressionMethod("E", "M", "", references, "6 *"));
    }

    [Fact]
    public void CompiledExpressionsDoNotRunBeforeTheDebuggeesCoreLibraryIsLoaded()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);
      var executor = session.Resolve<IILCodeExecutor<ICorValue>>();

      // No debuggee module has been loaded in this fresh session, and ExecuteMethod is expected to
      // throw InterpreterException.
      Assert.Throws<InterpreterException>(() => executor.ExecuteMethod(null, null, new EvaluationOptions(), JetBrains.Lifetimes.Lifetime.Eternal));
    }

    [Fact]
    public void AnEvaluationsThrownExceptionIsTheResultVariableInTheDomainTheHolderKeeps()
    {
      // The application's culture, which the core's strings (the result variable's name) are read in.
      JetBrains.Application.I18n.CultureContextComponent.Instance.Value = new JetBrains.Application.I18n.CultureContextComponent();
      using var container = BuildContainer();
      using var session = BeginCoreClrSession(container);
      var corSession = session.Resolve<CorDebuggerSession>();
      // The adapter answers only its AppDomainId getter, with 7, and the frame only its session
      // and adapter getters; every other member of either fake returns null.
      var adapter = CorCallTests.Fake.Of<IFramePhysicalAdapter>((name, _) => name == "get_AppDomainId" ? 7ul : null);
      var frame = CorCallTests.Fake.Of<IStackFrameInternal>((name, _) =>
        name == "get_DebuggerSession" ? corSession : name == "get_PhysicalAdapter" ? adapter : null);
      // Wraps a Result in a fake IValue whose only answered member is ValueReference.
      IValue<ICorValue> Value(Result result) => CorCallTests.Fake.Of<IValue<ICorValue>>((name, _) => name == "get_ValueReference" ? result : null);
      var tracker = session.Resolve<IEvaluateResultTracker>();
      // Kept so the stored result can later be checked to be this same instance.
      var thrown = SimpleCorValue.Create(new Thrown());

      // The first Track yields a plain value; the second, whose fetch throws
      // EvaluatorExceptionThrownException carrying thrown, is the one whose exception object must
      // end up as the result variable.
      tracker.Track(frame, Value(new Result(() => SimpleCorValue.Create(new Thrown()))), 0, null);
      tracker.Track(frame, Value(new Result(() => throw new EvaluatorExceptionThrownException<ICorValue>(thrown, "System.Exception", "thrown"))), 0, null);

      // The manager holds an entry under ResultKey, labelled with that key, bound to domain 7
      // taken from the frame's adapter, and whose value is the very object carried by the
      // exception.
      Assert.True(session.Resolve<CorSyntheticVariableManager>().TryGet(CorSyntheticVariableManager.ResultKey, out var result));
      Assert.Equal(CorSyntheticVariableManager.ResultKey, result.Label);
      Assert.Equal(7ul, result.AppDomainId);
      Assert.Same(thrown, result.GetValue(null));
    }

    [Fact]
    public void TheCorEnginesTypeResolverNeverAsksTheExternalResolver()
    {
      using var container = BuildContainer();
      using var session = BeginCoreClrSession(container);
      // Every member of this fake frame returns null.
      var frame = CorCallTests.Fake.Of<IStackFrame<ICorFrame>>((_, _) => null);

      // The answer is null; had the resolver consulted WorkerServices, it would have thrown
      // InvalidOperationException instead.
      Assert.Null(session.Resolve<CorDebuggerEvaluatorTypeResolver>().ResolveTypeName(frame, "List"));
    }
  }
}
