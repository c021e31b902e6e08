// Stand-in for the platform's default command-line mapper: sets each attributed property from its key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Util.CommandLineMapper.Attributes;

namespace JetBrains.Util.CommandLineMapper.Impl
{
  public sealed class DefaultCommandLineMapper<T> : ICommandLineMapper<T>, IHelpGenerator where T : class
  {
    private readonly List<(PropertyInfo Property, OptionAttribute Option)> myOptions =
      typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .Select(p => (p, p.GetCustomAttribute<OptionAttribute>()!))
        .Where(x => x.Item2 != null)
        .ToList();

    public IHelpGenerator HelpGenerator => this;

    public T Map(ICommandLineParser parser)
    {
      var options = (T) Activator.CreateInstance(typeof(T), true)!;
      foreach (var (key, _) in parser.Keys)
      {
        if (!parser.TreatUndefinedKeyAsIs && !myOptions.Any(o => Matches(o.Option, key)))
          throw new CommandLineMappingException($"Unknown key '{key}'");
      }

      foreach (var (property, option) in myOptions)
      {
        var given = parser.Keys.Where(k => Matches(option, k.Key)).ToList();
        if (given.Count > 0)
          property.SetValue(options, option.Parse(given[^1].Value));
        else if (option.IsRequired)
          throw new CommandLineMappingException($"Required key '--{option.Key}' is missing");
        else if (option.DefaultValue != null)
          property.SetValue(options, option.DefaultValue);
      }
      return options;
    }

    public string GenerateHelp()
    {
      var appName = typeof(T).GetCustomAttribute<AppNameAttribute>()?.Name ?? typeof(T).Assembly.GetName().Name;
      var usage = myOptions.Select(o => o.Option.IsRequired ? Syntax(o.Option) : $"[{Syntax(o.Option)}]");
      var lines = new List<string> { $"Usage: {appName} {string.Join(" ", usage)}" };
      var width = myOptions.Max(o => Syntax(o.Option).Length);
      lines.AddRange(myOptions.Select(o =>
        $"  {Syntax(o.Option).PadRight(width)}  {o.Option.HelpText}{(o.Option.IsRequired ? " (required)" : "")}"));
      return string.Join(Environment.NewLine, lines);
    }

    private static string Syntax(OptionAttribute option) =>
      option.ValueName == null ? $"--{option.Key}" : $"--{option.Key} {option.ValueName}";

    private static bool Matches(OptionAttribute option, string key) => string.Equals(option.Key, key, StringComparison.Ordinal);
  }
}
