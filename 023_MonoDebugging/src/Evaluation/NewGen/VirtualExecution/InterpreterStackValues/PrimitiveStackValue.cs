using System;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Arithmeticals;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// An int32, int64, float, double, bool or char on the stack, boxed as object.
  /// </summary>
  public class PrimitiveStackValue : InterpreterStackValueBase, ICanBeDefaultValue, IBoxableValue
  {
    public PrimitiveStackValue(object value, IMetadataType type) : base(type)
    {
      Value = value;
    }

    public object Value { get; }

    public bool IsDefaultValue => Value switch
    {
      bool b => !b,
      char c => c == 0,
      float f => f == 0,
      double d => d == 0,
      ulong u => u == 0,
      _ => Convert.ToInt64(Value) == 0
    };

    public override T GetPrimitiveValue<T>() =>
      Value is T value ? value : (T) Convert.ChangeType(Value, typeof(T));

    /// <summary>Narrows the value to the width of the given type, as a store of that type does.</summary>
    public PrimitiveStackValue TruncateValueIfNeeded(IMetadataType type) =>
      new PrimitiveStackValue(ClrArithmetic.Instance.Conv(Value, type.ToElementType()), type);

    public IInterpreterStackValue Box(IMetadataType type) => ObjectStackValue.CreateBoxed(this, type);

    public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
  }
}
