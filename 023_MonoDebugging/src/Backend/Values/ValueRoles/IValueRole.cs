/*
 * Every role exposes a reified type. The generic form adds its value reference and the fetch
 * options it was created with, which may be null.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  public interface IValueRole {
    [NotNull]
    IReifiedType ReifiedType { get; }
  }

  public interface IValueRole<TValue> : IValueRole {
    [NotNull]
    IValueReference<TValue> ValueReference { get; }
    
    [CanBeNull]
    IValueFetchOptions CreationOptions { get; }
  }
}
