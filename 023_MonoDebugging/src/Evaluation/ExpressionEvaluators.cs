/*
 * Routes each evaluation request to one evaluator chosen per call. The injected evaluators are
 * sorted once by descending Priority, and each request goes to the first one whose IsApplicable
 * accepts the frame and options. The non-generic and EvaluationExpression overloads funnel into
 * the generic Evaluate, so every path shares that choice.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Evaluation
{
  /// <summary>The session's evaluators: each call goes to the one of highest priority that applies to the frame.</summary>
  [DebuggerSessionComponent(typeof(DebuggerType))]
  public class ExpressionEvaluators<TValue> : IExpressionEvaluators<TValue> where TValue : class
  {
    private readonly IReadOnlyList<IExpressionEvaluator<TValue>> myEvaluators;

    public ExpressionEvaluators(IEnumerable<IExpressionEvaluator<TValue>> evaluators)
    {
      // OrderByDescending is stable, so evaluators of equal priority keep their injection order;
      // with priorities 10, 5 and 5, the 10 is tried first.
      myEvaluators = evaluators.OrderByDescending(evaluator => evaluator.Priority).ToList();
    }

    /// <summary>
    /// With no applicable evaluator, or none injected at all, this throws instead of returning
    /// null.
    /// </summary>
    private IExpressionEvaluator<TValue> Applicable(IStackFrame frame, IEvaluationOptions options) =>
      myEvaluators.FirstOrDefault(evaluator => evaluator.IsApplicable(frame, options)) ?? throw new EvaluatorException("No expression evaluator applies to this frame");

    public IValueReference<TValue> Evaluate(IStackFrame frame, string exp, IEvaluationOptions options) => Applicable(frame, options).Evaluate(frame, exp, options);

    IValueReference IExpressionEvaluators.Evaluate(IStackFrame frame, string exp, IEvaluationOptions options) => Evaluate(frame, exp, options);

    /// <summary>
    /// Uses the session's current evaluation options, not options passed in by the caller.
    /// </summary>
    public IValueReference Evaluate(IStackFrame frame, Client.EvaluationExpression expression) =>
      Evaluate(frame, expression.Expression, frame.DebuggerSession.EvaluationOptions);

    public IReadOnlyList<IValuePresentation> EvaluateDebuggerDisplay(IStackFrame frame, TValue thisObj, IMetadataTypeLite thisType, string exp,
      IEvaluationOptions options, CancellationToken token) => Applicable(frame, options).EvaluateDebuggerDisplay(frame, thisObj, thisType, exp, options, token);
  }
}
