// Stands in for the IDE's reference from a syntax tree node to what it names; a code model that resolves gives the element.

namespace JetBrains.ReSharper.Psi.Resolve;

public interface IReference
{
  ResolveResultWithInfo Resolve() => new(null);
}
