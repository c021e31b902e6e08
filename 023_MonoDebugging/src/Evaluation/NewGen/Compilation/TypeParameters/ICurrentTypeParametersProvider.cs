/*
 * Gets the type arguments in effect for a frame's method from its compilation info and the
 * evaluation options.
 */
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.TypeParameters
{
	public interface ICurrentTypeParametersProvider
	{
		TypeArguments GetTypeArguments(IStackFrame frame, MethodInfoForCompilation methodInfo, IEvaluationOptions options);
	}
}
