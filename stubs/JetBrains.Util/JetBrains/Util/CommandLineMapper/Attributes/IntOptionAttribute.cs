// Stand-in for the platform's command-line mapper integer option.
using System.Globalization;

namespace JetBrains.Util.CommandLineMapper.Attributes
{
  public sealed class IntOptionAttribute : OptionAttribute
  {
    public IntOptionAttribute(string key) : base(key)
    {
    }

    public override string ValueName => "<int>";

    public override object? Parse(string? value) =>
      int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)
        ? result
        : throw new CommandLineMappingException($"Key '{Key}' expects an integer, got '{value}'");
  }
}
