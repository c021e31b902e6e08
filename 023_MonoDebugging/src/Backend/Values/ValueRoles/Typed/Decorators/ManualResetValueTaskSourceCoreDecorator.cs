/*
 * Decorates ManualResetValueTaskSourceCore`1 values so the debugger can read their continuation
 * state and completion flag. Each accessor reads a named field from the debuggee when it is
 * called.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
///   <see href="https://source.dot.net/#System.Private.CoreLib/ManualResetValueTaskSourceCore.cs,9797b2a7c75a3779"/>
/// </summary>
public class ManualResetValueTaskSourceCoreDecorator<TValue> : ObjectValueRoleDecorator<TValue>
  where TValue : class
{
  public ManualResetValueTaskSourceCoreDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
  {
  }

  [CanBeNull]
  public IObjectValueRole<TValue> GetContinuationState()
  {
    // The safe conversion can yield null, for example when the field holds no object, hence
    // CanBeNull.
    return this.GetInstanceFieldReferenceOrThrow("_continuationState").AsObjectSafe(CreationOptions);
  }

  public bool IsCompleted()
  {
    // Reads the "_completed" field as a bool primitive each time it is called. Nothing is cached,
    // so the result reflects the debuggee's current state.
    return this.GetInstanceFieldReferenceOrThrow("_completed").AsPrimitive(CreationOptions).GetPrimitive<bool>();
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local 
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Threading.Tasks.Sources.ManualResetValueTaskSourceCore`1");
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new ManualResetValueTaskSourceCoreDecorator<TValue>(valueRole);
    }
  }

  #endregion
}
