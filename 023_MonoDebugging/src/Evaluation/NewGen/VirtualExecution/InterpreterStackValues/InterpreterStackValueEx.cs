/*
 * Unwraps a Nullable<T> struct held as an unboxed ObjectStackValue, using the flag and value
 * fields found in the struct's metadata.
 */
using System.Linq;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  public static class InterpreterStackValueEx
  {
    /// <summary>
    /// True for a Nullable&lt;T&gt; struct; <paramref name="underlying"/> is then its value, or a null value when it has none.
    /// </summary>
    public static bool TryGetUnderlyingNullableValue(this IInterpreterStackValue value, out IInterpreterStackValue underlying)
    {
      underlying = null;
      // A boxed object, a value whose type is not a class type, and a struct that is not Nullable
      // all return false, with underlying left null.
      if (value is not ObjectStackValue { IsBoxed: false } nullable || value.Type is not IMetadataClassType type || !type.IsNullable())
        return false;
      var fields = type.Type.GetFields();
      // The flag field is accepted under either spelling; First throws if the type has neither.
      var hasValue = fields.First(field => field.Name is "hasValue" or "has_value");
      var valueField = fields.First(field => field.Name == "value");
      // A false flag gives a NullStackValue typed with the first generic argument, or an untyped
      // one if there is none.
      underlying = nullable.GetField(new FieldSpecification(hasValue, type)).GetPrimitiveValue<bool>()
        ? nullable.GetField(new FieldSpecification(valueField, type))
        : new NullStackValue(type.Arguments.FirstOrDefault());
      return true;
    }
  }
}
