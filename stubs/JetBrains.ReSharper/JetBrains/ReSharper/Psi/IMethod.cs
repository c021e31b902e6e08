// Stands in for the IDE code model's method.

namespace JetBrains.ReSharper.Psi;

public interface IMethod : IFunction, IParametersOwner
{
}
