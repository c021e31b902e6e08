/*
 * Decorates AsyncTaskMethodBuilder`1 values and exposes the task held in their m_task field. The
 * non-generic AsyncTaskMethodBuilder and AsyncValueTaskMethodBuilder`1 decorators fall back to it
 * as their inner builder.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AsyncTaskMethodBuilder1Decorator<TValue> : ObjectValueRoleDecorator<TValue>, IAsyncTaskMethodBuilder<TValue> where TValue : class
  {
    public AsyncTaskMethodBuilder1Decorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
    {
    }

    public TaskDecorator<TValue> GetTask()
    {
      var field = this.GetInstanceFieldReference("m_task", false);
      // Null when the field is not found or cannot be read as a task.
      return field?.AsTaskSafe(CreationOptions);
    }

    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1");
      }

      public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
      {
        return new AsyncTaskMethodBuilder1Decorator<TValue>(valueRole);
      }
    }
  }
}
