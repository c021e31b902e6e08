using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>A primitive value (a number, char or bool) as the runtime sent it; as an object it is boxed.</summary>
  public class SoftPrimitiveValueRole : MutableToObjectValueRoleBase<Value>, IPrimitiveValueRole
  {
    public SoftPrimitiveValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions,
      IValueRoleFactory<Value> roleFactory)
      : base(valueReference, reifiedType, creationOptions, roleFactory)
    {
    }

    public virtual bool IsBoxed => false;

    public virtual object GetPrimitive() => ((PrimitiveValue) ValueReference.GetValue(CreationOptions)).Value;

    public override IObjectValueRole<Value> ToObject() => ToObject(true);
  }
}
