/*
 * Reads the primitive through the generic value interface on each call, after fetching the value
 * again. The boxed role derives from this class and changes IsBoxed and ToObject.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  /// <summary>A primitive value (a number, char or bool) read through the API's generic value; as an object it is boxed.</summary>
  public class CorPrimitiveValueRole : MutableToObjectValueRoleBase<ICorValue>, IPrimitiveValueRole
  {
    public CorPrimitiveValueRole(IValueReference<ICorValue> valueReference, IReifiedType reifiedType,
      IValueServicesFacade<ICorValue> valueServices, IValueFetchOptions creationOptions)
      : base(valueReference, reifiedType, creationOptions, valueServices.RoleFactory)
    {
    }

    /// <summary>
    /// Overridden to true by the boxed primitive role.
    /// </summary>
    public virtual bool IsBoxed => false;

    /// <summary>
    /// Throws "The value is not a primitive" when the unwrapped value has no generic value
    /// interface.
    /// </summary>
    public virtual object GetPrimitive() =>
      ValueReference.GetValue(CreationOptions).Value.Unwrap().QIThrowError<ICorDebugGenericValue>("The value is not a primitive").GetValue();

    /// <summary>
    /// Passes true to the base ToObject, where the string role passes false.
    /// </summary>
    public override IObjectValueRole<ICorValue> ToObject() => ToObject(true);
  }
}
