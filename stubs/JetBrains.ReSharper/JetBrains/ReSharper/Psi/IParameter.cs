// Stands in for the IDE code model's parameter.

namespace JetBrains.ReSharper.Psi;

public interface IParameter : IDeclaredElement
{
  IParametersOwner? ContainingParametersOwner { get; }

  ParameterKind Kind { get; }
}
