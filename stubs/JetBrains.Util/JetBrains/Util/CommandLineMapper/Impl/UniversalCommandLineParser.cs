// Stand-in for the platform's universal command-line parser: "--key value", "--key=value", "-key" and quoted values.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JetBrains.Util.CommandLineMapper.Impl
{
  public sealed class UniversalCommandLineParser : ICommandLineParser
  {
    public UniversalCommandLineParser(string commandLine, UniversalParserSettings settings)
    {
      TreatUndefinedKeyAsIs = settings.UndefinedKeysAsIs;
      var tokens = Tokenize(commandLine).Skip(1).ToList();
      var keys = new List<KeyValuePair<string, string?>>();
      for (var i = 0; i < tokens.Count; i++)
      {
        if (!IsKey(tokens[i]))
        {
          // A free argument stands as a key of its own, which no options class defines.
          keys.Add(new KeyValuePair<string, string?>(tokens[i], null));
          continue;
        }

        var key = tokens[i].TrimStart('-');
        string? value = null;
        var eq = key.IndexOf('=');
        if (eq >= 0)
        {
          value = key.Substring(eq + 1);
          key = key.Substring(0, eq);
        }
        else if (i + 1 < tokens.Count && !IsKey(tokens[i + 1]))
        {
          value = tokens[++i];
        }
        keys.Add(new KeyValuePair<string, string?>(key, value));
      }
      Keys = keys;
    }

    public IReadOnlyList<KeyValuePair<string, string?>> Keys { get; }

    public bool TreatUndefinedKeyAsIs { get; }

    private static bool IsKey(string token) => token.Length > 1 && token[0] == '-' && !char.IsDigit(token[1]);

    /// <summary>Splits on whitespace outside double quotes; a backslash escapes a quote.</summary>
    private static IEnumerable<string> Tokenize(string commandLine)
    {
      var current = new StringBuilder();
      bool inQuotes = false, hasToken = false;
      for (var i = 0; i < commandLine.Length; i++)
      {
        var c = commandLine[i];
        if (c == '\\' && i + 1 < commandLine.Length && commandLine[i + 1] == '"')
        {
          current.Append('"');
          hasToken = true;
          i++;
        }
        else if (c == '"')
        {
          inQuotes = !inQuotes;
          hasToken = true;
        }
        else if (char.IsWhiteSpace(c) && !inQuotes)
        {
          if (hasToken) yield return current.ToString();
          current.Clear();
          hasToken = false;
        }
        else
        {
          current.Append(c);
          hasToken = true;
        }
      }
      if (hasToken) yield return current.ToString();
    }
  }
}
