/*
 * Checks what a tracker records in its holder after an immediate evaluation. Track evaluates "x *
 * 7" for either a compiled expression or a failed compilation. The session hands out the tracker's
 * holder, and the result reaches the tracker through a value that answers only ValueReference.
 */
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.EvaluateResultValueTracker;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  public class EvaluateResultTrackerTests
  {
    /// <summary>Plays the engine's tracker, which makes the session's holder.</summary>
    private class Tracker : BaseEvaluateResultTracker<string>
    {
      public Tracker() : base(Logger.GetLogger<Tracker>())
      {
      }

      public IEvaluateResultHolder<string> Holder { get; } = new EvaluateResultHolder();
    }

    private static IEvaluateResultHolder<string> Track(ICompilationResult compiled)
    {
      var tracker = new Tracker();
      // The session's ImmediateEvaluateResultHolder is the tracker's own holder, so whatever Track
      // records can be read back from the holder it returns.
      var (evaluator, frame) = Evaluator(compiled, name => name == "get_ImmediateEvaluateResultHolder" ? tracker.Holder : null);
      var reference = evaluator.Evaluate(frame, "x * 7", Options);
      tracker.Track(frame, Answers.Create<IValue<string>>(name => name == "get_ValueReference" ? reference : null), 0, Options);
      return tracker.Holder;
    }

    [Fact]
    public void AnImmediateResultIsKeptWithItsTypeAndAFailedOneAsItsException()
    {
      var success = Track(CompiledExpression()).SuccessEvalResult.Value;
      Assert.Equal("42", success.EvalSuccessValue);
      Assert.Equal("System.Int32", success.EvalSuccessType.FullName);

      // A failed compilation leaves SuccessEvalResult null and keeps an
      // ExpressionCompilationException as the exception result.
      var failed = Track(new FailedResult("x is unknown"));
      Assert.Null(failed.SuccessEvalResult);
      Assert.IsType<ExpressionCompilationException>(failed.ExceptionEvalResult.Value.EvalException);
    }
  }
}
