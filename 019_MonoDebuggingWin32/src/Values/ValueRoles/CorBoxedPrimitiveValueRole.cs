using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  /// <summary>A primitive held as an object (boxed, or a primitive's struct type): read through the object it is; as an object, that object.</summary>
  public class CorBoxedPrimitiveValueRole : CorPrimitiveValueRole
  {
    private readonly IValueRoleFactory<ICorValue> myRoleFactory;

    public CorBoxedPrimitiveValueRole(IValueReference<ICorValue> valueReference, IReifiedType reifiedType,
      IValueRoleFactory<ICorValue> roleFactory, IValueFetchOptions creationOptions, CorDebuggerSession session)
      : base(valueReference, reifiedType, session.TypeUniverse.ValueServices, creationOptions)
    {
      myRoleFactory = roleFactory;
    }

    public override bool IsBoxed => true;

    public override IObjectValueRole<ICorValue> ToObject() =>
      myRoleFactory.CreateObjectRole(ValueReference, (IReifiedType<ICorValue>) ReifiedType, CreationOptions, false);
  }
}
