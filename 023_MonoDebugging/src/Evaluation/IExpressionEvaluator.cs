using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.Values.ValueDump;
using Mono.Debugging.Evaluation.NewGen;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Evaluation
{
	/// <summary>
	/// Abstracts from existence of exact expression evaluators.
	/// An important to note that <see cref="NewCompilerExpressionEvaluator"/> (old one) exists in <see cref="Debugger.Core/Debugger/Evaluation/ExpressionEvaluator"
	/// and must not be moved / changed
	/// to save backward compatibility.
	/// This <see cref="IExpressionEvaluator{TValue}"/> and all its inheritors (namely <see cref="NewGenEvaluator{TExpressionCompiledMethod,TValue}"/>) are intended
	/// to be the only evaluator<br/>
	/// <br/>Facts and notes about the evaluator:<br/>
	/// <br/>
	/// - It's a `Roslyn-related engine` <br/>
	/// - It contains `NewGeneration` into opposite of old expression evaluator<br/>
	/// - consists of: the core (<see cref="NewGenEvaluator{TEngineRetVal,TValue}"/>), `ILCollector`, one of the specific executors (how is the code being executed -
	///   either via evaluation or via VirtualInterpreting), one of the specific
	///   (<see cref="IExpressionCompiler"/>, <see cref="NewGen.Compilation.RoslynCompilation.IDebuggerExpressionCompiler"/>, <see cref="NewGen.Compilation.RoslynCompilation.IILToCSharpConverter"/>), Marshallers etc.<br/>
	/// Marshaller is to be rewritten. it's to not be "roslyn compiler" dependant.
	/// - There is an assumption, that Expression Evaluation will be done with this evaluator only (new one). Unlike <see cref="NewCompilerExpressionEvaluator"/> it's methods
	/// are not performance dependant.
	/// <br/>
	/// MSIL is being followed (in collection phase), due to some issues with symbol resolving, when interface is a key (KVP for example).
	/// </summary>
	/// <typeparam name="TValue"></typeparam>
	public interface IExpressionEvaluator<TValue> where TValue : class
	{
		/// <summary>
		/// When several evaluators apply to a frame, Priority decides which one is used.
		/// </summary>
		int Priority { get; }

		/// <summary>
		/// Callers have to check this before Evaluate; an evaluator may not support every frame or
		/// option set.
		/// </summary>
		bool IsApplicable(IStackFrame frame, IEvaluationOptions evaluationOptions);

		IValueReference<TValue> Evaluate(IStackFrame frame, string exp, IEvaluationOptions options);

		/// <summary>
		/// Evaluates a DebuggerDisplay expression with thisObj as the current object, so members
		/// resolve against it, not against the frame.
		/// </summary>
		IReadOnlyList<IValuePresentation> EvaluateDebuggerDisplay(IStackFrame frame, TValue thisObj,
			IMetadataTypeLite thisTypeLite, string exp, IEvaluationOptions options, CancellationToken token);
	}

	/// <summary>
	/// Front for every registered evaluator; each call is passed to one that applies.
	/// </summary>
	[HiddenService]
	public interface IExpressionEvaluators
	{
		/// <summary>
		/// Never returns null, even when evaluation fails.
		/// </summary>
		[NotNull]
		IValueReference Evaluate(IStackFrame frame, string exp, IEvaluationOptions options);

		/// <summary>As above, with the expression's imports and assemblies, under the session's options.</summary>
		[NotNull]
		IValueReference Evaluate(IStackFrame frame, Mono.Debugging.Client.EvaluationExpression expression);
	}

	public interface IExpressionEvaluators<TValue> : IExpressionEvaluators
		where TValue : class
	{
		IReadOnlyList<IValuePresentation> EvaluateDebuggerDisplay(
			IStackFrame frame, TValue thisObj, IMetadataTypeLite thisType, string exp, IEvaluationOptions options,
			CancellationToken token);

		[NotNull]
		IValueReference<TValue> Evaluate(IStackFrame frame, string exp, IEvaluationOptions options);
	}
}
