/*
 * Decorates AsyncVoidMethodBuilder values so the debugger can reach the task behind an async void
 * method. Its task lookup hands off entirely to AsyncTaskMethodBuilderDecorator, which tries that
 * builder's m_task and then its m_builder, so a result can come from two levels below this value.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AsyncVoidMethodBuilderDecorator<TValue> : ObjectValueRoleDecorator<TValue>, IAsyncTaskMethodBuilder<TValue> where TValue : class
  {
    public AsyncVoidMethodBuilderDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
    {
    }

    /// <summary>
    /// The task comes only from the inner _builder, read as a non-generic AsyncTaskMethodBuilder;
    /// null when that field is missing.
    /// </summary>
    public TaskDecorator<TValue> GetTask()
    {
      return GetInnerBuilder()?.GetTask();
    }

    [CanBeNull]
    private AsyncTaskMethodBuilderDecorator<TValue> GetInnerBuilder()
    {
      var field = this.GetInstanceFieldReference("_builder", false);
      // A missing field and a failed Safe conversion both give null, and GetTask passes that on
      // through the ?. operator.
      return field?.AsAsyncTaskMethodBuilderSafe(CreationOptions);
    }

    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Runtime.CompilerServices.AsyncVoidMethodBuilder");
      }

      public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
      {
        return new AsyncVoidMethodBuilderDecorator<TValue>(valueRole);
      }
    }
  }
}
