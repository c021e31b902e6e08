// Stands in for the IDE's properties of a source file (generated, non-user code, ...), not modelled.

namespace JetBrains.ReSharper.Psi;

public interface IPsiSourceFileProperties
{
}
