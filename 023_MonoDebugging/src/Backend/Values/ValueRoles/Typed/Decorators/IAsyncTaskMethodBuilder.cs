/*
 * Returns the task decorator behind an async method builder, or null if there is none.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators {
  public interface IAsyncTaskMethodBuilder<TValue> where TValue : class {
    [CanBeNull]
    TaskDecorator<TValue> GetTask();
  }
}
