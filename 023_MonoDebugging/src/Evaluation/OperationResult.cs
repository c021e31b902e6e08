/*
 * Pairs an evaluation result with a flag saying whether that value is an exception.
 */
namespace Mono.Debugging.Evaluation
{
    public class OperationResult<TValue>
    {
        public TValue Result { get; }
        public bool ResultIsException { get; }

        public OperationResult(TValue result, bool resultIsException)
        {
            Result = result;
            ResultIsException = resultIsException;
        }
    }
}
