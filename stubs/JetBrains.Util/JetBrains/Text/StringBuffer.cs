// Stands in for the platform's text buffer over a string.

namespace JetBrains.Text;

public sealed class StringBuffer : IBuffer
{
  private readonly string myText;

  public StringBuffer(string text) => myText = text;

  public string GetText() => myText;
}
