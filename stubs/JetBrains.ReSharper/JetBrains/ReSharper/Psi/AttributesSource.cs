// Stands in for the IDE code model's choice of where attributes are read from.

namespace JetBrains.ReSharper.Psi;

public enum AttributesSource
{
  Declarations
}
