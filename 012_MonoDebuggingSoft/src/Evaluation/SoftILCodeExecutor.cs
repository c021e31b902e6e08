using System;
using System.Linq;
using JetBrains.Lifetimes;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Soft.CallStacks;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Soft.Evaluation
{
  /// <summary>
  /// Runs a compiled expression's method in the interpreter, handing it the frame's variables its parameters name, and
  /// turns what it returns into the runtime's value through the engine's value factory (the same run for every engine).
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftILCodeExecutor : IILCodeExecutor<Value>
  {
    private readonly IMetadataStorage<ModuleMirror> myMetadataStorage;
    private readonly IValueFactory<Value> myValueFactory;

    public SoftILCodeExecutor(IMetadataStorage<ModuleMirror> metadataStorage, IValueFactory<Value> valueFactory)
    {
      myMetadataStorage = metadataStorage;
      myValueFactory = valueFactory;
    }

    public Value ExecuteMethod(IStackFrame frame, ExecutionDataBase executionData, IEvaluationOptions options, Lifetime lf)
    {
      var softFrame = frame.GetSoftFrame();
      // The core library's metadata is read into the loader, so the interpreter's primitive types resolve.
      var corlib = myMetadataStorage.GetModuleMetadata(softFrame.Domain.Corlib.ManifestModule).MetadataAssembly;
      var parameters = executionData.Method.Parameters;
      var arguments = SoftExpressionCompiler.Variables(softFrame).Select((variable, index) => ToStackValue(variable.Read(), parameters[index].Type)).ToArray();
      return FrameValuesInterpreterContext.Execute(frame, executionData, options, new MetadataInterpreterKnownTypes(myMetadataStorage.MetadataLoader, corlib),
        arguments, myValueFactory, lf);
    }

    private static IInterpreterStackValue ToStackValue(Value value, JetBrains.Metadata.Reader.API.IMetadataType type) => value switch
    {
      StringMirror text => new StringStackValue(text.Value, type),
      PrimitiveValue { Value: null } => new NullStackValue(type),
      PrimitiveValue primitive => new PrimitiveStackValue(primitive.Value, type),
      _ => throw new InterpreterException($"A value of type {type.FullName} is not handed to the interpreter")
    };
  }
}
