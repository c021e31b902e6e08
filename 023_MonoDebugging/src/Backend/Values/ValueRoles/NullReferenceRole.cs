/*
 * Represents a value that is a null reference. It only carries the value reference, its reified
 * type and the fetch options given at creation, and it has no behaviour of its own.
 */
using System;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  /// <summary>
  /// Unlike the other roles here, TValue is not constrained to reference types.
  /// </summary>
  public class NullReferenceRole<TValue> : INullReferenceRole<TValue> 
  {
    public NullReferenceRole(IValueReference<TValue> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions)
    {
      ValueReference = valueReference;
      ReifiedType = reifiedType;
      CreationOptions = creationOptions;
    }
    [Obsolete("Please pass IValueFetchOptions to the method explicitly. Using CreationOptions may break NSE scenarios.")]
    public IValueFetchOptions CreationOptions { get; }
    public IValueReference<TValue> ValueReference { get; }
    public IReifiedType ReifiedType { get; }
  }
}
