using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An evaluation needed to call a method whose evaluation the user disabled; the presentation that replaces
  /// its value names the method and offers to enable it.
  /// </summary>
  public class AttemptToInvokeDisabledMethodException : EvaluatorException
  {
    public AttemptToInvokeDisabledMethodException(string methodTitle, StringPresentationKind messagePresentationKind, PresentationFlags presentationFlags)
      : base($"Evaluation of {methodTitle} is disabled", presentationFlags, messagePresentationKind)
    {
      MethodTitle = methodTitle;
    }

    public string MethodTitle { get; }
  }
}
