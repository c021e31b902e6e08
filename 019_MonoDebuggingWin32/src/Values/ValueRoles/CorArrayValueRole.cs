/*
 * Each member fetches the value again from ValueReference with CreationOptions, so nothing is
 * cached between calls. Shape data comes from the API as uint and is cast to int. Reads wrap the
 * API element in a new value, and writes copy into that element.
 */
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  /// <summary>An array read through the API's array value; its element type is the runtime type's, as the metadata provider gives it.</summary>
  public class CorArrayValueRole : ArrayValueRoleBase<ICorValue>
  {
    private readonly IValueMetadataProvider<ICorValue> myMetadataProvider;

    public CorArrayValueRole(IValueReference<ICorValue> valueReference, IReifiedType reifiedType,
      IValueMetadataProvider<ICorValue> metadataProvider, IValueFetchOptions creationOptions, IValueServicesFacade<ICorValue> valueServices)
      : base(valueReference, reifiedType, valueServices, creationOptions)
    {
      myMetadataProvider = metadataProvider;
    }

    /// <summary>
    /// Unwraps the value and queries ICorDebugArrayValue. It throws with this message when the
    /// value is not an array.
    /// </summary>
    private ICorDebugArrayValue ArrayValue =>
      ValueReference.GetValue(CreationOptions).Value.Unwrap().QIThrowError<ICorDebugArrayValue>("The value is not an array");

    public override int Rank
    {
      get
      {
        ArrayValue.GetRank(out var rank).AssertSucceeded("array.GetRank()");
        return (int) rank;
      }
    }

    public override int[] Dimensions
    {
      get
      {
        // One fetch is reused, so the rank and the dimensions come from the same array object.
        var array = ArrayValue;
        array.GetRank(out var rank).AssertSucceeded("array.GetRank()");
        // For a new int[2,3] the rank is 2, and this buffer becomes [2, 3].
        var dimensions = new uint[rank];
        array.GetDimensions(rank, dimensions).AssertSucceeded("array.GetDimensions()");
        return dimensions.Select(d => (int) d).ToArray();
      }
    }

    public override int[] BaseIndices
    {
      get
      {
        var array = ArrayValue;
        array.GetRank(out var rank).AssertSucceeded("array.GetRank()");
        var indices = new uint[rank];
        // For an ordinary zero-based array, every entry is 0.
        array.GetBaseIndicies(rank, indices).AssertSucceeded("array.GetBaseIndicies()");
        return indices.Select(i => (int) i).ToArray();
      }
    }

    public override IMetadataTypeLite ElementType =>
      myMetadataProvider.GetValueType(ValueReference.GetValue(CreationOptions)).ElementType;

    /// <summary>Indices are relative to the base indices, as the API takes them.</summary>
    public override ICorValue GetElement(params int[] indices)
    {
      // The count passed is the number of indices given. Each int is cast to uint, so a negative
      // index becomes a large value.
      ArrayValue.GetElement((uint) indices.Length, indices.Select(i => (uint) i).ToArray(), out var element)
        .AssertSucceeded("array.GetElement()");
      return SimpleCorValue.Create(element);
    }

    /// <summary>
    /// Writes by copying the new value into the existing element, not by replacing the element's
    /// reference.
    /// </summary>
    public override void SetElement(ICorValue newElementValue, params int[] indices) =>
      newElementValue.Value.CopyTo(GetElement(indices).Value);
  }
}
