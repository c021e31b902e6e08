/*
 * Decorates AsyncIteratorMethodBuilder values so the debugger can reach the task behind them.
 * GetTask first reads an m_task field directly. If that gives nothing, it reads the _methodBuilder
 * field as a non-generic AsyncTaskMethodBuilder and asks that decorator for its task. The nested
 * creator registers this decorator under an exact type-name match.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AsyncIteratorMethodBuilderDecorator<TValue> : ObjectValueRoleDecorator<TValue>, IAsyncTaskMethodBuilder<TValue> where TValue : class
  {
    public AsyncIteratorMethodBuilderDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
    {
    }

    public TaskDecorator<TValue> GetTask()
    {
      // Each route yields null when its field is not found or its Safe conversion gives null, so
      // GetTask can return null.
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
    private AsyncTaskMethodBuilderDecorator<TValue> GetInnerBuilder()
    {
      var field = this.GetInstanceFieldReference("_methodBuilder", false);
      return field?.AsAsyncTaskMethodBuilderSafe(CreationOptions);
    }

    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Runtime.CompilerServices.AsyncIteratorMethodBuilder");
      }

      public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
      {
        return new AsyncIteratorMethodBuilderDecorator<TValue>(valueRole);
      }
    }
  }
}
