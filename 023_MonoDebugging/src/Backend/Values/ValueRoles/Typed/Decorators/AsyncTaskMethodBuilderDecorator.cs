/*
 * Decorates the non-generic AsyncTaskMethodBuilder to find its task along one of two field
 * layouts. GetTask first tries an m_task field on the builder itself. If that gives null, it reads
 * the m_builder field as a generic AsyncTaskMethodBuilder`1 and takes that decorator's m_task. The
 * async-void, async-iterator and AsyncValueTaskMethodBuilder decorators use this one as their
 * inner builder.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AsyncTaskMethodBuilderDecorator<TValue> : ObjectValueRoleDecorator<TValue>, IAsyncTaskMethodBuilder<TValue> where TValue : class
  {
    public AsyncTaskMethodBuilderDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
    {
    }

    public TaskDecorator<TValue> GetTask()
    {
      // Order matters here: a direct m_task wins, and the nested m_builder is read only when that
      // lookup yields null.
      return GetTaskCore() ?? GetTaskFramework();
    }
    
    [CanBeNull]
    private TaskDecorator<TValue> GetTaskFramework()
    {
      return GetInnerBuilder()?.GetTask();
    }

    [CanBeNull]
    private TaskDecorator<TValue> GetTaskCore()
    {
      var field = this.GetInstanceFieldReference("m_task", false);
      return field?.AsTaskSafe(CreationOptions);
    }

    [CanBeNull]
    private AsyncTaskMethodBuilder1Decorator<TValue> GetInnerBuilder()
    {
      var field = this.GetInstanceFieldReference("m_builder", false);
      return field?.AsAsyncTaskMethodBuilder1Safe(CreationOptions);
    }

    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Runtime.CompilerServices.AsyncTaskMethodBuilder");
      }

      public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
      {
        return new AsyncTaskMethodBuilderDecorator<TValue>(valueRole);
      }
    }
  }
}
