using System.Linq;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Evaluation
{
  /// <summary>
  /// Compiles an expression with Roslyn, as every engine does, against the frame's module and the modules loaded in the
  /// debuggee, into a static method without parameters: the frame's variables are not handed in (their names are in the
  /// module's symbols, which this engine does not read for it yet).
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExpressionCompiler : IDebuggerExpressionCompiler
  {
    public const string TypeName = "DebuggerExpression";
    public const string MethodName = "Evaluate";

    [Injected] public CorDebuggerSession Session { get; protected internal set; }

    public bool CanCompile(IStackFrame frame) => frame is Backend.CallStacks.IStackFrame<ICorFrame> { Frame: ICorIlFrame };

    public ICompilationResult CompileExpression(IStackFrame frame, MethodInfoForCompilation methodInfoForCompilation, string exp, IEvaluationOptions options)
    {
      var references = Session.AppDomainsManager.GetAllModules().Select(module => module.AssemblyPath.FullPath).Prepend(frame.ModuleInfo.AssemblyPath.FullPath);
      return DebuggerCSharpExpressionCompilerUtils.CompileExpressionMethod(TypeName, MethodName, "", references, exp);
    }

    /// <summary>Display strings are not compiled for this engine yet: the caller falls back to the plain value.</summary>
    public ICompilationResult CompileDisplayString(IStackFrame frame, TypeInfoForCompilation typeInfoForCompilation, string exp, IEvaluationOptions options) =>
      new FailedResult("Display strings are not compiled by this engine");
  }
}
