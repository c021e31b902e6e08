/*
 * Compiles either a user expression in a method's context or a display string in a type's context,
 * each into an ICompilationResult. CanCompile reports for a frame whether compiling against it is
 * possible. The method or type info passed to the compile calls must not be null.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation.TypeParameters;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation
{
	public interface IDebuggerExpressionCompiler
	{
		bool CanCompile(IStackFrame frame);

		ICompilationResult CompileExpression(IStackFrame frame, [NotNull] MethodInfoForCompilation methodInfoForCompilation, string exp, IEvaluationOptions options);

		ICompilationResult CompileDisplayString(IStackFrame frame, [NotNull] TypeInfoForCompilation typeInfoForCompilation, string exp, IEvaluationOptions options);
	}
}
