/*
 * Exposes a debuggee array to the value system. The base class turns element positions into lazily
 * resolved element references, and it can re-present the array as an object role of the system
 * array type. Derived classes supply the shape (rank, dimensions, lower bounds), the element type
 * and the actual element reads and writes. The base class combines these with the facade's role
 * factory and known-type tables.
 */
using System;
using System.Collections.Generic;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.TypeSystem.KnownTypes;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public abstract class ArrayValueRoleBase<TValue> : IArrayValueRole<TValue>
    where TValue : class
  {
    /// <summary>
    /// Supplies the role factory handed to every element reference and the known types that
    /// ToObject uses.
    /// </summary>
    private readonly IValueServicesFacade<TValue> myValueServicesFacade;

    protected ArrayValueRoleBase(IValueReference<TValue> valueReference, IReifiedType reifiedType, IValueServicesFacade<TValue> valueServicesFacade, IValueFetchOptions creationOptions)
    {
      myValueServicesFacade = valueServicesFacade;
      CreationOptions = creationOptions;
      ReifiedType = reifiedType;
      ValueReference = valueReference;
    }

    /// <summary>
    /// Yields one reference per element in absolute order. The method is an iterator, so the shape
    /// check and element count run only once enumeration starts. Dimensions and lower bounds must
    /// have equal length, or it throws.
    /// </summary>
    public IEnumerable<IValueReference<TValue>> GetChildReferences()
    {
      var dimensions = Dimensions;
      var baseIndices = BaseIndices;
      if (dimensions.Length != baseIndices.Length)
      {
        throw new InvalidOperationException("dimensions and baseIndices count mismatch");
      }

      var resultTotalCount = ArrayIndexUtil.GetAbsoluteElementCount(dimensions);
      for (var absoluteIndex = 0; absoluteIndex < resultTotalCount; absoluteIndex++)
      {
        var x = absoluteIndex;
        yield return GetElementReference(x);
      }
    }

    public IArrayElementValueReference<TValue> GetElementReference(int absoluteIndex)
    {
      // The indices are computed inside the callback, so Dimensions and BaseIndices are read when
      // the reference resolves them, not when it is created.
      return new ArrayElementValueReference<TValue>(ValueReference, ElementType, myValueServicesFacade.RoleFactory, () =>
      {
        return ArrayIndexUtil.GetIndicesForAbsoluteIndex(absoluteIndex, Dimensions, BaseIndices);
      });
    }

    public IArrayElementValueReference<TValue> GetElementReference(params int[] indices)
    {
      // The given indices pass through unchanged, with no rank or range check here.
      return new ArrayElementValueReference<TValue>(ValueReference, ElementType, myValueServicesFacade.RoleFactory, () => indices);
    }

    public IValueReference<TValue> ValueReference { get; }
    [Obsolete("Please pass IValueFetchOptions to the method explicitly. Using CreationOptions may break NSE scenarios.")]
    public IValueFetchOptions CreationOptions { get; }
    public abstract int Rank { get; }
    public abstract int[] Dimensions { get; }
    public abstract int[] BaseIndices { get; }
    public abstract Mono.Debugging.MetadataLite.API.IMetadataTypeLite ElementType { get; }
    public IObjectValueRole<TValue> ToObject()
    {
      // The array type is looked up for the frame the value came from, and the object role wraps
      // the same value reference.
      var systemArrayType = IKnownTypesEx.ForFrame(myValueServicesFacade.KnownTypes, ValueReference.OriginatingFrame).Array;
      return myValueServicesFacade.RoleFactory.CreateObjectRole(ValueReference, systemArrayType.ReifiedType, CreationOptions, false);
    }
    public IReifiedType ReifiedType { get;  }

    IObjectValueRole IMutableToObjectValueRole.ToObject() => ToObject();

    public abstract TValue GetElement(params int[] indices);
    public abstract void SetElement(TValue newElementValue, params int[] indices);
  }
}
