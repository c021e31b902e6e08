// Stands in for the IDE code model's property.
namespace JetBrains.ReSharper.Psi;

public interface IProperty : ITypeMember
{
}
