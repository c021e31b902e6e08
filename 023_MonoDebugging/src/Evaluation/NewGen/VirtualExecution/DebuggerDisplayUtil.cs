using System;
using System.Collections.Generic;
using System.Text;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// Splits a DebuggerDisplay string into its text and its {expression} parts.
  /// </summary>
  public static class DebuggerDisplayUtil
  {
    /// <summary>
    /// Text outside braces is kept as it is; each {…} is given to <paramref name="evaluate"/>, braces inside
    /// it nest. A brace left open or closed without an opening one is a <see cref="FormatException"/>.
    /// </summary>
    public static IReadOnlyList<IValuePresentation> EvaluateDisplayString(string display, IMetadataTypeLite thisType,
      Func<string, IValuePresentation> evaluate)
    {
      var result = new List<IValuePresentation>();
      var part = new StringBuilder();
      int depth = 0;
      foreach (var c in display)
      {
        if (c == '{' && depth++ == 0 || c == '}' && --depth == 0)
        {
          if (part.Length > 0 || c == '}')
            result.Add(c == '}' ? evaluate(part.ToString()) : SimplePresentation.Create(PresentationBuilder.New().Default(part.ToString())));
          part.Clear();
          continue;
        }
        if (depth < 0)
          throw new FormatException($"'}}' without '{{' in \"{display}\"");
        part.Append(c);
      }
      if (depth > 0)
        throw new FormatException($"'{{' not closed in \"{display}\"");
      if (part.Length > 0)
        result.Add(SimplePresentation.Create(PresentationBuilder.New().Default(part.ToString())));
      return result;
    }
  }
}
