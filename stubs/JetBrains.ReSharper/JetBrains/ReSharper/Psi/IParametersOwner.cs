// Stands in for the IDE code model's element that has parameters (a method, constructor, lambda).

namespace JetBrains.ReSharper.Psi;

public interface IParametersOwner : IDeclaredElement
{
}
