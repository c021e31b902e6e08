// Stands in for the host's view of the product's own command line: values by key, and keys given back as arguments.
using System.Collections.Generic;

namespace JetBrains.Application.Hosting;

public interface IProductCommandLine
{
  /// <summary>The value given to the key, or null when the key is absent.</summary>
  string? TryGetKeyValue(string key, bool caseSensitive);

  /// <summary>The given keys that are on the command line, with their values, as separate arguments.</summary>
  IEnumerable<string> GetArguments(string[] keys);
}
