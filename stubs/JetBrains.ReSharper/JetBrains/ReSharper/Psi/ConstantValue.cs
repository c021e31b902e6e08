// Stands in for the IDE code model's compile-time constant.

namespace JetBrains.ReSharper.Psi;

public class ConstantValue
{
  public ConstantValue(object? value) => Value = value;

  public object? Value { get; }

  public bool IsString() => Value is string;
}
