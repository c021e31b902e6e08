/*
 * Exposes an unmanaged pointer from the runtime as a read-only pointer role. Its address, pointee
 * value and pointee type are read from the current PointerValue each time they are requested.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  /// <summary>An unmanaged pointer: the runtime reads the value it points at; it can't write there.</summary>
  public class SoftPointerValueRole : PointerLikeValueRoleBase<Value>
  {
    public SoftPointerValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions,
      IValueRoleFactory<Value> roleFactory)
      : base(roleFactory, valueReference, reifiedType, creationOptions)
    {
    }

    /// <summary>
    /// Fetched again on each use, so every property reflects whatever the reference currently
    /// yields.
    /// </summary>
    private PointerValue Pointer => (PointerValue) ValueReference.GetValue(CreationOptions);

    public override bool IsManagedPointer => false;

    public override Value UnderlyingValue
    {
      get => Pointer.Value;
      // Writing always throws, which matches CanWrite being false.
      set => throw ValueErrors.ReadOnlyReference("The runtime doesn't write through pointers");
    }

    public override bool CanWrite => false;

    public override ulong Address => (ulong) Pointer.Address;

    /// <summary>
    /// The pointer type's element type; for example, int* gives System.Int32.
    /// </summary>
    public override IMetadataTypeLite UnderlyingType => Pointer.Type.GetElementType().ToLite();
  }
}
