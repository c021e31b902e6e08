using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>A primitive value (a number, char or bool) as the runtime sent it; as an object it is boxed.</summary>
  public class SoftPrimitiveValueRole : IPrimitiveValueRole, IMutableToObjectValueRole<Value>
  {
    protected readonly IValueRoleFactory<Value> RoleFactory;

    public SoftPrimitiveValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions,
      IValueRoleFactory<Value> roleFactory)
    {
      ValueReference = valueReference;
      ReifiedType = reifiedType;
      CreationOptions = creationOptions;
      RoleFactory = roleFactory;
    }

    public IReifiedType ReifiedType { get; }

    public IValueReference<Value> ValueReference { get; }

    public IValueFetchOptions CreationOptions { get; }

    public virtual bool IsBoxed => false;

    public virtual object GetPrimitive() => ((PrimitiveValue) ValueReference.GetValue(CreationOptions)).Value;

    public virtual IObjectValueRole<Value> ToObject() =>
      RoleFactory.CreateObjectRole(ValueReference, (IReifiedType<Value>) ReifiedType, CreationOptions, true);

    IObjectValueRole IMutableToObjectValueRole.ToObject() => ToObject();
  }
}
