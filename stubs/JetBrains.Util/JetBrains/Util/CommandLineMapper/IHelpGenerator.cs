// Stand-in for the platform's command-line help generator.
namespace JetBrains.Util.CommandLineMapper
{
  public interface IHelpGenerator
  {
    string GenerateHelp();
  }
}
