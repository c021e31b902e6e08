/*
 * Base for value roles of pointer-like values. Subclasses supply the pointer facts: address,
 * pointee type, whether it is a managed pointer, and write access. This class keeps the reference,
 * reified type and creation options passed at construction. Its single child is a
 * PointerLikeUnderlyingValueReference built from the role factory, the same reference, and the
 * subclass's pointee type and managed flag, so the dereferenced value appears as the one child.
 */
using System;
using System.Collections.Generic;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public abstract class PointerLikeValueRoleBase<TValue> : IPointerLikeValueRole<TValue> where TValue : class
  {
    public abstract bool IsManagedPointer { get; }
    public abstract TValue UnderlyingValue { get; set; }
    public abstract bool CanWrite { get; }
    public abstract ulong Address { get; }
    public abstract IMetadataTypeLite UnderlyingType { get; }
    
    protected PointerLikeValueRoleBase(IValueRoleFactory<TValue> roleFactory,
                                       IValueReference<TValue> valueReference,
                                       IReifiedType reifiedType, IValueFetchOptions creationOptions)
    {
      myRoleFactory = roleFactory;
      ReifiedType = reifiedType;
      ValueReference = valueReference;
      CreationOptions = creationOptions;
    }

    public IValueReference<TValue> ValueReference { get; }

    [Obsolete("Please pass IValueFetchOptions to the method explicitly. Using CreationOptions may break NSE scenarios.")]
    public IValueFetchOptions CreationOptions { get; }

    /// <summary>
    /// A new reference is built on each access and nothing is cached, so it reads UnderlyingType
    /// and IsManagedPointer as they are at that moment.
    /// </summary>
    public PointerLikeUnderlyingValueReference<TValue> UnderlyingValueReference =>
      new PointerLikeUnderlyingValueReference<TValue>(myRoleFactory, ValueReference, UnderlyingType, IsManagedPointer);

    public IEnumerable<IValueReference<TValue>> GetChildReferences()
    {
      yield return UnderlyingValueReference;
    }

    public IReifiedType ReifiedType { get; }
    private readonly IValueRoleFactory<TValue> myRoleFactory;
  }
}
