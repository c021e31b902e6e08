/*
 * Checks that FetchedCachedValue does not keep an EvaluatorAbortedException. The first read
 * throws, and the second read runs the fetch again and returns "42", for two calls in all.
 */
using Mono.Debugging.Evaluation;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Tests
{
  public class FetchedCachedValueTests
  {
    [Fact]
    public void AValueWhoseEvaluationWasAbortedIsEvaluatedAgainOnTheNextRead()
    {
      var calls = 0;
      var value = new FetchedCachedValue<string>(_ => ++calls == 1 ? throw new EvaluatorAbortedException() : "42");

      Assert.Throws<EvaluatorAbortedException>(() => value.Get(ILCodeInterpreterTests.Options));
      Assert.Equal("42", value.Get(ILCodeInterpreterTests.Options));
      Assert.Equal(2, calls);
    }
  }
}
