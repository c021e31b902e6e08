using System;
using System.Collections.Generic;
using System.Linq;

namespace Mono.Debugging.Soft.TypeLoadHelp
{
  /// <summary>
  /// Gathers the source file names (compared ignoring case, as the runtime does) and type names of break events.
  /// </summary>
  public class SoftDebuggerTypeLoadFilterBuilder
  {
    private readonly HashSet<string> mySourceFiles = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> myTypeNames = new(StringComparer.Ordinal);

    public void AddSourceFile(string fileName) => mySourceFiles.Add(fileName);

    public void AddTypeName(string typeName) => myTypeNames.Add(typeName);

    public void Add(SoftDebuggerTypeLoadFilters filters)
    {
      mySourceFiles.UnionWith(filters.SourceFiles);
      myTypeNames.UnionWith(filters.TypeNames);
    }

    public SoftDebuggerTypeLoadFilters Build() => new(mySourceFiles.ToArray(), myTypeNames.ToArray());
  }
}
