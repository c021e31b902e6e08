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
using static Mono.Debugging.Win32.Tests.SessionSetUp;

namespace Mono.Debugging.Win32.Tests
{
  public class EvaluationTests
  {
    [Fact]
    public void MethodCallsOfTheValueRolesRunThroughTheSessionsRuntimeInvocator()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);

      var invocator = Assert.IsType<CorRuntimeInvocator>(session.Resolve<IMetadataLiteInvocator<ICorValue>>());
      Assert.Same(session.Resolve<CorDebuggerSession>(), invocator.Session);
    }

    [Fact]
    public void NoCallRunsWhenTheOptionsForbidRunningDebuggeeCode()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);
      var corSession = session.Resolve<CorDebuggerSession>();
      var options = new PresentationOptions { AllowTargetInvoke = false };

      var call = new CorNewStringCall(corSession, "text", null, options, null);

      Assert.Throws<TargetInvokeDisabledException>(() => corSession.RuntimeInvoke(null, call, options));
      Assert.False(corSession.IsEvaluating);
      Assert.Empty(corSession.GetSinks());
    }

    [Fact]
    public void ExpressionsCompileIntoAMethodOfTheirOwnTypeOrTellTheirErrors()
    {
      var references = new[] { typeof(object).Assembly.Location };

      Assert.IsType<SuccessResult>(DebuggerCSharpExpressionCompilerUtils.CompileExpressionMethod("E", "M", "", references, "6 * 7"));
      Assert.IsType<FailedResult>(DebuggerCSharpExpressionCompilerUtils.CompileExpressionMethod("E", "M", "", references, "6 *"));
    }

    [Fact]
    public void CompiledExpressionsDoNotRunBeforeTheDebuggeesCoreLibraryIsLoaded()
    {
      using var container = BuildContainer();
      using var session = BeginSession(container, GenericCoreClrDebuggerType.Instance);
      var executor = session.Resolve<IILCodeExecutor<ICorValue>>();

      Assert.Throws<InterpreterException>(() => executor.ExecuteMethod(null, null, new EvaluationOptions(), JetBrains.Lifetimes.Lifetime.Eternal));
    }
  }
}
