/*
 * Gets an items array role for a list decorator using the given fetch options; the result may be
 * null.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.List {
  public interface IListDecoratorHelper<TValue> where TValue : class {
    [CanBeNull]
    IArrayValueRole<TValue> GetItemsArray([NotNull] ListDecorator<TValue> decorator, [NotNull] IValueFetchOptions evaluationOptions);
  }
}
