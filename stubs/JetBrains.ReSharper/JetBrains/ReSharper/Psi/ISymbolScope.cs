// Stands in for the IDE code model's index of the solution's types.
using System.Collections.Generic;

namespace JetBrains.ReSharper.Psi;

public interface ISymbolScope
{
  IEnumerable<ITypeElement> GetTypeElementsByCLRName(string clrName);
}
