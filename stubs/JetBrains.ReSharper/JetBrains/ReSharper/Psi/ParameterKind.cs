// Stands in for the IDE's kind of a parameter.

namespace JetBrains.ReSharper.Psi;

public enum ParameterKind
{
  VALUE,
  REFERENCE,
  OUTPUT
}
