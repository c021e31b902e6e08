using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>A primitive that the runtime sent as a struct of its type: its value is the struct's one field.</summary>
  public class SoftBoxedInStructPrimitiveValueRole : SoftPrimitiveValueRole
  {
    public SoftBoxedInStructPrimitiveValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions,
      IValueRoleFactory<Value> roleFactory)
      : base(valueReference, reifiedType, creationOptions, roleFactory)
    {
    }

    public override object GetPrimitive() => ((PrimitiveValue) ((StructMirror) ValueReference.GetValue(CreationOptions)).Fields[0]).Value;
  }
}
