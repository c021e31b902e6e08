namespace Mono.Debugging.Client.Values.Render
{
  /// <summary>
  /// How a piece of a value's text is shown.
  /// </summary>
  public enum StringPresentationKind
  {
    Default,
    Error,
    Comment,
  }
}
