using System;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An expression could not be evaluated; the message says why and is shown to the user with the given
  /// presentation flags and kind (an error by default).
  /// </summary>
  public class EvaluatorException : Exception
  {
    public EvaluatorException(string message,
      PresentationFlags presentationFlags = PresentationFlags.Error,
      StringPresentationKind messagePresentationKind = StringPresentationKind.Error) : base(message)
    {
      PresentationFlags = presentationFlags;
      MessagePresentationKind = messagePresentationKind;
    }

    public PresentationFlags PresentationFlags { get; }
    public StringPresentationKind MessagePresentationKind { get; }
  }
}
