/*
 * Decorates Task+SetOnCountdownMres objects with their own decorator class. It inherits everything
 * from the ManualResetEventSlim decorator and adds no members. Its distinct class is what
 * separates it from the base under the exact-type equality check.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
///   Simple wait <code>ManualResetSlim</code> for <code>Task.WaitAll</code>
///   <see href="https://source.dot.net/#System.Private.CoreLib/Task.cs,f1f729ef537f5262" />
/// </summary>
public class SetOnCountdownMresDecorator<TValue> : ManualResetEventSlimDecorator<TValue>
  where TValue : class
{
  public SetOnCountdownMresDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
  {
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Threading.Tasks.Task+SetOnCountdownMres");
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new SetOnCountdownMresDecorator<TValue>(valueRole);
    }
  }

  #endregion
}
