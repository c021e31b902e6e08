/*
 * Exposes one element of an array in the debugged process as a value reference whose value is
 * cached. Reads and writes go through the parent array's exact primary array role, using the
 * element's indices. GetValue serves the cached value, while GetValueNoCache asks the array role
 * each time. SetValue clears the cache after writing, so the next GetValue fetches again.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  internal class ArrayElementValueReference<TValue> : IArrayElementValueReference<TValue>, ICachedValueReference<TValue>
    where TValue : class
  {
    [NotNull] private readonly IValueRoleFactory<TValue> myRoleFactory;
    /// <summary>
    /// The delegate supplies the indices only on first use of Indices, whether by DefaultName, a
    /// fetch or a write. That result is kept for the life of the reference.
    /// </summary>
    [NotNull] private readonly Lazy<int[]> myIndices;
    [NotNull] private readonly FetchedCachedValue<TValue> myValue;
    [NotNull] public IValueReference<TValue> ArrayReference { get; }
    public ValueOriginKind OriginKind { get; } = ValueOriginKind.ArrayElement;

    public ArrayElementValueReference([NotNull] IValueReference<TValue> arrayReference,
      [NotNull] IMetadataTypeLite elementType, [NotNull] IValueRoleFactory<TValue> roleFactory,
      [NotNull] Func<int[]> getIndices)
    {
      ArrayReference = arrayReference;
      DeclaredType = elementType;
      myRoleFactory = roleFactory;
      myIndices = new Lazy<int[]>(getIndices);
      // The cached value is built over this reference with the role factory's IsValid check, and
      // ResetCache clears it.
      myValue = this.CreateCachedValue(roleFactory.IsValid);
    }

    public TValue GetValueNoCache(IValueFetchOptions options)
    {
      return ArrayReference.GetExactPrimaryRole<TValue, IArrayValueRole<TValue>>(options).GetElement(Indices);
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myValue.Get(options);
    }

    public void ResetCache()
    {
      myValue.Reset();
    }

    public int[] Indices => myIndices.Value;
    public IMetadataTypeLite DeclaredType { get; }

    public string DefaultName
    {
      get { return ArrayIndexUtil.RenderIndicesCSharp(Indices); }
    }

    /// <summary>
    /// Element references carry the DataBreakpointValue flag by default.
    /// </summary>
    public ValueFlags DefaultFlags { get; } = ValueFlags.DataBreakpointValue;

    public IStackFrame OriginatingFrame
    {
      get { return ArrayReference.OriginatingFrame; }
    }

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myRoleFactory.GetPrimaryRole(this, options);
    }

    public bool IsWriteable { get { return true; } }

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      ArrayReference.GetExactPrimaryRole<TValue, IArrayValueRole<TValue>>(options).SetElement(value, Indices);
      ResetCache();
    }

    public IDebuggerHierarchyObject Parent
    {
      get { return ArrayReference; }
    }
  }
}
