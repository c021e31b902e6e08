using System;

namespace JetBrains.DPA
{
  /// <summary>
  /// An exception as the backend sends it to the IDE: its message and its full text with inner exceptions and stacks.
  /// </summary>
  [Serializable]
  public sealed class ExceptionText
  {
    public readonly string Message;
    public readonly string FullText;

    public ExceptionText(string message, string fullText)
    {
      Message = message;
      FullText = fullText;
    }
  }
}
