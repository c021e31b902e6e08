// Stand-in for the platform's command line of a program, as one string.
namespace JetBrains.Util.CommandLineMapper
{
  public interface ICommandLine
  {
    string CommandLine { get; }
  }
}
