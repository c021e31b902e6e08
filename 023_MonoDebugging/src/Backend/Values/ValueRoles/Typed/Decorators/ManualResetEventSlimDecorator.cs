/*
 * Marks ManualResetEventSlim objects with their own decorator type. It adds no members beyond the
 * forwarding base. SetOnCountdownMres and SetOnInvokeMres decorators derive from it.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
///   https://source.dot.net/#System.Private.CoreLib/ManualResetEventSlim.cs,243f9c9eea7406b3
/// </summary>
public class ManualResetEventSlimDecorator<TValue> : ObjectValueRoleDecorator<TValue>
  where TValue : class
{
  public ManualResetEventSlimDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
  {
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Threading.ManualResetEventSlim");
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new ManualResetEventSlimDecorator<TValue>(valueRole);
    }
  }

  #endregion
}
