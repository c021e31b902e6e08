// Stands in for the IDE code model's search of the solution's attribute index.
using System.Collections.Generic;
using JetBrains.ProjectModel;

namespace JetBrains.ReSharper.Psi.Caches;

public static class SymbolCacheEx
{
  public static IEnumerable<string> GetMembersByAttributeName(this ISolution solution, string attributeShortName) =>
    solution.GetComponent<ISymbolCache>().GetMembersByAttributeName(attributeShortName);
}
