// Stands in for the IDE's kind of a local variable or parameter (by value or by reference).

namespace JetBrains.ReSharper.Psi;

public enum ReferenceKind
{
  VALUE,
  REF,
  OUT
}
