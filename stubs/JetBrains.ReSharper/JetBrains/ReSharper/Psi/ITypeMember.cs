// Stands in for the IDE code model's member of a type.
namespace JetBrains.ReSharper.Psi;

public interface ITypeMember : IDeclaredElement
{
  ITypeElement GetContainingType();

  bool IsStatic => false;
}
