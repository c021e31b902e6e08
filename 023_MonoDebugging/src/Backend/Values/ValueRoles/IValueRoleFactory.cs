/*
 * Builds roles for values of one reference type. It chooses a primary role for a value reference
 * and creates an object role from a reference and a reified type, with a boxing switch. It also
 * checks whether a raw value is valid.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  public interface IValueRoleFactory<TValue> where TValue : class // Use `unmanaged` where possible
  {
    [NotNull]
    IValueRole GetPrimaryRole([NotNull] IValueReference<TValue> value, [CanBeNull] IValueFetchOptions options);

    [NotNull]
    IObjectValueRole<TValue> CreateObjectRole([NotNull] IValueReference<TValue>  reference, [NotNull] IReifiedType<TValue> type, [NotNull] IValueFetchOptions creationOptions, bool boxing);

    bool IsValid([NotNull] TValue value);
  }
}
