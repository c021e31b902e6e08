// Stands in for the IDE code model's attribute applied to an element, with its arguments.

namespace JetBrains.ReSharper.Psi;

public interface IAttributeInstance
{
  AttributeValue PositionParameter(int index);

  AttributeValue NamedParameter(string name);
}
