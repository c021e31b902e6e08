/*
 * Represents the System.Type object for a reified type, the value a typeof expression yields. The
 * object is fetched from the reified type in the context of the originating frame and cached until
 * ResetCache is called. The reference is read-only, carries the Static flag and has the frame as
 * its parent.
 */
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Utils;
using static Mono.Debugging.TypeSystem.ITypeUniverseEx;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class TypeObjectValueReference<TValue> : ICachedValueReference<TValue> where TValue : class
  {
    private readonly IValueRoleFactory<TValue> myRoleFactory;
    private readonly ReifiedTypeBase<TValue> myReifiedType;
    private readonly ITypeUniverse myTypeUniverse;
    private readonly FetchedCachedValue<TValue> myValue;

    public TypeObjectValueReference(IStackFrame frame,
                                    ReifiedTypeBase<TValue> reifiedType,
                                    ITypeUniverse typeUniverse,
                                    IValueRoleFactory<TValue> roleFactory)
    {
      OriginatingFrame = frame;
      myRoleFactory = roleFactory;
      myReifiedType = reifiedType;
      myTypeUniverse = typeUniverse;
      // The cache takes this reference and the factory's IsValid check. GetValue reads through it
      // and GetValueNoCache bypasses it.
      myValue = ValueReferenceEx.CreateCachedValue<TValue>(this, roleFactory.IsValid);
    }

    public MetadataLite.API.IMetadataTypeLite DeclaredType
      => myTypeUniverse.GetTypeByAssemblyQualifiedName(OriginatingFrame, "System.Type");

    /// <summary>
    /// Interpolation uses the metadata type's ToString, not FormatCSharp. Because the parent is the
    /// frame, this text is also what path rendering returns for the reference.
    /// </summary>
    public string DefaultName => $"typeof({myReifiedType.MetadataType})";

    public IValueRole GetPrimaryRole(IValueFetchOptions options) =>
      myRoleFactory.GetPrimaryRole(this, options);

    /// <summary>
    /// Asks the reified type for its type object, with no caching at this level.
    /// </summary>
    public TValue GetValueNoCache(IValueFetchOptions options)
      => myReifiedType.GetTypeObjectValue(OriginatingFrame, options);

    public TValue GetValue(IValueFetchOptions options) =>
      myValue.Get(options);

    public bool IsWriteable => false;
    /// <summary>
    /// There is no write path, but callers can still force a refetch through ResetCache.
    /// </summary>
    public void ResetCache() => myValue.Reset();

    public void SetValue(TValue value, IValueFetchOptions options) =>
      throw ValueErrors.ReadOnlyReference("The value is read-only");

    public ValueOriginKind OriginKind => ValueOriginKind.Other;
    public ValueFlags DefaultFlags => ValueFlags.Static;
    public IDebuggerHierarchyObject Parent => OriginatingFrame;
    public IStackFrame OriginatingFrame { get; }
  }
}
