/*
 * Decorates the non-generic AsyncValueTaskMethodBuilder to reach its task. GetTask prefers an
 * m_task field on the value. Otherwise it reads _methodBuilder as a non-generic
 * AsyncTaskMethodBuilder, which can itself look one level deeper through its m_builder, so a task
 * can be found up to two builders down. A null result means no layout matched.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AsyncValueTaskMethodBuilderDecorator<TValue> : ObjectValueRoleDecorator<TValue>, IAsyncTaskMethodBuilder<TValue> where TValue : class
  {
    public AsyncValueTaskMethodBuilderDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
    {
    }

    public TaskDecorator<TValue> GetTask()
    {
      return GetTaskCore() ?? GetTaskFramework();
    }

    [CanBeNull]
    private TaskDecorator<TValue> GetTaskFramework()
    {
      return GetInnerBuilder()?.GetTask();
    }

    [CanBeNull]
    private AsyncTaskMethodBuilderDecorator<TValue> GetInnerBuilder()
    {
      var instanceFieldReference = this.GetInstanceFieldReference("_methodBuilder", false);
      // Reading _methodBuilder as the non-generic builder chains into
      // AsyncTaskMethodBuilderDecorator.GetTask, which tries its own m_task and then m_builder.
      return instanceFieldReference?.AsAsyncTaskMethodBuilderSafe(CreationOptions);
    }

    [CanBeNull]
    private TaskDecorator<TValue> GetTaskCore()
    {
      var field = this.GetInstanceFieldReference("m_task", false);
      return field?.AsTaskSafe(CreationOptions);
    }
    
    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Runtime.CompilerServices.AsyncValueTaskMethodBuilder");
      }

      public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
      {
        return new AsyncValueTaskMethodBuilderDecorator<TValue>(valueRole);
      }
    }
  }
}
