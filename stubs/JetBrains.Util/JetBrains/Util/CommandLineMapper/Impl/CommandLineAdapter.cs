// Stand-in for the platform's adapter that parses a program's command line in the universal style.
using System.Collections.Generic;

namespace JetBrains.Util.CommandLineMapper.Impl
{
  public sealed class CommandLineAdapter : ICommandLineParser, IOptionMarkers
  {
    private readonly ICommandLineParser myParser;

    public CommandLineAdapter(ICommandLine commandLine) =>
      myParser = CLI.Parser.Universal(commandLine.CommandLine, s => s.TreatUndefinedKeyAsIs());

    public IReadOnlyList<KeyValuePair<string, string?>> Keys => myParser.Keys;

    public bool TreatUndefinedKeyAsIs => myParser.TreatUndefinedKeyAsIs;
  }
}
