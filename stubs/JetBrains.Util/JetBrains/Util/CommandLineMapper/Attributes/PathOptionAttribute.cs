// Stand-in for the platform's command-line mapper path option.
namespace JetBrains.Util.CommandLineMapper.Attributes
{
  public sealed class PathOptionAttribute : OptionAttribute
  {
    public PathOptionAttribute(string key) : base(key)
    {
    }

    public override string ValueName => "<path>";

    public override object? Parse(string? value) =>
      FileSystemPath.TryParse(value) is { IsEmpty: false } path
        ? path
        : throw new CommandLineMappingException($"Key '{Key}' expects a path, got '{value}'");
  }
}
