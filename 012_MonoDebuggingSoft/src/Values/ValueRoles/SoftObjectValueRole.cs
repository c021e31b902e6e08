using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>
  /// Object view of an object or struct mirror, seen as its reified type: fields are read and written through the
  /// runtime, static ones through the type.
  /// </summary>
  public class SoftObjectValueRole : ObjectValueRoleBase<Value>
  {
    public SoftObjectValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions,
      IMetadataLiteInvocator<Value> invocator, IValueRoleFactory<Value> valueRoleFactory)
      : base(valueReference, reifiedType, creationOptions, invocator, valueRoleFactory)
    {
    }

    /// <summary>The same value seen as the base type; null at the root of the hierarchy.</summary>
    public override IObjectValueRole<Value> Base =>
      ReifiedType.Base is { } baseType ? new SoftObjectValueRole(ValueReference, baseType, CreationOptions, Invocator, RoleFactory) : null;

    private Value CurrentValue => ValueReference.GetValue(CreationOptions);

    public override Value GetFieldValue(IMetadataFieldLite metadataField)
    {
      var field = ((SoftMetadataFieldLite) metadataField).FieldInfoMirror;
      if (field.IsStatic) return field.DeclaringType.GetValue(field);
      return MirrorExceptionUtil.HandlingCommandErrors(() => CurrentValue switch
      {
        ObjectMirror obj => obj.GetValue(field),
        StructMirror structure => structure[field.Name],
        var other => throw Client.Values.ValueErrors.FieldReadError($"{other} has no fields")
      });
    }

    /// <summary>A struct's field is set in its copy, which is then written back where the struct came from.</summary>
    public override void SetFieldValue(IMetadataFieldLite metadataField, Value newValue)
    {
      var field = ((SoftMetadataFieldLite) metadataField).FieldInfoMirror;
      if (field.IsStatic)
        field.DeclaringType.SetValue(field, newValue);
      else if (CurrentValue is StructMirror structure)
      {
        structure[field.Name] = newValue;
        ValueReference.SetValue(structure, CreationOptions);
      }
      else
        ((ObjectMirror) CurrentValue).SetValue(field, newValue);
    }

    /// <summary>The object's address in the debuggee; -1 for a struct, which has none of its own.</summary>
    public override long UniqueId => CurrentValue is ObjectMirror obj ? obj.Address : -1;
  }
}
