// Stands in for the IDE code model's local function.

namespace JetBrains.ReSharper.Psi;

public interface ILocalFunction : IParametersOwner
{
  bool IsStatic { get; }
}
