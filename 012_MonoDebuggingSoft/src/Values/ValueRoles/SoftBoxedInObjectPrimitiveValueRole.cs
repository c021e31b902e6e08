/*
 * Reads a primitive that reached the debugger boxed in an object by taking the box's instance
 * field, and reports itself as boxed.
 */
using System.Linq;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>A boxed primitive that the runtime sent as an object: its value is the box's one instance field.</summary>
  public class SoftBoxedInObjectPrimitiveValueRole : SoftPrimitiveValueRole
  {
    public SoftBoxedInObjectPrimitiveValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions,
      IValueRoleFactory<Value> roleFactory)
      : base(valueReference, reifiedType, creationOptions, roleFactory)
    {
    }

    public override bool IsBoxed => true;

    public override object GetPrimitive()
    {
      // The reference must yield an ObjectMirror, or the cast fails.
      var box = (ObjectMirror) ValueReference.GetValue(CreationOptions);
      // The first non-static field of the box's type holds the value. If the type has no such
      // field, First throws.
      return ((PrimitiveValue) box.GetValue(box.Type.GetFields().First(field => !field.IsStatic))).Value;
    }

    public override IObjectValueRole<Value> ToObject() => ToObject(false);
  }
}
