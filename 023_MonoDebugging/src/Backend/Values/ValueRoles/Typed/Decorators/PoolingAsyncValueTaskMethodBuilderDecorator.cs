/*
 * Decorates PoolingAsyncValueTaskMethodBuilder objects, in generic and non-generic form, as async
 * method builders. The nested creator declares both type relations and builds the decorator around
 * the matching role.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
///   Wraps an async machine into <code>PoolingAsyncValueTaskMethodBuilder</code>
/// </summary>
public class PoolingAsyncValueTaskMethodBuilderDecorator<TValue> : ObjectValueRoleDecorator<TValue>,
  IAsyncTaskMethodBuilder<TValue>
  where TValue : class
{
  public PoolingAsyncValueTaskMethodBuilderDecorator([NotNull] IObjectValueRole<TValue> valueRole)
    : base(valueRole)
  {
  }

  /// <summary>
  /// Always returns null for this builder. Callers that go through IAsyncTaskMethodBuilder must
  /// therefore handle a null task.
  /// </summary>
  public TaskDecorator<TValue> GetTask()
  {
    return null;
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local 
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Runtime.CompilerServices.PoolingAsyncValueTaskMethodBuilder");
      yield return Relation.Is("System.Runtime.CompilerServices.PoolingAsyncValueTaskMethodBuilder`1");
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new PoolingAsyncValueTaskMethodBuilderDecorator<TValue>(valueRole);
    }
  }

  #endregion
}
