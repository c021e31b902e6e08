/*
 * Gives struct values a role type of their own while keeping all of the object role's behaviour.
 * Field reads index the struct copy by name, and writes store the changed copy back through the
 * value reference.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>Object view of a struct mirror: its fields are those of the runtime's copy.</summary>
  public class SoftStructValueRole : SoftObjectValueRole
  {
    /// <summary>
    /// Hands every argument straight to the object role.
    /// </summary>
    public SoftStructValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions,
      IMetadataLiteInvocator<Value> invocator, IValueRoleFactory<Value> valueRoleFactory)
      : base(valueReference, reifiedType, creationOptions, invocator, valueRoleFactory)
    {
    }
  }
}
