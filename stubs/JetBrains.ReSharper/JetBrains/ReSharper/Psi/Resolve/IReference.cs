// Stands in for the IDE's reference from a syntax tree node to what it names; resolving is not modelled.

namespace JetBrains.ReSharper.Psi.Resolve;

public interface IReference
{
}
