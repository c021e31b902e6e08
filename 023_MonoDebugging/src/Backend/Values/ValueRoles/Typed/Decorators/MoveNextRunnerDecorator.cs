using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
///   A runner for async function, allows to obtain a backlink to
///   the async machine with the existing stack trace of execution
/// </summary>
/// <remarks>
///   This describes data object of
///   <code>async-void</code> method in <code>.NET</code>.
///   See <see href="https://source.dot.net/#System.Private.CoreLib/AsyncMethodBuilder.cs,747040ae38755ea9" />
/// </remarks>
public class MoveNextRunnerDecorator<TValue> : ObjectValueRoleDecorator<TValue>
  where TValue : class
{
  /// <summary>
  /// The state machine is reached through the runner's "m_stateMachine" field.
  /// </summary>
  public MoveNextRunnerDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
  {
  }

  /// <summary>
  /// Returns null when the field is absent or does not hold a state machine.
  /// </summary>
  [CanBeNull]
  public AsyncStateMachineDecorator<TValue> GetStateMachine()
  {
    // The true flag lets a missing field yield null rather than throw.
    return this.GetInstanceFieldReferenceOrThrow("m_stateMachine", true).AsStateMachineSafe(CreationOptions);
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local 
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new MoveNextRunnerDecorator<TValue>(valueRole);
    }

    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Runtime.CompilerServices.AsyncMethodBuilderCore+MoveNextRunner");
    }
  }

  #endregion
}
