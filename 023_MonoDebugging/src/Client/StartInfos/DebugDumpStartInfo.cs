/*
 * Holds a dump location, fixed at construction and exposed read-only.
 */
using JetBrains.Util;

namespace Mono.Debugging.Client.StartInfos
{
  public class DebugDumpStartInfo
  {
    public DebugDumpStartInfo(string dumpLocation)
    {
      DumpLocation = dumpLocation;
    }

    public string DumpLocation { get; }
  }
}
