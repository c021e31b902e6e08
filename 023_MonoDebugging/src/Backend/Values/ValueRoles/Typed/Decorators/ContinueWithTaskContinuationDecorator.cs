/*
 * Decorates ContinueWithTaskContinuation and StandardTaskContinuation objects so the task a
 * continuation will run can be reached. One decorator class serves both runtime types, so both are
 * read through the same "m_task" field name.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
///   The &lt;.async-void&gt; run-defer logic for
///   <code>System.Threading.Tasks.ContinueWithTaskContinuation</code>
///   <see href="https://source.dot.net/#System.Private.CoreLib/ContinueWithTaskContinuation.cs,29590e6efd90a1aa" />
///   <see href="https://source.dot.net/#System.Private.CoreLib/StandardTaskContinuation.cs,84c70b84a8f7efcc" />
/// </summary>
public class ContinueWithTaskContinuationDecorator<TValue> : ObjectValueRoleDecorator<TValue>
  where TValue : class
{
  public ContinueWithTaskContinuationDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
  {
  }

  [CanBeNull]
  public TaskDecorator<TValue> GetContinuationTask()
  {
    // The safe conversion yields null when m_task does not hold a task, which is why the result
    // can be null.
    return this.GetInstanceFieldReferenceOrThrow("m_task").AsTaskSafe(CreationOptions);
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local 
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    /// <summary>
    /// Both relations map to this one decorator, so any change to the field read above must hold
    /// for both runtime types.
    /// </summary>
    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Threading.Tasks.ContinueWithTaskContinuation");
      yield return Relation.Is("System.Threading.Tasks.StandardTaskContinuation");
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new ContinueWithTaskContinuationDecorator<TValue>(valueRole);
    }
  }

  #endregion
}
