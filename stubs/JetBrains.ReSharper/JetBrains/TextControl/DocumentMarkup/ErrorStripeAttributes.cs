// Stands in for the IDE's mark of a highlighter on the editor's error stripe.

namespace JetBrains.TextControl.DocumentMarkup;

public sealed class ErrorStripeAttributes
{
  public static readonly ErrorStripeAttributes DoNotShow = new();
}
