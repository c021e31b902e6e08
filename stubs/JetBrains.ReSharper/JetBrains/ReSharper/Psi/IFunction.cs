// Stands in for the IDE code model's method, constructor or accessor.
namespace JetBrains.ReSharper.Psi;

public interface IFunction : ITypeMember
{
  bool IsAbstract { get; }
}
