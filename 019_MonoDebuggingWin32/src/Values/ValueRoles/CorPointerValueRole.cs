/*
 * Adds an unmanaged pointer's pointed-to type and its wording to the shared pointer-like base,
 * which dereferences the value and reads its address.
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using IReifiedType = Mono.Debugging.TypeSystem.IReifiedType;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  /// <summary>An unmanaged pointer; the pointed-to type comes from the metadata pointer type given at construction.</summary>
  public class CorPointerValueRole : CorPointerLikeValueRoleBase
  {
    private readonly IMetadataPointerType myMetadataPointerType;

    public CorPointerValueRole(IValueRoleFactory<ICorValue> roleFactory, IValueReference<ICorValue> valueReference,
      IReifiedType reifiedType, IMetadataPointerType pointerType, IValueFetchOptions options)
      : base(roleFactory, valueReference, reifiedType, options)
    {
      myMetadataPointerType = pointerType;
    }

    /// <summary>
    /// false marks this role as an unmanaged pointer, not a managed by-reference.
    /// </summary>
    public override bool IsManagedPointer => false;

    /// <summary>
    /// Converts the metadata pointer's element type to the lite form on each access.
    /// </summary>
    public override IMetadataTypeLite UnderlyingType => myMetadataPointerType.Type.ToLite();
    /// <summary>
    /// Appears in the base's errors, for example "The value is not an unmanaged pointer".
    /// </summary>
    protected override string Description => "an unmanaged pointer";
  }
}
