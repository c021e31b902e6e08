using System.Text;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Makes presentation text printable on one line: control characters and backslashes as C# escapes.
  /// </summary>
  public static class DisplayStringUtil
  {
    public static string EscapeStringIfNeeded(string value, IPresentationOptions options)
    {
      // Null comes back unchanged, and so does any text when the options turn escaping off.
      if (value == null || !options.EscapeStrings)
        return value;

      var builder = new StringBuilder(value.Length);
      foreach (var c in value)
      {
        switch (c)
        {
          case '\\': builder.Append(@"\\"); break;
          case '\n': builder.Append(@"\n"); break;
          case '\r': builder.Append(@"\r"); break;
          case '\t': builder.Append(@"\t"); break;
          case '\0': builder.Append(@"\0"); break;
          default:
            if (char.IsControl(c)) builder.Append($"\\u{(int)c:x4}");
            else builder.Append(c);
            break;
        }
      }
      return builder.ToString();
    }
  }
}
