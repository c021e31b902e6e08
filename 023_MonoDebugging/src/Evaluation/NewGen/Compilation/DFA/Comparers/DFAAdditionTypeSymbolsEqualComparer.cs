using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp.Symbols;

namespace JetBrains.Rider.Backend.Features.Debugger.DFA
{
  /// <summary>
  /// Counts as one type the two symbols that the execution-prediction compilation sees for the analysed class
  /// (its trimmed source and the debuggee's metadata); other types compare as themselves.
  /// </summary>
  public class DFAAdditionTypeSymbolsEqualComparer : IEqualityComparer<TypeSymbol>
  {
    TypeSymbol mySource, myMetadata;

    public void Set(TypeSymbol source, TypeSymbol metadata)
    {
      mySource = source;
      myMetadata = metadata;
    }

    TypeSymbol Canonical(TypeSymbol type) => ReferenceEquals(type, myMetadata) ? mySource : type;

    public bool Equals(TypeSymbol x, TypeSymbol y) => ReferenceEquals(Canonical(x), Canonical(y));

    public int GetHashCode(TypeSymbol obj) => Canonical(obj)?.GetHashCode() ?? 0;
  }
}
