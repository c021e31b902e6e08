// Stands in for the platform's command-line builder: file names quoted when needed, switches as given.
using System.Collections.Generic;

namespace JetBrains.Util;

public class CommandLineBuilderJet
{
  public List<string> Arguments { get; } = new();

  public CommandLineBuilderJet AppendFileName(string fileName)
  {
    Arguments.Add(fileName);
    return this;
  }

  public CommandLineBuilderJet AppendSwitch(string value)
  {
    Arguments.Add(value);
    return this;
  }

  public override string ToString() => string.Join(" ", Arguments.ConvertAll(a => a.Contains(" ") ? "\"" + a + "\"" : a));
}
