/*
 * Decorates Task+SetOnInvokeMres objects with their own decorator class, derived from the
 * ManualResetEventSlim decorator. It adds no members.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

public class SetOnInvokeMresDecorator<TValue> : ManualResetEventSlimDecorator<TValue>
  where TValue : class
{
  public SetOnInvokeMresDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
  {
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local 
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Threading.Tasks.Task+SetOnInvokeMres");
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new SetOnInvokeMresDecorator<TValue>(valueRole);
    }
  }

  #endregion
}
