// Stands in for the IDE code model's primary constructor of a class or struct.

namespace JetBrains.ReSharper.Psi;

public interface IPrimaryConstructor : IParametersOwner
{
}
