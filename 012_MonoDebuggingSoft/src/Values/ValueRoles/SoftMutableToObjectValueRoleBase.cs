using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>What the primitive and string roles share: the value they read, and their object view.</summary>
  public abstract class SoftMutableToObjectValueRoleBase : IMutableToObjectValueRole<Value>
  {
    protected readonly IValueRoleFactory<Value> RoleFactory;

    protected SoftMutableToObjectValueRoleBase(IValueReference<Value> valueReference, IReifiedType reifiedType,
      IValueFetchOptions creationOptions, IValueRoleFactory<Value> roleFactory)
    {
      ValueReference = valueReference;
      ReifiedType = reifiedType;
      CreationOptions = creationOptions;
      RoleFactory = roleFactory;
    }

    public IReifiedType ReifiedType { get; }

    public IValueReference<Value> ValueReference { get; }

    public IValueFetchOptions CreationOptions { get; }

    public abstract IObjectValueRole<Value> ToObject();

    protected IObjectValueRole<Value> ToObject(bool boxed) =>
      RoleFactory.CreateObjectRole(ValueReference, (IReifiedType<Value>) ReifiedType, CreationOptions, boxed);

    IObjectValueRole IMutableToObjectValueRole.ToObject() => ToObject();
  }
}
