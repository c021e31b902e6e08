// Stands in for the IDE code model's type (class, struct, interface ...).
using System.Collections.Generic;

namespace JetBrains.ReSharper.Psi;

public interface ITypeElement : IDeclaredElement
{
  /// <summary>Namespace-qualified name, nested types joined by '+'.</summary>
  string ClrName { get; }

  IEnumerable<ITypeMember> GetMembers();
}
