/*
 * Decorates AsyncMethodBuilderCore+ContinuationWrapper objects so the wrapped continuation
 * delegate can be read back. The field is looked up under two possible names, and a missing field
 * yields null instead of a delegate role.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
///   The &lt;.async-void&gt; run-defer logic for
///   <code>System.Runtime.CompilerServices.AsyncMethodBuilderCore+ContinuationWrapper</code>
///   <see href="https://source.dot.net/#System.Private.CoreLib/AsyncMethodBuilder.cs,9c3da2d63c44ce4b" />
/// </summary>
public class ContinuationWrapperDecorator<TValue> : ObjectValueRoleDecorator<TValue>
  where TValue : class
{
  public ContinuationWrapperDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
  {
  }

  [CanBeNull]
  public IDelegateValueRole<TValue> GetContinuationAction()
  {
    // The lookup tries both field spellings. The null check below covers the case where this call
    // yields no field.
    var field = this.GetInstanceFieldReferenceOrThrow(new[] { "m_continuation", "_continuation" }, true);
    if (field == null) return null;
    // Also null when the field's value does not convert to a delegate role, which is why the
    // method is marked CanBeNull.
    return field.AsDelegateSafe(CreationOptions);
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local 
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new ContinuationWrapperDecorator<TValue>(valueRole);
    }

    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Runtime.CompilerServices.AsyncMethodBuilderCore+ContinuationWrapper");
    }
  }

  #endregion
}
