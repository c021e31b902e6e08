// Stand-in for the platform's command-line mapper switch: true when the key is given alone or with "true".
namespace JetBrains.Util.CommandLineMapper.Attributes
{
  public sealed class BoolOptionAttribute : OptionAttribute
  {
    public BoolOptionAttribute(string key) : base(key)
    {
    }

    public override string? ValueName => null;

    public override object? Parse(string? value) =>
      value == null ? true :
      bool.TryParse(value, out var result) ? result :
      throw new CommandLineMappingException($"Key '{Key}' expects true or false, got '{value}'");
  }
}
