// Stands in for the IDE code model's index of the declarations in the solution's files.
using System.Collections.Generic;

namespace JetBrains.ReSharper.Psi.Caches;

public interface ISymbolCache
{
  IEnumerable<IDeclaredElement> GetTypesAndNamespacesInFile(IPsiSourceFile sourceFile);

  /// <summary>Short names of the members that carry an attribute of this short name.</summary>
  IEnumerable<string> GetMembersByAttributeName(string attributeShortName);
}
