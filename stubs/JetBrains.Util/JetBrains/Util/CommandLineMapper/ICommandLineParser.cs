// Stand-in for the platform's parsed command line: keys with their values, in order.
using System.Collections.Generic;

namespace JetBrains.Util.CommandLineMapper
{
  public interface ICommandLineParser
  {
    /// <summary>Each key as given without its dashes; the value is null for a key given alone.</summary>
    IReadOnlyList<KeyValuePair<string, string?>> Keys { get; }

    /// <summary>Whether keys that an options class does not define are left as they are instead of failing the mapping.</summary>
    bool TreatUndefinedKeyAsIs { get; }
  }
}
