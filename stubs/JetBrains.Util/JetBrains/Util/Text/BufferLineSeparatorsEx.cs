// Stands in for the platform's line separator helpers: a buffer's text with every line separator made the given one.
using System.Text.RegularExpressions;
using JetBrains.Text;

namespace JetBrains.Util.Text;

public static class BufferLineSeparatorsEx
{
  public static string UnifyLineSeparators(this IBuffer buffer, LineEnding lineEnding) =>
    Regex.Replace(buffer.GetText(), "\r\n|\r|\n", lineEnding switch { LineEnding.CrLf => "\r\n", LineEnding.Cr => "\r", _ => "\n" });
}
