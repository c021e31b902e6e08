using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using Mono.Debugging.Metadata;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// An expression compiled in the type of an object, with that object as this: a part of its DebuggerDisplay.
  /// </summary>
  internal class ExpressionValueReferenceInType<TValue> : ILExpressionValueReference<TValue> where TValue : class
  {
    private readonly TValue myThisObject;
    private readonly IValueMetadataProvider<TValue> myMetadataProvider;

    public ExpressionValueReferenceInType(IStackFrame frame, TValue thisObject, string exp,
      IEvaluationOptions creationOptions, IValueMetadataProvider<TValue> metadataProvider,
      ICompilationInfoProvider compilationInfoProvider, IMetadataHolder metadataHolder,
      IDebuggerExpressionCompiler expressionCompiler, IILCodeExecutor<TValue> ilCodeExecutor,
      IValueRoleFactory<TValue> roleFactory, ILogger logger, IDebuggerAssemblyLoadHelper loadHelper) : base(frame, exp,
      creationOptions, compilationInfoProvider, metadataHolder, expressionCompiler, ilCodeExecutor, roleFactory,
      loadHelper, logger)
    {
      myThisObject = thisObject;
      myMetadataProvider = metadataProvider;
    }

    protected override ExecutionDataBase CreateExecutionData(IMetadataMethod metadataMethod, IMethodBody methodBody,
      byte[] assembly, InfoForCompilationBase info) =>
      new TypeExecutionData<TValue>(metadataMethod, methodBody, assembly, info.Module, myThisObject);

    protected override (ICompilationResult Result, InfoForCompilationBase CompilationInfo) DoCompile(IEvaluationOptions options)
    {
      var compilationInfo = CompilationInfoProvider.GetTypeInfo(OriginatingFrame, myMetadataProvider.GetValueType(myThisObject)) ??
                            throw new ExpressionCompilationException(new FailedResult("No info for expression compilation"));
      return (ExpressionCompiler.CompileDisplayString(OriginatingFrame, compilationInfo, Expression, options), compilationInfo);
    }
  }
}
