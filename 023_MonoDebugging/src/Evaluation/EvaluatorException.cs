using System;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An expression could not be evaluated; the message says why and is shown to the user.
  /// </summary>
  public class EvaluatorException : Exception
  {
    public EvaluatorException(string message) : base(message)
    {
    }

    public EvaluatorException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
