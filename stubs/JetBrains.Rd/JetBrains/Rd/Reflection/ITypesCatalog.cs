// Stands in for the protocol framework's ITypesCatalog: where the types that travel as polymorphic values are made known.
using System;

namespace JetBrains.Rd.Reflection
{
  public interface ITypesCatalog
  {
    void AddType(Type type);
  }
}
