/*
 * Describes an array value role: its rank, per-dimension sizes and base indices, and its element
 * type. Elements are reached either by one absolute index or by one index per dimension, for
 * reading, writing or getting a reference. The role can also be turned into an object role and
 * lists its child references through IChildReferencesEnumerator, declared alongside it.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  public interface IArrayValueRole<TValue> : IMutableToObjectValueRole<TValue>, IChildReferencesEnumerator<TValue>
    where TValue : class {
    int Rank { get; }
    int[] Dimensions { get; }
    int[] BaseIndices { get; }
    IMetadataTypeLite ElementType { get; }

    IArrayElementValueReference<TValue> GetElementReference([NotNull] int absoluteIndex);

    IArrayElementValueReference<TValue> GetElementReference(params int[] indices);
    TValue GetElement(params int[] indices);
    void SetElement(TValue newElementValue, params int[] indices);
  }

  public interface IChildReferencesEnumerator<TValue> {
    IEnumerable<IValueReference<TValue>> GetChildReferences();
  }
}
