using System;
using System.Linq;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.TypeSystem.Utils
{
  public static class IReifiedTypeEx
  {
    /// <summary>The static field with this name, of the type itself; throws when the type has none.</summary>
    public static IValueReference<TValue> GetStaticFieldReferenceOrThrow<TValue>(this IReifiedType<TValue> type, IStackFrame frame, string fieldName)
    {
      return type.GetStaticFields(frame, field => field.Name == fieldName).OfType<IValueReference<TValue>>().FirstOrDefault()
             ?? throw new InvalidOperationException($"Static field {fieldName} is not found in {type.MetadataType}");
    }
  }
}
