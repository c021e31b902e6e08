// Stands in for the host platform's product command line: the process's arguments, read as --key value or --key=value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Application.Hosting;

public sealed class ProductCommandLine : IProductCommandLine, JetBrains.Util.CommandLineMapper.ICommandLine
{
  private readonly string[] myArguments;

  public ProductCommandLine(string[] arguments) => myArguments = arguments;

  /// <summary>The product's own view of the host's arguments.</summary>
  public ProductCommandLine(JetBrains.Lifetimes.Lifetime lifetime, IHostCommandLine hostCommandLine, string productName, bool isProductStandalone)
    : this(hostCommandLine.Arguments)
  {
  }

  public string CommandLine => string.Join(" ", myArguments.Select(a => a.Contains(' ') ? $"\"{a}\"" : a));

  public string? TryGetKeyValue(string key, bool caseSensitive)
  {
    var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
    for (var i = 0; i < myArguments.Length; i++)
    {
      var argument = myArguments[i].TrimStart('-');
      if (argument.StartsWith(key + "=", comparison)) return argument.Substring(key.Length + 1);
      if (string.Equals(argument, key, comparison)) return i + 1 < myArguments.Length ? myArguments[i + 1] : "";
    }
    return null;
  }

  public IEnumerable<string> GetArguments(string[] keys) =>
    keys.Select(k => (k, v: TryGetKeyValue(k, false))).Where(x => x.v != null).Select(x => $"--{x.k}={x.v}");
}
