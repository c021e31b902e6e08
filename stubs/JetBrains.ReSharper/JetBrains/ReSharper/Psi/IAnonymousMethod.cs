// Stands in for the IDE code model's lambda or anonymous method.
namespace JetBrains.ReSharper.Psi;

public interface IAnonymousMethod : IDeclaredElement
{
  /// <summary>The method or property whose body holds the lambda.</summary>
  ITypeMember GetContainingTypeMember();
}
