// Stand-in for the platform's command-line mapper settings: whether keys no option defines are let through.
namespace JetBrains.Util.CommandLineMapper
{
  public sealed class CommandLineMapperSettings
  {
    public bool IgnoresExcessiveArguments { get; private set; }

    public sealed class Builder
    {
      internal CommandLineMapperSettings Settings { get; } = new();

      public Builder IgnoreExcessiveArguments()
      {
        Settings.IgnoresExcessiveArguments = true;
        return this;
      }

      public Builder DisableHelpTextValidation() => this;
    }
  }
}
