// Stand-in for the platform's universal command-line parser settings.
namespace JetBrains.Util.CommandLineMapper.Impl
{
  public sealed class UniversalParserSettings
  {
    public bool UndefinedKeysAsIs { get; private set; }

    public UniversalParserSettings TreatUndefinedKeyAsIs()
    {
      UndefinedKeysAsIs = true;
      return this;
    }
  }
}
