namespace Debugger.Common
{
  /// <summary>
  /// A call in the source: the called member's metadata name, the call's text, and where its short presentation
  /// (the member's name with its arguments) starts and ends in the document.
  /// </summary>
  public sealed record CallSiteExpressionInfo(string MetadataName, string ExpressionText, int ShortPresentationStartOffset, int ShortPresentationEndOffset);
}
