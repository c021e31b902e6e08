using System;
using System.Linq;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Win32.Evaluation
{
  /// <summary>
  /// Runs a compiled expression's method (it takes no parameters, see <see cref="CorExpressionCompiler"/>) in the interpreter, with the
  /// debuggee's core library as its known types, and turns what it returns into the runtime's value through the engine's value factory.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorILCodeExecutor : IILCodeExecutor<ICorValue>
  {
    private readonly IValueFactory<ICorValue> myValueFactory;

    [Injected] public CorDebuggerSession Session { get; protected internal set; }

    public CorILCodeExecutor(IValueFactory<ICorValue> valueFactory)
    {
      myValueFactory = valueFactory;
    }

    public ICorValue ExecuteMethod(IStackFrame frame, ExecutionDataBase executionData, IEvaluationOptions options, Lifetime lf)
    {
      var corlib = Session.AppDomainsManager.GetAllModules().FirstOrDefault(module => module.IsCorLib)?.Metadata?.MetadataAssembly
                   ?? throw new InterpreterException("The debuggee's core library is not loaded");
      return FrameValuesInterpreterContext.Execute(frame, executionData, options, new MetadataInterpreterKnownTypes(Session.MetadataStorage.MetadataLoader, corlib),
        Array.Empty<IInterpreterStackValue>(), myValueFactory, lf);
    }
  }
}
