/*
 * Immutable source position of a delegate target: location, line, column and where the debug data
 * came from; Url holds the file name argument.
 */
using JetBrains.Metadata.Debug;

namespace Mono.Debugging.Client.Values.DelegateSubscribers;

public readonly struct DelegateSourceInfo
{
  public readonly string Url;
  public readonly int Line;
  public readonly int Column;
  public readonly DebugDataOrigin Origin;

  public DelegateSourceInfo(string fileName, int line, int column, DebugDataOrigin origin)
  {
    Url = fileName;
    Line = line;
    Column = column;
    Origin = origin;
  }
}
