// Stand-in for the platform's command-line mapper: fills an attributed options class from a parsed command line.
namespace JetBrains.Util.CommandLineMapper
{
  public interface ICommandLineMapper<out T> where T : class
  {
    IHelpGenerator HelpGenerator { get; }

    /// <summary>Throws <see cref="CommandLineMappingException"/> when a key is missing, unknown or malformed.</summary>
    T Map(ICommandLineParser parser);
  }
}
