// Stand-in for the platform's command-line mapper string option.
namespace JetBrains.Util.CommandLineMapper.Attributes
{
  public sealed class StringOptionAttribute : OptionAttribute
  {
    public StringOptionAttribute(string key) : base(key)
    {
    }

    public override string ValueName => "<string>";

    public override object? Parse(string? value) =>
      value ?? throw new CommandLineMappingException($"Key '{Key}' expects a value");
  }
}
