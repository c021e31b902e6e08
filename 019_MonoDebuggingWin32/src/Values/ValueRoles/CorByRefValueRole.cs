/*
 * Gives a by-reference value a pointer-like role by passing the factory, reference, reified type
 * and options to the shared pointer-like base, reporting itself as a managed pointer, and taking
 * the pointed-to type from the metadata reference type kept at construction.
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.TypeSystem;
using IReifiedType = Mono.Debugging.TypeSystem.IReifiedType;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  public class CorByRefValueRole : CorPointerLikeValueRoleBase
  {
    private readonly IMetadataReferenceType myMetadataReferenceType;

    public CorByRefValueRole(IValueRoleFactory<ICorValue> roleFactory,
      IValueReference<ICorValue> valueReference, IReifiedType reifiedType, IMetadataReferenceType referenceType,
      IValueFetchOptions options)
      : base(roleFactory, valueReference, reifiedType, options)
    {
      myMetadataReferenceType = referenceType;
    }

    public override bool IsManagedPointer => true;

    /// <summary>
    /// The reference type's target is converted to its lite form on every read; the result is not
    /// cached.
    /// </summary>
    public override IMetadataTypeLite UnderlyingType => myMetadataReferenceType.Type.ToLite();
    protected override string Description => "an unmanaged pointer";
  }
}
