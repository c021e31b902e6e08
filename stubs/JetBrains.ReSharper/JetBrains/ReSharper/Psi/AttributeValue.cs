// Stands in for the IDE code model's value of an attribute argument.

namespace JetBrains.ReSharper.Psi;

public class AttributeValue
{
  public AttributeValue(ConstantValue? constantValue) => ConstantValue = constantValue;

  public bool IsConstant => ConstantValue != null;

  public ConstantValue? ConstantValue { get; }
}
